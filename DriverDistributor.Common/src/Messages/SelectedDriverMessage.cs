/*
 * Message wrapping the selected Driver model in a settable property, for receivers that react to a
 * driver selection.
 */
using DriverDistributor.Common.Models;
using DriverDistributor.Common.ViewModels;

namespace DriverDistributor.Common.Messages
{
    public class SelectedDriverMessage
    {
        public Driver Driver { get; set; }

        public SelectedDriverMessage(Driver driver)
        {
            this.Driver = driver;
        }
    }
}
