/*
 * Message telling which driver source tab was selected, ONLINE or INF.
 */
namespace DriverDistributor.Common.Messages
{
    public class SelectedDriverTabMessage
    {
        public Tabs Tab { get; set; }

        public SelectedDriverTabMessage(Tabs tab)
        {
            this.Tab = tab;
        }
    }
}
