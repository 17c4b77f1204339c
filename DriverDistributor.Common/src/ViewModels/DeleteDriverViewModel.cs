/*
 * Backs the wizard step that defines a delete-driver task: the user picks a match type from a
 * fixed list and enters a printer name, and Finish packs both into a DriverTask that closes the
 * dialog as its result. The dialog's opener and earlier steps push state in through messenger
 * messages: prefill values, the header and the IsCancel flag. A reset message restores the
 * defaults. The Previous command navigates by sending a message and does not touch other view
 * models directly.
 */
using System.Collections.Generic;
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
    public class DeleteDriverViewModel : ViewModelBase
    {
        public const string HeaderTitlePropertyName = "HeaderTitle";
        public const string IsCancelPropertyName = "IsCancel";
        public const string PrinterNamePropertyName = "PrinterName";
        public const string FiltersPropertyName = "Filters";
        public const string SelectedFilterPropertyName = "SelectedFilter";

        private bool _isCancel;
        private RelayCommand _prevCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand<object> _finishCommand;
        private string _headerTitle = Resource.STEP2;
        private string _printerName = "";
        /// <summary>
        /// These keys are passed unchanged as DriverTask.FilterType, so the default in
        /// _selectedFilter and the value restored on reset must stay one of these entries.
        /// </summary>
        private List<string> _filters = new List<string> { "exact", "contains", "notcontains", "startswith", "endswith" };
        private string _selectedFilter = "exact";

        public DeleteDriverViewModel()
        {
            // Registration happens at construction, so messages sent before this instance exists
            // are never seen by it.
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

        public string PrinterName
        {
            get { return _printerName; }
            set { Set(PrinterNamePropertyName, ref _printerName, value); }
        }

        public List<string> Filters
        {
            get { return _filters; }
            set { Set(FiltersPropertyName, ref _filters, value); }
        }

        public string SelectedFilter
        {
            get { return _selectedFilter; }
            set { Set(SelectedFilterPropertyName, ref _selectedFilter, value); }
        }

        public RelayCommand PrevCommand
        {
            // Created on first access and cached, so every binding gets the same command instance.
            get { return _prevCommand ?? (_prevCommand = new RelayCommand(GoToPrevious)); }
        }

        private void GoToPrevious()
        {
            // Only navigates back to the driver-action page; the values entered on this step are
            // kept, not reset.
            Messenger.Default.Send(new ChangeAddDriverTaskWizardPageMessage(AddDriverTaskWizardPage.SELECTDRIVERACTION));
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel)); }
        }

        private async void Cancel()
        {
            string result = await DialogUtility.Show(Resource.CLOSE, Resource.CLOSE_DIALOG_MESSAGE, MessageDialogIconEnum.QUESTION, MessageDialogButtonEnum.YES | MessageDialogButtonEnum.NO);
            // The dialog result is compared with the localized YES text, so the confirmation
            // dialog must return that exact string for the main dialog to close; any other answer
            // leaves the wizard open.
            if (result == Resource.YES)
            {
                DialogHost.Close("MainDialog");
            }
        }

        public RelayCommand<object> FinishCommand
        {
            get { return _finishCommand ?? (_finishCommand = new RelayCommand<object>(Finish, CanFinish)); }
        }

        /// <summary>
        /// The task carries no driver or printer object, only the match type and the text to match.
        /// </summary>
        private void Finish(object parameter)
        {
            DriverTask task = new DriverTask
            {
                Type = DriverAction.DELETE,
                FilterType = SelectedFilter,
                FilterValue = PrinterName
            };

            // IsCancel only picks which notice is shown; the task sent back is built the same way
            // in both cases.
            if (IsCancel)
            {
                MessagingUtility.ShowMessage(Resource.CHANGES_APPLIED);
            }
            else
            {
                MessagingUtility.ShowMessage(Resource.TASK_ADDED);
            }

            // Executing the routed close command with a null target routes it from the
            // keyboard-focused element up to the enclosing DialogHost, which closes with the task
            // as its result.
            DialogHost.CloseDialogCommand.Execute(task, null);
        }

        private bool CanFinish(object parameter)
        {
            // The command parameter is expected to be the view's root element; until it is bound,
            // Finish is not available.
            return parameter is System.Windows.DependencyObject page && Validator.IsValid(page);
        }

        private void RegisterMessages()
        {
            Messenger.Default.Register<SelectedDeleteDriverMessage>(this, HandleSelectedDeleteDriverMessage);
            Messenger.Default.Register<UpdateDeleteDriverDialogMessage>(this, HandleUpdateDeleteDriverDialogMessage);
            Messenger.Default.Register<ResetViewModelMessage>(this, HandleResetViewModelMessage);
        }

        private void HandleSelectedDeleteDriverMessage(SelectedDeleteDriverMessage message)
        {
            // Both values are stored as sent, so a FilterType outside Filters is accepted here
            // too.
            SelectedFilter = message.FilterType;
            PrinterName = message.FilterValue;
        }

        private void HandleUpdateDeleteDriverDialogMessage(UpdateDeleteDriverDialogMessage message)
        {
            HeaderTitle = message.HeaderTitle;
            IsCancel = message.IsCancel;
        }

        public void HandleResetViewModelMessage(ResetViewModelMessage message)
        {
            // This instance receives every reset message, so it ignores any that is not addressed
            // to DeleteDriver.
            if (message.ViewModelName != ViewModelName.DeleteDriver)
            {
                return;
            }

            // Restores the same values as the field initializers; the Filters list itself is left
            // as it is.
            HeaderTitle = Resource.STEP2;
            SelectedFilter = "exact";
            PrinterName = "";
            IsCancel = false;
        }
    }
}
