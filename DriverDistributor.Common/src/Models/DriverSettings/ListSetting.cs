/*
 * Extends the base setting with a list of Option entries and reuses the base constructor chain for
 * the shared fields. Options starts as an empty list unless a constructor is given one.
 */
using System.Collections.Generic;

namespace DriverDistributor.Common.Models.DriverSettings
{
    public class ListSetting : BaseSetting
    {
        public List<Option> Options { get; set; } = new List<Option>();

        public ListSetting(SettingEnum id, string driverId) 
            : base(id, driverId) { }

        public ListSetting(SettingEnum id, string driverId, string defaultValueId) 
            : base(id, driverId, defaultValueId) { }

        public ListSetting(SettingEnum id, string driverId, string defaultValueId, string kMSetKXId) 
            : base(id, driverId, defaultValueId, kMSetKXId) { }

        public ListSetting(SettingEnum id, string driverId, List<Option> options)
            : base(id, driverId)
        {
            // Replaces the initializer's empty list with the caller's list reference, so a null
            // argument leaves Options null.
            Options = options;
        }

        public ListSetting(SettingEnum id, string driverId, string defaultValueId, List<Option> options)
            : base(id, driverId, defaultValueId)
        {
            Options = options;
        }
    }
}
