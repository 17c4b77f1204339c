/*
 * Collects the settings for a server connection through bindable MvvmLight properties: host, port,
 * Windows or explicit credentials, and two policy flags. Finish builds a KNMData from the current
 * values, with IsEnabled set to true, and closes the "MessageDialog" host with it, so the code
 * awaiting that dialog receives the object. Cancel closes the same host through DialogUtility with
 * an empty string result. Finish can run only while the element passed as command parameter
 * reports no validation errors.
 */
namespace DriverDistributor.Common.ViewModels.DriverSettings
{
    using DriverDistributor.Common.Models;
    using DriverDistributor.Common.Rules;
    using DriverDistributor.Common.Utils;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using MaterialDesignThemes.Wpf;
    using System.Net;
    using System.Security;
    using System.Windows;

    public class KNMConfigurationViewModel : ViewModelBase
    {
        public const string ServerPropertyName = "Server";
        private string server = "";

        /// <summary>
        /// Sets and gets the Server property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Server
        {
            get { return server; }
            // Set raises PropertyChanged only when the new value differs from the stored one, and
            // every property here works the same way.
            set { Set(ServerPropertyName, ref server, value); }
        }

        public const string PortPropertyName = "Port";
        /// <summary>
        /// Starts at 9094 until the bound field changes it.
        /// </summary>
        private int port = 9094;

        public int Port
        {
            get { return port; }
            set { Set(PortPropertyName, ref port, value); }
        }

        public const string UseWindowsAuthenticationPropertyName = "UseWindowsAuthentication";
        /// <summary>
        /// Windows authentication starts selected, but Username and Password are still copied into
        /// KNMData on Finish whatever this flag holds.
        /// </summary>
        private bool useWindowsAuthentication = true;

        public bool UseWindowsAuthentication
        {
            get { return useWindowsAuthentication; }
            set { Set(UseWindowsAuthenticationPropertyName, ref useWindowsAuthentication, value); }
        }

        public const string UsernamePropertyName = "Username";
        private string username = "";

        /// <summary>
        /// Sets and gets the Username property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Username
        {
            get { return username; }
            set { Set(UsernamePropertyName, ref username, value); }
        }

        public const string PasswordPropertyName = "Password";
        /// <summary>
        /// Held as a SecureString and turned into plain text only in ExecuteFinishCommand.
        /// </summary>
        private SecureString password;

        public SecureString Password
        {
            get { return password; }
            set { Set(PasswordPropertyName, ref password, value); }
        }

        public const string NoNotificationPolicyConflictsPropertyName = "NoNotificationPolicyConflicts";
        private bool noNotificationPolicyConflicts = false;

        public bool NoNotificationPolicyConflicts
        {
            get { return noNotificationPolicyConflicts; }
            set { Set(NoNotificationPolicyConflictsPropertyName, ref noNotificationPolicyConflicts, value); }
        }

        public const string NoPopupPolicyConflictContinuePropertyName = "NoPopupPolicyConflictContinue";
        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool noPopupPolicyConflictContinue = true;

        public bool NoPopupPolicyConflictContinue
        {
            get { return noPopupPolicyConflictContinue; }
            set { Set(NoPopupPolicyConflictContinuePropertyName, ref noPopupPolicyConflictContinue, value); }
        }

        #region Commands

        /// <summary>
        /// Created on first access and cached, so bindings always see the same command instance.
        /// </summary>
        private RelayCommand<object> _FinishCommand;

        /// <summary>
        /// Gets the FinishCommand.
        /// </summary>
        public RelayCommand<object> FinishCommand => _FinishCommand ?? (_FinishCommand = new RelayCommand<object>(ExecuteFinishCommand, CanExecuteFinishCommand));

        private void ExecuteFinishCommand(object content)
        {
            // NetworkCredential converts the SecureString into an ordinary string, because the
            // KNMData password is assigned as a string.
            var password = new NetworkCredential(string.Empty, this.Password).Password;

            var knmData = new KNMData()
            {
                IsEnabled = true,
                NoNotificationPolicyConflict = this.NoNotificationPolicyConflicts,
                NoPopupPolicyConflictContinue = this.NoPopupPolicyConflictContinue,
                Password = password,
                Port = this.Port,
                Server = this.Server,
                Username = this.Username,
                UseWindowsAuthentication = this.UseWindowsAuthentication
            };

            // The object passed here becomes the result of the awaited DialogHost.Show for
            // "MessageDialog"; a caller using DialogUtility.Show would get only its ToString.
            DialogHost.Close("MessageDialog", knmData);
        }

        private bool CanExecuteFinishCommand(object content)
        {
            // Finish is enabled only while the content element passed as parameter has no
            // validation errors; until it is bound, Finish is not available.
            return content is DependencyObject page && Validator.IsValid(page);
        }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public RelayCommand CancelCommand => _CancelCommand ?? (_CancelCommand = new RelayCommand(ExecuteCancelCommand));

        private RelayCommand _CancelCommand;

        /// <summary>
        /// Closes with an empty string, which callers can tell apart from the KNMData returned by
        /// Finish.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            DialogUtility.Close();
        }

        #endregion
    }
}
