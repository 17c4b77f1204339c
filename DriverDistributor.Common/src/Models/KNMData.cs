/*
 * JSON-mapped connection settings: an enable flag, a server and port, Windows authentication or a
 * username and password, and two policy-conflict flags.
 */
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class KNMData
    {

        private bool isEnabled;
        private string server;

        [JsonProperty(PropertyName = "is_enabled")]
        public bool IsEnabled { get => isEnabled; set => isEnabled = value; }

        [JsonProperty(PropertyName = "server")]
        public string Server { get => server; set => server = value; }

        /// <summary>
        /// Defaults to 9094. The default stays when the JSON has no "port" key and is replaced when
        /// it does.
        /// </summary>
        private int port = 9094;

        [JsonProperty(PropertyName = "port")]
        public int Port { get => port; set => port = value; }

        /// <summary>
        /// Nothing here ties this flag to Username and Password; all three are stored as given.
        /// </summary>
        private bool useWindowsAuthentication;
        [JsonProperty(PropertyName = "use_windows_authentication")]
        public bool UseWindowsAuthentication { get => useWindowsAuthentication; set => useWindowsAuthentication = value; }

        private string username;
        [JsonProperty(PropertyName = "username")]
        public string Username { get => username; set => username = value; }

        private string password;
        [JsonProperty(PropertyName = "password")]
        public string Password { get => password; set => password = value; }

        private bool noNotificationPolicyConflict;
        [JsonProperty(PropertyName = "no_notification_policy_conflict")]
        public bool NoNotificationPolicyConflict { get => noNotificationPolicyConflict; set => noNotificationPolicyConflict = value; }

        /// <summary>
        /// The JSON key "no_popup_continue" differs from the property name, so renaming either side
        /// breaks the mapping.
        /// </summary>
        private bool noPopupPolicyConflictContinue;
        [JsonProperty(PropertyName = "no_popup_continue")]
        public bool NoPopupPolicyConflictContinue { get => noPopupPolicyConflictContinue; set => noPopupPolicyConflictContinue = value; }
    }
}
