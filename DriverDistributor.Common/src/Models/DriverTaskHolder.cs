/*
 * Top-level JSON document for a batch: a silent flag, domain, user name and password held once for
 * the batch, and the tasks themselves under the "tasks" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using static DriverDistributor.Common.Models.DriverTask;

namespace DriverDistributor.Common.Models
{
    public class DriverTaskHolder
    {
        [JsonProperty(PropertyName = "silent")]
        public bool Silent { get; set; }
        [JsonProperty(PropertyName = "domain")]
        public string DomainName { get; set; }
        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        [JsonProperty(PropertyName = "tasks")]
        public List<DriverTask> DriverTasks { get; set; }
    }
}
