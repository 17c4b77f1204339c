namespace DriverDistributor.Common.ViewModels.DriverSettings
{
    using DriverDistributor.Common.Models;
    using DriverDistributor.Common.Rules;
    using DriverDistributor.Common.Services;
    using DriverDistributor.Common.Utils;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using MaterialDesignThemes.Wpf;
    using System;
    using System.Windows;

    /// <summary>
    /// Dialog content for adding a network printer port; Finish hands the port to the port manager
    /// service and closes the "MessageDialog" host with the built PortInfo as result.
    /// </summary>
    public class AddPortConfigurationViewModel : ViewModelBase
    {
        private readonly IPortManagerService _portManagerService;

        public AddPortConfigurationViewModel(IPortManagerService portManagerService)
        {
            _portManagerService = portManagerService;
        }

        public const string PrinterNamePropertyName = "PrinterName";
        private string _printerName = null;

        /// <summary>
        /// Sets and gets the PrinterName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string PrinterName
        {
            get => _printerName;

            set => Set(PrinterNamePropertyName, ref _printerName, value);
        }

        public const string PortNamePropertyName = "PortName";
        private string _portName = null;

        /// <summary>
        /// Sets and gets the PortName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string PortName
        {
            get => _portName;

            set => Set(PortNamePropertyName, ref _portName, value);
        }

        public const string ProtocolConfigPropertyName = "ProtocolConfig";
        /// <summary>
        /// True means the RAW protocol; false means the queue protocol, in which case QueueName is
        /// used.
        /// </summary>
        private bool protocolConfig = true;

        public bool ProtocolConfig
        {
            get { return protocolConfig; }
            set { Set(ProtocolConfigPropertyName, ref protocolConfig, value); }
        }

        public const string PortNumberPropertyName = "PortNumber";
        /// <summary>
        /// Defaults to 9100 so a RAW port can be added without editing the number.
        /// </summary>
        private int portNumber = 9100;

        /// <summary>
        /// Sets and gets the PortNumber property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int PortNumber
        {
            get => portNumber;

            set => Set(PortNumberPropertyName, ref portNumber, value);
        }

        public const string QueueNamePropertyName = "QueueName";
        private string _queueName = null;

        /// <summary>
        /// Sets and gets the QueueName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string QueueName
        {
            get => _queueName;

            set => Set(QueueNamePropertyName, ref _queueName, value);
        }

        public const string IsByteCountingPropertyName = "IsByteCounting";
        private bool isByteCounting;

        public bool IsByteCounting
        {
            get { return isByteCounting; }
            set { Set(IsByteCountingPropertyName, ref isByteCounting, value); }
        }

        #region Commands

        private RelayCommand<object> _FinishCommand;

        /// <summary>
        /// Gets the FinishCommand.
        /// </summary>
        public RelayCommand<object> FinishCommand => _FinishCommand ?? (_FinishCommand = new RelayCommand<object>(async (content) => await ExecuteFinishCommand(content), (content) => CanExecuteFinishCommand(content)));

        private bool CanExecuteFinishCommand(object content)
        {
            // Until the parameter is bound to a DependencyObject, Finish is not available.
            return content is DependencyObject page && Validator.IsValid(page);
        }

        /// <summary>
        /// The dialog stays open until AddNetworkPort completes; if the call throws, the close
        /// below is never reached.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteFinishCommand(object content)
        {
            var networkPort = new PortInfo()
            {
                Name = this.PrinterName,
                PortName = this.PortName,
                IsProtocolRAW = this.ProtocolConfig,
                PortNumber = this.PortNumber,
                QueueName = this.QueueName,

                IsByteCounting = this.IsByteCounting,
                Description = "Standard TCP/IP Port"
            };
            await _portManagerService.AddNetworkPort(networkPort);
            // Closes with the PortInfo as the dialog result, whatever value AddNetworkPort
            // returned.
            DialogHost.Close("MessageDialog", networkPort);
        }

        private RelayCommand _CancelCommand;

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public RelayCommand CancelCommand => _CancelCommand ?? (_CancelCommand = new RelayCommand(ExecuteCancelCommand));

        private void ExecuteCancelCommand()
        {
            // Cancel closes the same host with an empty string result, so callers can tell it
            // apart from a PortInfo result.
            DialogUtility.Close();
        }

        #endregion
    }
}
