/*
 * Shows a popup by sending a PopupMessage through the default MvvmLight messenger.
 */
using DriverDistributor.Common.Messages;

namespace DriverDistributor.Common.Services
{
    public class MessagingUtility
    {
        public static void ShowMessage(string message)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new PopupMessage(message));
        }
    }
}
