/*
 * Describes one driver package and maps it to JSON through Newtonsoft attributes. Series, Models
 * and the computed properties are left out of JSON, and OS has no attribute, so it uses its member
 * name. Equality combines name, version and models, and adds the actual location when both sides
 * have one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class Driver: IEquatable<Driver>
    {
        private string name;
        private string series;
        private IList<String> models = new List<String>();

        private string version;
        private string location;
        private string os;
        private string actualLocation;

        [JsonProperty(PropertyName = "name")]
        public string Name { get => name; set => name = value; }
        [JsonIgnore]
        public string Series { get => series; set => series = value; }
        [JsonProperty(PropertyName = "version")]
        public string Version { get => version; set => version = value; }
        [JsonProperty(PropertyName = "location")]
        public string Location { get => location; set => location = value; }
        public string OS { get => os; set => os = value; }
        [JsonProperty(PropertyName = "actuallocation")]
        public string ActualLocation { get => actualLocation; set => actualLocation = value; }
        [JsonIgnore]
        public IList<string> Models { get => models; set => models = value; }
        [JsonIgnore]
        public string NameVersion => $"{Name} v{Version}";

        /// <summary>
        /// The check for "Japanese" is case-sensitive; the checks for "prndrv_j" and for any "jp"
        /// substring run on the lowercased text. For example, a Location of "X\PRNDRV_J\x64"
        /// matches.
        /// </summary>
        [JsonIgnore]
        public bool IsJapanese => Location.Contains("Japanese") || 
            Location.ToLower().Contains("prndrv_j") || 
            Location.ToLower().Contains("jp");
        [JsonIgnore]
        public bool IsWebPackage => Series.Equals("Common"); 

        public bool Equals(Driver other)
        {
            if (other == null)
            {
                return false;
            }
            if (ActualLocation != null && other.ActualLocation != null)
            {
                // ActualLocation joins the comparison only when both drivers have one. Models is
                // checked one way: each model here must be in other's list, and extra models there
                // are ignored.
                return Name.Equals(other.Name) && Version.Equals(other.Version) && ActualLocation.Equals(other.ActualLocation) && Models.All(m => other.Models.Contains(m));
            }
            return Name.Equals(other.Name) && Version.Equals(other.Version) && Models.All(m => other.Models.Contains(m));
        }
    }
}
