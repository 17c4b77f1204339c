/*
 * Per-task printer and driver options mapped to JSON keys, printer identity and sharing first,
 * then driver settings. Each driver-setting property carries ConfigurableSetting with a
 * SettingEnum member linking it to a driver setting, while the printer fields and the plugin and
 * profile lists carry none. Values are plain strings or nested objects, so the meaning of a string
 * such as PaperSource lies with the code that reads it.
 */
using System.Collections.Generic;
using DriverDistributor.Common.Attributes;
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class TaskSettings
    {
        [JsonProperty(PropertyName = "previous_printer_name")]
        public string PreviousPrinterName { get; set; }

        [JsonProperty(PropertyName = "printer_name")]
        public string PrinterName { get; set; }

        [JsonProperty(PropertyName = "address")]
        public string PrinterAddress { get; set; }

        /// <summary>
        /// is_default and is_shared are bools, so a JSON document that omits them deserializes to
        /// false.
        /// </summary>
        [JsonProperty(PropertyName = "is_default")]
        public bool IsPrinterDefault { get; set; }

        [JsonProperty(PropertyName = "is_shared")]
        public bool IsPrinterShared { get; set; }

        [JsonProperty(PropertyName = "share_name")]
        public string PrinterShareName { get; set; }

        [JsonProperty(PropertyName = "active_directory")]
        public bool IsPublishActiveDirectory { get; set; }

        /// <summary>
        /// Port integration details are a nested object under port_integration and carry no
        /// ConfigurableSetting attribute.
        /// </summary>
        [JsonProperty(PropertyName = "port_integration")]
        public PortInfo PortInfoIntegration { get; set; }

        /// <summary>
        /// The attribute argument names the driver setting the property belongs to, and the JSON
        /// key is set separately by JsonProperty, so renaming the property changes neither.
        /// </summary>
        [ConfigurableSetting(DriverSettings.SettingEnum.PAPER_SOURCE)]
        [JsonProperty(PropertyName = "paper_source")]
        public string PaperSource { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.PAPER_OUTPUT)]
        [JsonProperty(PropertyName = "paper_output")]
        public string PaperOutput { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.PRINT_SIZE)]
        [JsonProperty(PropertyName = "print_size")]
        public string PrintSize { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.PAGE_SIZE)]
        [JsonProperty(PropertyName = "page_size")]
        public string PageSize { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.COLOR_MODE)]
        [JsonProperty(PropertyName = "color_mode")]
        public string ColorMode { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.DUPLEX)]
        [JsonProperty(PropertyName = "duplex")]
        public string Duplex { get; set; }

        /// <summary>
        /// Pages-per-sheet, KNM, lock, job storage, login, accounting and password data are nested
        /// objects; a missing key leaves the property null rather than an empty object.
        /// </summary>
        [ConfigurableSetting(DriverSettings.SettingEnum.MULTI_PAGES_PER_SHEET_INFO)]
        [JsonProperty(PropertyName = "multi_pages_per_sheet_info")]
        public MultiPagesPerSheetInfo MultiPagesInfo { get; set; }

        /// <summary>
        /// Property name, JSON key silent_auto_config and setting member KACT all differ, so a
        /// search for one will not find the others.
        /// </summary>
        [ConfigurableSetting(DriverSettings.SettingEnum.KACT)]
        [JsonProperty(PropertyName = "silent_auto_config")]
        public string SilentAutoConfig { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.RAM_DISK)]
        [JsonProperty(PropertyName = "ram_disk")]
        public string RamDisk { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.KNM_INTEGRATION)]
        [JsonProperty(PropertyName = "knm_integration")]
        public KNMData KNMIntegration { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.PDL_MODE)]
        [JsonProperty(PropertyName = "pdl_mode")]
        public string PDLMode { get; set; }


        /// <summary>
        /// Plugins and Profiles are lists without ConfigurableSetting; equality of their items,
        /// defined in Plugin and Profile, compares names, plus language code for plugins.
        /// </summary>
        [JsonProperty(PropertyName = "plugins")]
        public IList<Plugin> Plugins { get; set; }

        [JsonProperty(PropertyName = "profiles")]
        public IList<Profile> Profiles { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.LOCK_SETTING_INFO)]
        [JsonProperty(PropertyName = "lock_setting_info")]
        public LockSettingData LockSettingInfo { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.JOB_STORAGE_INFO)]
        [JsonProperty(PropertyName = "job_storage_info")]
        public JobStorageData JobStorageInfo { get; set; }

        /// <summary>
        /// Device options are a list of objects; a missing device_options key leaves it null.
        /// </summary>
        [ConfigurableSetting(DriverSettings.SettingEnum.DEVICE_OPTIONS)]
        [JsonProperty(PropertyName = "device_options")]
        public IList<DeviceOption> DeviceOptions { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.USER_LOGIN)]
        [JsonProperty(PropertyName = "user_login_data")]
        public UserLoginData UserLoginData { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.JOB_ACCOUNTING)]
        [JsonProperty(PropertyName = "job_accounting_data")]
        public JobAccountingData JobAccountingData { get; set; }

        [ConfigurableSetting(DriverSettings.SettingEnum.PASSWORD_PROTECT)]
        [JsonProperty(PropertyName = "password_protect_setting")]
        public PasswordProtectSetting PasswordProtectSetting { get; set; }

        /// <summary>
        /// Display text joining name and address with " | ", so "Office" and "host1" give "Office |
        /// host1"; without JsonIgnore, Json.NET writes this read-only property as NameAddress when
        /// serializing and skips it when reading.
        /// </summary>
        public string NameAddress => PrinterName + " | " + PrinterAddress;
    }
}
