/*
 * Holds one driver setting, keyed by a SettingEnum value, as settable properties. The constructors
 * chain so that each one adds a single field to the previous one, and any field not passed stays
 * null.
 */
namespace DriverDistributor.Common.Models.DriverSettings
{
    public class BaseSetting
    {
        public SettingEnum Id { get; set; }

        public string DriverId { get; set; }

        public string DefaultValueId { get; set; }

        public string KMSetKXId { get; set; }

        public string Description { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Leaves Id at the enum's default value and every string null; no constructor ever sets
        /// Value.
        /// </summary>
        public BaseSetting() { }

        public BaseSetting(SettingEnum id)
            : this()
        {
            Id = id;
        }

        public BaseSetting(SettingEnum id, string driverId)
            : this(id)
        {
            DriverId = driverId;
        }

        public BaseSetting(SettingEnum id, string driverId, string defaultValueId)
            : this(id, driverId)
        {
            DefaultValueId = defaultValueId;
        }

        public BaseSetting(SettingEnum id, string driverId, string defaultValueId, string kMSetKXId)
            : this(id, driverId, defaultValueId)
        {
            KMSetKXId = kMSetKXId;
        }
    }
}
