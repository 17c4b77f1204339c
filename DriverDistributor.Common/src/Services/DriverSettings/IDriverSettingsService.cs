using DriverDistributor.Common.Models.DriverSettings;
using System;
using System.Collections.Generic;

namespace DriverDistributor.Common.Services.DriverSettings
{
    public interface IDriverSettingsService
    {
        /// <summary>
        /// Property form of the settings list; GetSettings also yields BaseSetting items.
        /// </summary>
        IEnumerable<BaseSetting> AllSettings { get; }

        /// <summary>
        /// Gets or sets the driver file location.
        /// </summary>
        /// <value>The driver file location.</value>
        string DriverFileLocation { get; set; }

        IEnumerable<BaseSetting> GetSettings();
        /// <summary>
        /// Looks up one setting by SettingEnum; NOT_EXISTING is the enum's zero value, so an unset
        /// id maps to it.
        /// </summary>
        BaseSetting GetSetting(SettingEnum settingId);

        /// <summary>
        /// Sets the value for the specific settingId
        /// </summary>
        /// <param name="settingId">The ID of the setting</param>
        /// <param name="value">The value to set</param>
        /// <returns>Indication that the action completed succesfully</returns>
        bool SetValue(SettingEnum settingId, object value);

        /// <summary>
        /// Overload that also receives the full driver name and its Version alongside the value;
        /// like the short form, it returns a bool for success.
        /// </summary>
        bool SetValue(SettingEnum settingId, string fullDriverName, Version fullDriverVersion, object value);

        /// <summary>
        /// Gets the value for the specific settingId
        /// </summary>
        /// <param name="settingId">The ID of the setting</param>
        /// <returns>The value of the specific setting</returns>
        object GetValue(SettingEnum settingId);

        /// <summary>
        /// Determines whether the specified setting is supported
        /// </summary>
        bool IsSupported(SettingEnum settingId);

        /// <returns>The list of options</returns>
        IEnumerable<Option> GetOptions(SettingEnum settingId);
    }
}
