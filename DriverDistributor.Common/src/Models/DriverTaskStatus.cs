/*
 * Status of a driver task: NONE, which is the default 0, or ERROR.
 */
namespace DriverDistributor.Common.Models
{
    public enum DriverTaskStatus
    {
        NONE,
        ERROR
    }
}
