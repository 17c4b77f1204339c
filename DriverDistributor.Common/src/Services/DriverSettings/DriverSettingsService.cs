/*
 * Base for per-driver setting services: subclasses supply the setting list and the value reads and
 * writes, and the shared lookups here search GetSettings by Id.
 */
using DriverDistributor.Common.Models.DriverSettings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

using DriverDistributor.Localization;

namespace DriverDistributor.Common.Services.DriverSettings
{
    public abstract class DriverSettingsService : IDriverSettingsService
    {
        public abstract IEnumerable<BaseSetting> GetSettings();

        /// <summary>
        /// The two SetValue overloads forward to each other, so a subclass overrides at least one
        /// of them for a call to end.
        /// </summary>
        public virtual bool SetValue(SettingEnum settingId, object value) => SetValue(settingId, null, null, value);

        public virtual bool SetValue(SettingEnum settingId, string fullDriverName, Version fullDriverVersion, object value) => SetValue(settingId, value);

        public abstract object GetValue(SettingEnum settingId);

        public IEnumerable<BaseSetting> AllSettings { get { return new List<BaseSetting>(); } }

        private string _driverFileLocation;
        public string DriverFileLocation { get { return _driverFileLocation; } set { _driverFileLocation = value; } }

        public BaseSetting GetSetting(SettingEnum settingId)
        {
            return GetSettings().FirstOrDefault(b => b.Id.Equals(settingId));
        }

        public bool IsSupported(SettingEnum settingId)
        {
            return GetSetting(settingId) != null;
        }

        public IEnumerable<Option> GetOptions(SettingEnum settingId)
        {
            // The cast throws when the matching setting is not a ListSetting, while no match at
            // all gives null and the method returns null.
            var setting = (ListSetting)GetSettings().FirstOrDefault(b => b.Id.Equals(settingId));

            if (setting == null)
            {
                return null;
            }

            return setting.Options;
        }

        protected string GetDescription(string settingName)
        {
            // Upper-casing with a fixed culture keeps keys independent of the machine's culture;
            // for example "Paper Size" becomes SETTING_PAPERSIZE_DESC, and a missing resource
            // returns the name itself.
            string descriptionKey = settingName.ToUpper(CultureInfo.GetCultureInfo("en-GB"));
            descriptionKey = descriptionKey.Replace(" ", string.Empty);
            descriptionKey = "SETTING_" + descriptionKey + "_DESC";
            return Resource.ResourceManager.GetString(descriptionKey) ?? settingName;
        }
    }
}
