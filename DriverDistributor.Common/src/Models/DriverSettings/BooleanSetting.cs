/*
 * A driver setting whose state is one bool; each constructor passes its identifiers to the
 * matching BaseSetting constructor, and the overloads taking a bool also set Value.
 */
namespace DriverDistributor.Common.Models.DriverSettings
{
    public class BooleanSetting : BaseSetting
    {
        public bool Value { get; set; }

        /// <summary>
        /// Text labels for the setting's states: YesIdentifier and TrueValue both start as "Yes"
        /// and FalseValue as "No", and each can be replaced after construction.
        /// </summary>
        public string YesIdentifier { get; set; } = "Yes";
        public string TrueValue { get; set; } = "Yes";
        public string FalseValue { get; set; } = "No";


        /// <summary>
        /// Overloads without a bool argument leave Value at false, the default for bool.
        /// </summary>
        public BooleanSetting(SettingEnum id, string driverId) : base(id, driverId)
        {
        }

        public BooleanSetting(SettingEnum id, string driverId, string defaultValueId) : base(id, driverId, defaultValueId)
        {
        }

        public BooleanSetting(SettingEnum id, string driverId, string defaultValueId, string kMSetKXId) : base(id, driverId, defaultValueId, kMSetKXId) { }

        public BooleanSetting(SettingEnum id, string driverId, bool value) : base(id, driverId)
        {
            this.Value = value;
        }

        public BooleanSetting(SettingEnum id, string driverId, string defaultValueId, bool value) : base(id, driverId, defaultValueId)
        {
            this.Value = value;
        }
        public BooleanSetting(SettingEnum id, string driverId, string defaultValueId, string kMSetKXId, bool value) : base(id, driverId, defaultValueId, kMSetKXId)
        {
            this.Value = value;
        }
    }
}
