/*
 * Message carrying a TaskSettings object, the chosen settings, in a property settable after
 * construction.
 */
using DriverDistributor.Common.Models;

namespace DriverDistributor.Common.Messages
{
    public class SelectedSettingsMessage
    {
        public TaskSettings Settings { get; set; }

        public SelectedSettingsMessage(TaskSettings settings)
        {
            this.Settings = settings;
        }
    }
}
