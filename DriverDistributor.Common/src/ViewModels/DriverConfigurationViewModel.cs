/*
 * Backs the last step of the add-driver wizard: it collects the chosen action, driver, device and
 * settings from messages sent by earlier steps and keeps them in private fields. On Finish it
 * packs them into a DriverTask that closes the dialog as its result. Which settings tabs appear is
 * driven by PageSupportedMessage flags, and Finish is enabled only when the content of every tab
 * passes validation. The selection messages must arrive before Finish runs; any that never arrived
 * leave its field at the default. Previous moves the wizard back to device selection and resets
 * the settings view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DriverDistributor.Common.Messages;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Rules;
using DriverDistributor.Common.Services;
using DriverDistributor.Common.Utils;
using DriverDistributor.Localization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MaterialDesignThemes.Wpf;

namespace DriverDistributor.Common.ViewModels
{
    public class DriverConfigurationViewModel : ViewModelBase
    {
        public const string HeaderTitlePropertyName = "HeaderTitle";
        public const string IsCancelPropertyName = "IsCancel";
        public const string IsProfileTabSupportedPropertyName = "IsProfileTabSupported";
        public const string IsPluginTabSupportedPropertyName = "IsPluginTabSupported";
        public const string IsJobTabSupportedPropertyName = "IsJobTabSupported";
        public const string IsAdminTabSupportedPropertyName = "IsAdminTabSupported";
        public const string IsBasicTabSupportedPropertyName = "IsBasicTabSupported";
        public const string IsLayoutTabSupportedPropertyName = "IsLayoutTabSupported";
        public const string IsAdvancedTabSupportedPropertyName = "IsAdvancedTabSupported";
        public const string IsPrinterTabSelectedPropertyName = "IsPrinterTabSelected";

        /// <summary>
        /// These four fields are written only by message handlers and read only by Finish; nothing
        /// here clears them, so a value survives until a new message replaces it.
        /// </summary>
        private DriverAction _action;
        private Printer _printer;
        private Driver _driver;
        private TaskSettings _settings;
        private bool _isCancel;
        private RelayCommand _prevCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand<object> _finishCommand;
        private string _headerTitle = Resource.STEP4;
        /// <summary>
        /// All tabs start as supported, and each flag changes only through
        /// HandlePageSupportedMessage.
        /// </summary>
        private bool _isProfileTabSupported = true;
        private bool _isPluginTabSupported = true;
        private bool _isJobTabSupported = true;
        private bool _isAdminTabSupported = true;
        private bool _isBasicTabSupported = true;
        private bool _isLayoutTabSupported = true;
        private bool _isAdvancedTabSupported = true;
        /// <summary>
        /// Starts on the printer tab; Previous and unsupported-page messages move the selection
        /// back there.
        /// </summary>
        private bool _isPrinterTabSelected = true;

        public DriverConfigurationViewModel()
        {
            RegisterMessages();
        }

        public string HeaderTitle
        {
            get { return _headerTitle; }
            set { Set(HeaderTitlePropertyName, ref _headerTitle, value); }
        }

        public bool IsCancel
        {
            get { return _isCancel; }
            set { Set(IsCancelPropertyName, ref _isCancel, value); }
        }

        public bool IsProfileTabSupported
        {
            get { return _isProfileTabSupported; }
            set { Set(IsProfileTabSupportedPropertyName, ref _isProfileTabSupported, value); }
        }

        public bool IsPluginTabSupported
        {
            get { return _isPluginTabSupported; }
            set { Set(IsPluginTabSupportedPropertyName, ref _isPluginTabSupported, value); }
        }

        public bool IsJobTabSupported
        {
            get { return _isJobTabSupported; }
            set { Set(IsJobTabSupportedPropertyName, ref _isJobTabSupported, value); }
        }

        public bool IsAdminTabSupported
        {
            get { return _isAdminTabSupported; }
            set { Set(IsAdminTabSupportedPropertyName, ref _isAdminTabSupported, value); }
        }

        public bool IsBasicTabSupported
        {
            get { return _isBasicTabSupported; }
            set { Set(IsBasicTabSupportedPropertyName, ref _isBasicTabSupported, value); }
        }

        public bool IsLayoutTabSupported
        {
            get { return _isLayoutTabSupported; }
            set { Set(IsLayoutTabSupportedPropertyName, ref _isLayoutTabSupported, value); }
        }

        public bool IsAdvancedTabSupported
        {
            get { return _isAdvancedTabSupported; }
            set { Set(IsAdvancedTabSupportedPropertyName, ref _isAdvancedTabSupported, value); }
        }

        public bool IsPrinterTabSelected
        {
            get { return _isPrinterTabSelected; }
            set { Set(IsPrinterTabSelectedPropertyName, ref _isPrinterTabSelected, value); }
        }

        public RelayCommand PrevCommand
        {
            get { return _prevCommand ?? (_prevCommand = new RelayCommand(GoToPrevious)); }
        }

        private void GoToPrevious()
        {
            // Besides navigating back to device selection, it sends a reset addressed to the
            // DriverSettings view model; the driver, device and settings fields held here are left
            // as they are.
            Messenger.Default.Send(new ChangeAddDriverTaskWizardPageMessage(AddDriverTaskWizardPage.DEVICESELECTION));
            Messenger.Default.Send(new ResetViewModelMessage(ViewModelName.DriverSettings));
            // Selecting the printer tab means the view opens on it when the user returns to this
            // step, rather than on the tab last used.
            IsPrinterTabSelected = true;
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel)); }
        }

        private async void Cancel()
        {
            string result = await DialogUtility.Show(Resource.CLOSE, Resource.CLOSE_DIALOG_MESSAGE, MessageDialogIconEnum.QUESTION, MessageDialogButtonEnum.YES | MessageDialogButtonEnum.NO);
            if (result == Resource.YES)
            {
                DialogHost.Close("MainDialog");
            }
        }

        public RelayCommand<object> FinishCommand
        {
            get { return _finishCommand ?? (_finishCommand = new RelayCommand<object>(Finish, CanFinish)); }
        }

        private void Finish(object parameter)
        {
            // Any of these four that no message has set yet goes into the task at its default
            // value.
            DriverTask task = new DriverTask
            {
                Driver = _driver,
                Printer = _printer,
                Type = _action,
                Settings = _settings
            };

            // IsCancel only selects the notice text; the task is the same in both cases.
            if (IsCancel)
            {
                MessagingUtility.ShowMessage(Resource.CHANGES_APPLIED);
            }
            else
            {
                MessagingUtility.ShowMessage(Resource.TASK_ADDED);
            }

            // The routed close command with a null target starts at the keyboard-focused element
            // and reaches the enclosing DialogHost, which closes with the task as its result.
            DialogHost.CloseDialogCommand.Execute(task, null);
        }

        /// <summary>
        /// The parameter must be the TabControl, because each tab is validated one by one; until
        /// it is bound, Finish is not available.
        /// </summary>
        private bool CanFinish(object parameter)
        {
            if (!(parameter is TabControl tabControl))
            {
                return false;
            }
            List<bool> results = new List<bool>();
            // Every tab is validated even after one fails, and each invalid tab is selected in
            // turn; since a TabControl selects one tab at a time, the last invalid tab stays
            // selected. Example: with Printer valid and both Basic and Job invalid, Basic and then
            // Job are selected, Job is left showing, and the method returns false.
            foreach (TabItem tab in tabControl.Items)
            {
                DependencyObject content;
                // The type test is exact, so only a plain ScrollViewer is unwrapped to validate
                // its inner content; any other content, including a ScrollViewer subclass, is
                // validated as it stands.
                if (tab.Content.GetType() == typeof(ScrollViewer))
                {
                    content = (tab.Content as ScrollViewer).Content as DependencyObject;
                }
                else
                {
                    content = tab.Content as DependencyObject;
                }

                bool isValid = Validator.IsValid(content);
                results.Add(isValid);
                if (!isValid)
                {
                    // This query also changes the selected tab, so any re-evaluation of the
                    // command while a tab is invalid can switch the visible tab.
                    tab.IsSelected = true;
                }
            }
            // True only when no tab failed; a TabControl with no tabs gives an empty list and so
            // returns true.
            return !results.Any(valid => !valid);
        }

        private void RegisterMessages()
        {
            Messenger.Default.Register<SelectedDriverActionMessage>(this, HandleSelectedDriverActionMessage);
            Messenger.Default.Register<SelectedDriverMessage>(this, HandleSelectedDriverMessage);
            Messenger.Default.Register<SelectedDeviceMessage>(this, HandleSelectedDeviceMessage);
            Messenger.Default.Register<SelectedSettingsMessage>(this, HandleSelectedSettingsMessage);
            Messenger.Default.Register<UpdateDriverConfigDialogMessage>(this, HandleUpdateDriverConfigDialogMessage);
            Messenger.Default.Register<PageSupportedMessage>(this, HandlePageSupportedMessage);
        }

        private void HandleSelectedDriverActionMessage(SelectedDriverActionMessage message)
        {
            _action = message.Action;
        }

        private void HandleSelectedDriverMessage(SelectedDriverMessage message)
        {
            _driver = message.Driver;
        }

        private void HandleSelectedDeviceMessage(SelectedDeviceMessage message)
        {
            // A message with no device is ignored, so the printer chosen earlier is kept rather
            // than cleared.
            if (message.Device != null)
            {
                // Only the name and image are copied into a new Printer, so later changes to the
                // device view model do not reach the task.
                _printer = new Printer
                {
                    Name = message.Device.Name,
                    Image = message.Device.Image
                };
            }
        }

        private void HandleSelectedSettingsMessage(SelectedSettingsMessage message)
        {
            _settings = message.Settings;
        }

        private void HandleUpdateDriverConfigDialogMessage(UpdateDriverConfigDialogMessage message)
        {
            HeaderTitle = message.HeaderTitle;
            IsCancel = message.IsCancel;
        }

        private void HandlePageSupportedMessage(PageSupportedMessage message)
        {
            // Any unsupported page, including one with an unknown name, first moves the selection
            // to the printer tab, so the selection does not stay on a tab that is being marked
            // unsupported.
            if (!message.IsSupported)
            {
                IsPrinterTabSelected = true;
            }

            // Page names are compared exactly and case-sensitively, and each match sets one flag
            // and returns. Example: ("Job", false) selects the printer tab and clears
            // IsJobTabSupported, while ("job", true) changes nothing.
            if (message.Page == "Profiles")
            {
                IsProfileTabSupported = message.IsSupported;
                return;
            }
            if (message.Page == "Plugins")
            {
                IsPluginTabSupported = message.IsSupported;
                return;
            }
            if (message.Page == "Basic")
            {
                IsBasicTabSupported = message.IsSupported;
                return;
            }
            if (message.Page == "Advanced")
            {
                IsAdvancedTabSupported = message.IsSupported;
                return;
            }
            if (message.Page == "Admin")
            {
                IsAdminTabSupported = message.IsSupported;
                return;
            }
            if (message.Page == "Layout")
            {
                IsLayoutTabSupported = message.IsSupported;
                return;
            }
            if (message.Page == "Job")
            {
                IsJobTabSupported = message.IsSupported;
            }
        }
    }
}
