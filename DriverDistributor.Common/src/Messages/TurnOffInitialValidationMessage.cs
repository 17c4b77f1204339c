/*
 * Message pairing a setting name with a flag telling whether initial validation should be turned
 * off for it; the constructor sets both values.
 */
namespace DriverDistributor.Common.Messages
{
    public class TurnOffInitialValidationMessage
    {
        public bool ShouldTurnOffInitialValidation { get; set; }

        public string SettingName { get; set; }

        public TurnOffInitialValidationMessage(
            bool shouldTurnOffInitialValidation,
            string settingName)
        {
            this.ShouldTurnOffInitialValidation = shouldTurnOffInitialValidation;
            this.SettingName = settingName;
        }
    }
}
