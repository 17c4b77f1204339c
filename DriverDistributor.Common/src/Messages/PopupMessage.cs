/*
 * Message carrying a single text string for a popup, settable after construction.
 */
namespace DriverDistributor.Common.Messages
{
    public class PopupMessage
    {
        public string Message { get; set; }

        public PopupMessage(string message)
        {
            this.Message = message;
        }
    }
}
