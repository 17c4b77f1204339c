/*
 * Backs a small dialog in which the user either specifies a box number and password or leaves them
 * out. Finish turns the SecureString password into plain text, pads the box number to four digits
 * and closes the dialog named "MessageDialog" with the resulting JobStorageData. Finish is enabled
 * only when the view's validation rules pass.
 */
using System.Net;
using System.Security;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Rules;
using DriverDistributor.Common.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MaterialDesignThemes.Wpf;

namespace DriverDistributor.Common.ViewModels.DriverSettings
{
    public class CustomBoxConfigurationViewModel : ViewModelBase
    {
        public const string IsSpecifyBoxNumberSelectedPropertyName = "IsSpecifyBoxNumberSelected";
        public const string SpecificBoxNumberPropertyName = "SpecificBoxNumber";
        public const string SpecificBoxPasswordPropertyName = "SpecificBoxPassword";

        private bool _isSpecifyBoxNumberSelected;
        private SecureString _specificBoxPassword;
        private RelayCommand<object> _finishCommand;
        private RelayCommand _cancelCommand;
        private string _specificBoxNumber = "";

        public bool IsSpecifyBoxNumberSelected
        {
            get { return _isSpecifyBoxNumberSelected; }
            set { Set(IsSpecifyBoxNumberSelectedPropertyName, ref _isSpecifyBoxNumberSelected, value); }
        }

        public string SpecificBoxNumber
        {
            get { return _specificBoxNumber; }
            set { Set(SpecificBoxNumberPropertyName, ref _specificBoxNumber, value); }
        }

        public SecureString SpecificBoxPassword
        {
            get { return _specificBoxPassword; }
            set { Set(SpecificBoxPasswordPropertyName, ref _specificBoxPassword, value); }
        }

        public RelayCommand<object> FinishCommand
        {
            get { return _finishCommand ?? (_finishCommand = new RelayCommand<object>(Finish, CanFinish)); }
        }

        private void Finish(object parameter)
        {
            // The password is converted on every Finish, even when no box number is specified and
            // the text is then discarded.
            string password = new NetworkCredential(string.Empty, SpecificBoxPassword).Password;
            JobStorageData data = new JobStorageData
            {
                IsSpecifyBoxNumber = IsSpecifyBoxNumberSelected,
                BoxSpecificNumber = IsSpecifyBoxNumberSelected ? SpecificBoxNumber.PadLeft(4, '0') : "",
                BoxSpecificPassword = IsSpecifyBoxNumberSelected ? password : ""
            };
            DialogHost.Close("MessageDialog", data);
        }

        private bool CanFinish(object parameter)
        {
            // The command parameter is expected to be the view's root element; until it is bound,
            // Finish is not available.
            return parameter is System.Windows.DependencyObject page && Validator.IsValid(page);
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel)); }
        }

        private void Cancel()
        {
            // Cancel produces no JobStorageData; it only calls DialogUtility.Close with an empty
            // string.
            DialogUtility.Close("");
        }
    }
}
