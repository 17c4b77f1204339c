/*
 * Backs the shared message dialog: each ShowDialogMessage sets its title, text, icon and buttons.
 * Every button runs one shared command, whose string parameter becomes the dialog's result. An
 * UpdateDialogMessage can later rewrite the text, but only while the title still matches, which
 * keeps an update meant for one dialog from changing another.
 */
using System.Collections.ObjectModel;
using DriverDistributor.Common.Messages;
using DriverDistributor.Common.Models;
using DriverDistributor.Localization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MaterialDesignThemes.Wpf;

namespace DriverDistributor.Common.ViewModels
{
    public class MessageDialogViewModel : ViewModelBase
    {
        public const string TitlePropertyName = "Title";
        public const string MessagePropertyName = "Message";
        public const string IconEnumPropertyName = "IconEnum";
        public const string ButtonsPropertyName = "Buttons";

        private string _title;
        private string _message;
        private MessageDialogIconEnum _iconEnum;
        private RelayCommand<string> _buttonCommand;
        private ObservableCollection<Button> _buttons = new ObservableCollection<Button>();

        public MessageDialogViewModel()
        {
            RegisterMessages();
        }

        public string Title
        {
            get { return _title; }
            set { Set(TitlePropertyName, ref _title, value); }
        }

        public string Message
        {
            get { return _message; }
            set { Set(MessagePropertyName, ref _message, value); }
        }

        public MessageDialogIconEnum IconEnum
        {
            get { return _iconEnum; }
            set { Set(IconEnumPropertyName, ref _iconEnum, value); }
        }

        public ObservableCollection<Button> Buttons
        {
            get { return _buttons; }
            set { Set(ButtonsPropertyName, ref _buttons, value); }
        }

        private void AddButtons(MessageDialogButtonEnum buttons)
        {
            // A second ShowDialogMessage replaces the buttons of the first.
            Buttons.Clear();
            // Buttons are added in the fixed order OK, YES, NO, CANCEL whatever the flag
            // combination; for example YES | NO gives YES then NO, and a value with none of these
            // flags leaves the dialog with no buttons.
            if (buttons.HasFlag(MessageDialogButtonEnum.OK))
            {
                Buttons.Add(new Button(Resource.OK, ButtonCommand));
            }
            if (buttons.HasFlag(MessageDialogButtonEnum.YES))
            {
                Buttons.Add(new Button(Resource.YES, ButtonCommand));
            }
            if (buttons.HasFlag(MessageDialogButtonEnum.NO))
            {
                Buttons.Add(new Button(Resource.NO, ButtonCommand));
            }
            if (buttons.HasFlag(MessageDialogButtonEnum.CANCEL))
            {
                Buttons.Add(new Button(Resource.CANCEL, ButtonCommand));
            }
        }

        public RelayCommand<string> ButtonCommand
        {
            get { return _buttonCommand ?? (_buttonCommand = new RelayCommand<string>(CloseWithResult)); }
        }

        private void CloseWithResult(string result)
        {
            // The routed close command with a null target travels from the keyboard-focused
            // element to the enclosing DialogHost and closes it with the button's string as the
            // result.
            DialogHost.CloseDialogCommand.Execute(result, null);
        }

        private void RegisterMessages()
        {
            // Registered at construction, so each instance reacts to every ShowDialogMessage sent
            // while it exists.
            Messenger.Default.Register<ShowDialogMessage>(this, HandleShowDialogMessage);
            Messenger.Default.Register<UpdateDialogMessage>(this, HandleUpdateDialogMessage);
        }

        private void HandleShowDialogMessage(ShowDialogMessage message)
        {
            Title = message.Title;
            Message = message.Message;
            IconEnum = message.Icon;
            AddButtons(message.MessageDialogButtonEnum);
        }

        private void HandleUpdateDialogMessage(UpdateDialogMessage message)
        {
            // An update is applied only when its title equals the current one, and it changes only
            // the message text; the icon and buttons stay as they are.
            if (Title == message.Title)
            {
                Title = message.Title;
                Message = message.Message;
            }
        }
    }
}
