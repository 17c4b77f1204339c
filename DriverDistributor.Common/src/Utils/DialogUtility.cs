/*
 * Shows, updates and closes one shared MaterialDesign dialog host identified by "MessageDialog".
 * Each Show overload builds a fresh MessageDialog with a new view model and broadcasts the title,
 * message, icon and buttons as a ShowDialogMessage on the default MvvmLight messenger. It then
 * closes any dialog still open on that host and awaits DialogHost.Show. The object later passed to
 * DialogHost.Close for the same identifier becomes the awaited result, returned as its ToString.
 * Update only broadcasts new text and leaves the open dialog in place.
 */
namespace DriverDistributor.Common.Utils
{
    using DriverDistributor.Common.Messages;
    using DriverDistributor.Common.Models;
    using DriverDistributor.Common.ViewModels;
    using DriverDistributor.Common.Views;
    using GalaSoft.MvvmLight.Messaging;
    using MaterialDesignThemes.Wpf;
    using System.Threading.Tasks;

    public static class DialogUtility
    {
        /// <summary>
        /// Every method here targets this host identifier, and so do the Finish handlers of the
        /// settings view models.
        /// </summary>
        private const string MessageDialogId = "MessageDialog";

        /// <summary>
        /// Shows a message dialog and returns the result of the dialog.
        /// </summary>
        public static async Task<string> Show(string title, string message, MessageDialogIconEnum icon, MessageDialogButtonEnum buttons)
        {
            var view = new MessageDialog() { DataContext = new MessageDialogViewModel() };
            ShowMessage(title, message, icon, buttons);

            // Closing first lets the new dialog take the host instead of clashing with one still
            // open; the earlier dialog's awaited Show then completes with an empty string.
            if (DialogHost.IsDialogOpen(MessageDialogId))
            {
                Close();
            }

            return (await DialogHost.Show(view, MessageDialogId)).ToString();
        }

        /// <summary>
        /// Shows a message dialog with OK button and returns the result of the dialog.
        /// </summary>
        public static async Task<string> Show(string title, string message)
        {
            var view = new MessageDialog() { DataContext = new MessageDialogViewModel() };
            // Defaults to no icon and an OK button.
            ShowMessage(title, message, MessageDialogIconEnum.NONE, MessageDialogButtonEnum.OK);

            if (DialogHost.IsDialogOpen(MessageDialogId))
            {
                Close();
            }

            return (await DialogHost.Show(view, MessageDialogId)).ToString();
        }

        /// <summary>
        /// Shows a message dialog with an icon and OK button and returns the result of the dialog.
        /// </summary>
        public static async Task<string> Show(string title, string message, MessageDialogIconEnum icon)
        {
            var view = new MessageDialog() { DataContext = new MessageDialogViewModel() };
            ShowMessage(title, message, icon, MessageDialogButtonEnum.OK);

            if (DialogHost.IsDialogOpen(MessageDialogId))
            {
                Close();
            }

            return (await DialogHost.Show(view, MessageDialogId)).ToString();
        }

        public static void Update(string title, string message)
        {
            UpdateMessage(title, message);
        }

        public static void Close(string result = "")
        {
            DialogHost.Close(MessageDialogId, result);
        }

        private static void ShowMessage(string title, string message, MessageDialogIconEnum icon, MessageDialogButtonEnum buttons)
        {
            Messenger.Default.Send<ShowDialogMessage>(new ShowDialogMessage(title, message, icon, buttons));
        }

        private static void UpdateMessage(string title, string message)
        {
            Messenger.Default.Send(new UpdateDialogMessage(title, message));
        }
    }
}
