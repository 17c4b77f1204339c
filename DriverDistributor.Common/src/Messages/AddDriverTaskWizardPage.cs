/*
 * Names the add-driver-task wizard pages, numbered 0 to 4 in declared order.
 */
namespace DriverDistributor.Common.Messages
{
    public enum AddDriverTaskWizardPage
    {
        SELECTDRIVERACTION,
        DRIVERSELECTION, 
        DEVICESELECTION, 
        CONFIGURATION, 
        DELETE
    }
}
