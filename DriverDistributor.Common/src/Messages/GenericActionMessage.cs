/*
 * Enumerates generic action messages, and CLOSINGAPPLICATION is its only value.
 */
namespace DriverDistributor.Common.Messages
{
    public enum GenericActionMessage
    {
        CLOSINGAPPLICATION
    }
}
