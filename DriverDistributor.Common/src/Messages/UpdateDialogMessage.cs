/*
 * Message carrying a title and message text for updating a dialog; both come from the constructor.
 */
namespace DriverDistributor.Common.Messages
{
    public class UpdateDialogMessage
    {
        public UpdateDialogMessage(string title, string message)
        {
            this.Title = title;
            this.Message = message;
        }

        public string Title { get; set; }

        public string Message { get; set; }
    }
}
