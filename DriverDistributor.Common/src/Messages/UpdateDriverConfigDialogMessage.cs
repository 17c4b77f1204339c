/*
 * Message carrying a header title plus cancel and runner flags for updating the driver
 * configuration dialog.
 */
namespace DriverDistributor.Common.Messages
{
    public class UpdateDriverConfigDialogMessage
    {
        public string HeaderTitle { get; set; }

        public bool IsCancel { get; set; }

        public bool IsRunner { get; set; }

        /// <summary>
        /// isRunner is optional, so a call with two arguments leaves IsRunner false.
        /// </summary>
        public UpdateDriverConfigDialogMessage(string headerTitle, bool isCancel, bool isRunner = false)
        {
            this.HeaderTitle = headerTitle;
            this.IsCancel = isCancel;
            this.IsRunner = isRunner;
        }
    }
}
