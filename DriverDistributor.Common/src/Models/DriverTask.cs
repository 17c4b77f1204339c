/*
 * One JSON-mapped unit of work: type, filter, printer, driver and settings are read from and
 * written to the listed keys, while Status, StatusMessage and the two display strings stay out of
 * JSON and serve only at run time.
 */
using System;
using System.Windows;
using DriverDistributor.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DriverDistributor.Common.Models
{
    [JsonObject(Title = "tasks")]
    public class DriverTask
    {
        /// <summary>
        /// StringEnumConverter writes the enum member name rather than its number, and reads that
        /// name back.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DriverAction Type { get; set; }

        [JsonProperty(PropertyName = "filter_type")]
        public string FilterType { get; set; }

        [JsonProperty(PropertyName = "filter_value")]
        public string FilterValue { get; set; }

        [JsonProperty(PropertyName = "printer")]
        public Printer Printer { get; set; }

        [JsonProperty(PropertyName = "driver")]
        public Driver Driver { get; set; }

        [JsonProperty(PropertyName = "settings")]
        public TaskSettings Settings { get; set; }

        [JsonIgnore]
        public DriverTaskStatus Status { get; set; }

        [JsonIgnore]
        public string StatusMessage { get; set; }

        [JsonIgnore]
        public string FilterTypePlusType => Resource.FILTERTYPECOLON + " " + FilterType;

        [JsonIgnore]
        public string TypeLocalized
        {
            get
            {
                // The key is "ACTION_" plus the member name in upper case, so a member named Foo
                // looks up ACTION_FOO; GetString returns null for a missing key, and the plain
                // member name is shown instead.
                var lookupKey = String.Format("ACTION_{0}", Type).ToUpper();
                var translation = Resource.ResourceManager.GetString(lookupKey);
                return translation ?? Type.ToString();
            }
        }
    }
}
