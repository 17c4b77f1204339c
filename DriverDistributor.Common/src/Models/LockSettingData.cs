/*
 * JSON-mapped lock request: the settings to lock, the settings to unlock and an optional password
 * for the lock.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DriverDistributor.Common.Models
{
    public class LockSettingData
    {
        /// <summary>
        /// Neither list is initialized, so each stays null rather than empty when the JSON omits
        /// its key.
        /// </summary>
        private List<string> settingsToLock;
        [JsonProperty(PropertyName ="settings_to_lock")]
        public List<string> SettingsToLock { get => settingsToLock; set => settingsToLock = value; }

        private List<string> settingsToUnlock;
        [JsonProperty(PropertyName = "settings_to_unlock")]
        public List<string> SettingsToUnlock { get => settingsToUnlock; set => settingsToUnlock = value; }

        /// <summary>
        /// WithPassword and LockSettingPassword are stored independently; nothing here requires one
        /// when the other is set.
        /// </summary>
        private bool withPassword;
        [JsonProperty(PropertyName = "with_password")]
        public bool WithPassword { get => withPassword; set => withPassword = value; }

        private string lockSettingPassword;
        [JsonProperty(PropertyName = "lock_setting_password")]
        public string LockSettingPassword { get => lockSettingPassword; set => lockSettingPassword = value; }
    }
}
