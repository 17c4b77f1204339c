/*
 * Job settings serialized by Newtonsoft.Json under snake_case keys; the three flags default to
 * false and the strings to null, so keys missing from the JSON leave those defaults.
 */
namespace DriverDistributor.Common.Models
{
    public class JobStorageData
    {
        /// <summary>
        /// The stored key is the PropertyName text, not the C# name, so changing it stops older
        /// JSON from mapping onto this property.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "is_job_enabled")]
        public bool IsJobEnabled { get; set; } = false;

        [Newtonsoft.Json.JsonProperty(PropertyName = "job_type")]
        public string JobType { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "is_specify_password")]
        public bool IsSpecifyPassword { get; set; } = false;

        [Newtonsoft.Json.JsonProperty(PropertyName = "specific_password")]
        public string SpecificPassword { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "is_specify_box_number")]
        public bool IsSpecifyBoxNumber { get; set; } = false;

        [Newtonsoft.Json.JsonProperty(PropertyName = "box_specific_number")]
        public string BoxSpecificNumber { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "box_specific_password")]
        public string BoxSpecificPassword { get; set; }
    }
}
