/*
 * Message carrying a header title and a cancel flag for updating the delete-driver dialog; the
 * constructor sets both.
 */
namespace DriverDistributor.Common.Messages
{
    public class UpdateDeleteDriverDialogMessage
    {
        public string HeaderTitle { get; set; }

        public bool IsCancel { get; set; }

        public UpdateDeleteDriverDialogMessage(string headerTitle, bool isCancel)
        {
            this.HeaderTitle = headerTitle;
            this.IsCancel = isCancel;
        }
    }
}
