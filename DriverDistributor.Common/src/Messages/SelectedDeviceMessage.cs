/*
 * Message wrapping a selected DeviceViewModel, stored as passed in and settable afterwards by any
 * holder.
 */
using DriverDistributor.Common.ViewModels;

namespace DriverDistributor.Common.Messages
{
    public class SelectedDeviceMessage
    {
        public DeviceViewModel Device { get; set; }

        public SelectedDeviceMessage(DeviceViewModel selectedDevice)
        {
            this.Device = selectedDevice;
        }
    }
}
