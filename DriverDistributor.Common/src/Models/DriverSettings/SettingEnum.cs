/*
 * Identifies each driver setting; ConfigurableSettingAttribute tags properties with these values.
 */
using DriverDistributor.Common.Models.DriverSettings;

namespace DriverDistributor.Common.Models.DriverSettings
{
    public enum SettingEnum
    {
        /// <summary>
        /// NOT_EXISTING is value 0, so an unset SettingEnum field or default(SettingEnum) reads as
        /// not existing.
        /// </summary>
        NOT_EXISTING,
        PAPER_SOURCE,
        PAPER_OUTPUT,
        COLOR_MODE,
        DUPLEX,
        KACT,
        RAM_DISK,
        PDL_MODE,
        KNM_INTEGRATION,
        PRINT_SIZE,
        PAGE_SIZE,
        LOCK_SETTING_INFO,
        IS_MULTI_PAGES_PER_SHEET,
        MULTI_PAGES_PER_SHEET_INFO,
        PASSWORD_PROTECT,
        USER_LOGIN,
        JOB_ACCOUNTING,
        DEVICE_OPTIONS,
        JOB_STORAGE_INFO,
    }
}
