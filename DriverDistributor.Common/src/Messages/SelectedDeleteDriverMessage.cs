/*
 * Message describing a driver chosen for deletion as a filter type and filter value pair, both
 * plain strings settable after construction.
 */
namespace DriverDistributor.Common.Messages
{
    public class SelectedDeleteDriverMessage
    {
        public SelectedDeleteDriverMessage(string filterType, string filterValue)
        {
            this.FilterType = filterType;
            this.FilterValue = filterValue;
        }

        public string FilterType { get; set; }

        public string FilterValue { get; set; }
    }
}
