/*
 * Pairs a display label with a string-parameter MvvmLight RelayCommand, so a view can bind both
 * the text and the action from one object.
 */
using GalaSoft.MvvmLight.Command;

namespace DriverDistributor.Common.Models
{
    public class Button
    {
        private string content;
        private RelayCommand<string> command;
        public string Content { get => content; set => content = value; }
        public RelayCommand<string> Command { get => command; set => command = value; }

        public Button(string content, RelayCommand<string> command)
        {
            Content = content;
            Command = command;
        }

    }
}
