/*
 * Message that names one view model, as a ViewModelName value, to be reset.
 */
namespace DriverDistributor.Common.Messages
{
    public class ResetViewModelMessage
    {
        public ViewModelName ViewModelName { get; set; }

        public ResetViewModelMessage(ViewModelName viewModelName)
        {
            this.ViewModelName = viewModelName;
        }
    }
}
