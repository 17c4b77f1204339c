using System;

namespace DriverDistributor.Common.Models
{
    /// <summary>
    /// The type of buttons on the MessageBox
    /// </summary>
    [Flags]
    public enum MessageDialogButtonEnum
    {
        /// <summary>
        /// Powers of two so buttons combine; for example, OK | CANCEL is 9.
        /// </summary>
        NONE = 0,
        OK = 1,
        YES = 2,
        NO = 4,
        CANCEL = 8
    }
}
