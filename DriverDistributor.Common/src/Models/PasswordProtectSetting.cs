/*
 * JSON-mapped admin password protection: a flag and the password. The JSON keys differ from the
 * property names, so both must change together.
 */
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class PasswordProtectSetting
    {
        private bool protectAdminSettings;
        [JsonProperty(PropertyName ="is_password_protected")]
        public bool IsAdminSettingsPasswordProtected { get => protectAdminSettings; set => protectAdminSettings = value; }

        private string password;
        [JsonProperty(PropertyName = "protect_admin_password")]
        public string ProtectAdminSettingsPassword { get => password; set => password = value; }
    }
}
