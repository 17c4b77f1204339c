/*
 * Message carrying the chosen DriverAction, such as INSTALL or DELETE, to whoever receives it.
 */
using DriverDistributor.Common.Models;

namespace DriverDistributor.Common.Messages
{
    public class SelectedDriverActionMessage
    {
        public DriverAction Action { get; set; }

        public SelectedDriverActionMessage(DriverAction action)
        {
            this.Action = action;
        }
    }
}
