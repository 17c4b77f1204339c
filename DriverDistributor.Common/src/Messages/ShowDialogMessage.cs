/*
 * Message describing a dialog to show: a title, body text, an icon from MessageDialogIconEnum and
 * a button set from MessageDialogButtonEnum, all set by the constructor and settable later.
 */
using DriverDistributor.Common.Models;
using System.Windows;

namespace DriverDistributor.Common.Messages
{
    public class ShowDialogMessage
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public MessageDialogIconEnum Icon { get; set; }

        /// <summary>
        /// MessageDialogButtonEnum is a flags enum, so button values combine; for example, YES | NO
        /// is 2 + 4 = 6.
        /// </summary>
        public MessageDialogButtonEnum MessageDialogButtonEnum { get; set; }

        public ShowDialogMessage(
            string title, 
            string message,
            MessageDialogIconEnum icon,
            MessageDialogButtonEnum messageDialogButtonEnum)
        {
            this.Title = title;
            this.Message = message;
            this.Icon = icon;
            this.MessageDialogButtonEnum = messageDialogButtonEnum;
        }
    }
}
