/*
 * Carries the user login choices (whether login is on, whether to prompt for a name, and a fixed
 * name with its password), which Newtonsoft.Json maps to snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class UserLoginData
    {
        [JsonProperty(PropertyName = "is_user_login")]
        public bool IsUserLogin { get; set; }
        [JsonProperty(PropertyName = "is_name_prompt_checked")]
        public bool IsNamePromptChecked { get; set; }
        [JsonProperty(PropertyName = "specific_name")]
        public string SpecificName { get; set; }
        [JsonProperty(PropertyName = "specific_name_password")]
        public string SpecificNamePassword { get; set; }
    }
}
