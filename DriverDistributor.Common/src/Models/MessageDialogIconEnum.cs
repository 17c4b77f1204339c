namespace DriverDistributor.Common.Models
{
    /// <summary>
    /// The type of icons
    /// </summary>
    public enum MessageDialogIconEnum
    {
        /// <summary>
        /// NONE is 0, so an icon value that is never assigned is NONE.
        /// </summary>
        NONE,
        INFORMATION, 
        ERROR, 
        WARNING,
        QUESTION,
        DOWNLOAD
    }
}
