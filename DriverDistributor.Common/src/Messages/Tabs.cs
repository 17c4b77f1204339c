/*
 * Lists the two driver source tabs, ONLINE and INF, numbered 0 and 1.
 */
namespace DriverDistributor.Common.Messages
{
    public enum Tabs
    {
        ONLINE,
        INF
    }
}
