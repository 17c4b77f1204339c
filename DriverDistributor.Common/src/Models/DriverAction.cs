/*
 * Lists the actions a driver task can take; each EnumMember attribute gives that action's
 * lowercase serialized string, such as install.
 */
using System.Runtime.Serialization;

namespace DriverDistributor.Common.Models
{
    public enum DriverAction
    {
        /// <summary>
        /// NONE is declared first, so the default value 0 means no action.
        /// </summary>
        [EnumMember(Value = "none")]
        NONE,
        [EnumMember(Value = "install")]
        INSTALL,
        [EnumMember(Value = "upgrade")]
        UPGRADE,
        [EnumMember(Value = "delete")]
        DELETE,
        [EnumMember(Value = "configure")]
        CONFIGURE,
    }
}
