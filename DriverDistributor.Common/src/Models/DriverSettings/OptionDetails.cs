/*
 * Holds plain, settable data for one option: a description, an icon string and a supported flag.
 */
namespace DriverDistributor.Common.Models.DriverSettings
{
    public class OptionDetails
    {
        public string Description { get; set; }

        public string Icon { get; set; }

        public bool IsSupported { get; set; }
    }
}
