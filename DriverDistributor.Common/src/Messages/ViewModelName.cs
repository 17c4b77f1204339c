/*
 * Names the view models that a ResetViewModelMessage can point at, as seven values.
 */
namespace DriverDistributor.Common.Messages
{
    public enum ViewModelName
    {
        DeleteDriver,
        DeviceSelection,
        DriverActionScreen,
        DriverSelection,
        DriverSelectionINFSourceSelection,
        DriverSelectionOnlineSourceSelection,
        DriverSettings
    }
}
