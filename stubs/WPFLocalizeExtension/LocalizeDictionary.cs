// Stand-in for WPFLocalizeExtension's LocalizeDictionary, which is not served here: its
// SetCultureCommand sets the culture the localized strings are looked up in.
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Input;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        private LocalizeDictionary()
        {
            SetCultureCommand = new SetCulture(this);
        }

        public CultureInfo Culture { get; private set; } = CultureInfo.CurrentUICulture;

        public ICommand SetCultureCommand { get; }

        private class SetCulture : ICommand
        {
            private readonly LocalizeDictionary _owner;

            public SetCulture(LocalizeDictionary owner)
            {
                _owner = owner;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => parameter is string;

            public void Execute(object parameter)
            {
                // Unlike WPFLocalizeExtension, which notifies bound localized values when its
                // culture changes, this stub raises no change notification.
                _owner.Culture = CultureInfo.GetCultureInfo((string)parameter);
                Thread.CurrentThread.CurrentUICulture = _owner.Culture;
            }
        }
    }
}
