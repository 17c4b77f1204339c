/*
 * Carries the job accounting choices (whether accounting is on, whether to prompt for an account
 * id, and a fixed id), which Newtonsoft.Json maps to snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class JobAccountingData
    {
        [JsonProperty(PropertyName = "is_job_accounting")]
        public bool IsJobAccounting { get; set; }
        [JsonProperty(PropertyName = "is_account_id_prompt_checked")]
        public bool IsAccountIdPromptChecked { get; set; }
        [JsonProperty(PropertyName = "specific_account_id")]
        public string SpecificAccountId { get; set; }
    }
}
