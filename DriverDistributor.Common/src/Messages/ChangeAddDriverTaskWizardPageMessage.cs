/*
 * Message carrying a target wizard page as an int, built from either a raw number or an
 * AddDriverTaskWizardPage value.
 */
namespace DriverDistributor.Common.Messages
{
    public class ChangeAddDriverTaskWizardPageMessage
    {
        public int Page { get; set; }

        public ChangeAddDriverTaskWizardPageMessage(int page)
        {
            this.Page = page;
        }

        public ChangeAddDriverTaskWizardPageMessage(AddDriverTaskWizardPage page)
        {
            // The cast keeps the enum's ordinal, so CONFIGURATION becomes 3.
            this.Page = (int)page;
        }
    }
}
