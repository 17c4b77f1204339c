// Stand-in for MaterialDesignThemes.Wpf.DialogHost (not served here). Only the members the library
// calls: Identifier, Show(content, identifier), IsDialogOpen(identifier), Close(identifier),
// Close(identifier, result) and CloseDialogCommand. A loaded host keyed by its Identifier lays the
// dialog content over its own children and completes the awaited Show with the value given to Close.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class DialogHost : Grid
    {
        private static readonly List<DialogHost> LoadedInstances = new List<DialogHost>();

        /// <summary>
        /// Closes the host that the command is routed through, with the command parameter as result.
        /// </summary>
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        public static readonly DependencyProperty IdentifierProperty =
            DependencyProperty.Register(nameof(Identifier), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        private Border _overlay;
        private TaskCompletionSource<object> _result;

        public DialogHost()
        {
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) =>
            {
                e.Handled = true;
                CloseDialog(e.Parameter);
            }, (s, e) => e.CanExecute = IsOpen));
            Loaded += (s, e) => LoadedInstances.Add(this);
            Unloaded += (s, e) => LoadedInstances.Remove(this);
        }

        public object Identifier
        {
            get { return GetValue(IdentifierProperty); }
            set { SetValue(IdentifierProperty, value); }
        }

        public bool IsOpen => _overlay != null;

        public static Task<object> Show(object content, object dialogIdentifier)
        {
            return GetInstance(dialogIdentifier).Open(content);
        }

        public static bool IsDialogOpen(object dialogIdentifier)
        {
            return GetInstance(dialogIdentifier).IsOpen;
        }

        public static void Close(object dialogIdentifier)
        {
            Close(dialogIdentifier, null);
        }

        public static void Close(object dialogIdentifier, object parameter)
        {
            GetInstance(dialogIdentifier).CloseDialog(parameter);
        }

        private static DialogHost GetInstance(object dialogIdentifier)
        {
            var host = LoadedInstances.FirstOrDefault(h => Equals(h.Identifier, dialogIdentifier));
            if (host == null)
                throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{dialogIdentifier}'.");
            return host;
        }

        private Task<object> Open(object content)
        {
            if (IsOpen)
                throw new InvalidOperationException("The DialogHost is already open.");

            // A layer over the host's children that takes the mouse, with the content centred on it.
            _overlay = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)),
                Child = new Border
                {
                    Background = SystemColors.WindowBrush,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new ContentPresenter { Content = content },
                },
            };
            SetRowSpan(_overlay, Math.Max(1, RowDefinitions.Count));
            SetColumnSpan(_overlay, Math.Max(1, ColumnDefinitions.Count));
            Children.Add(_overlay);
            _result = new TaskCompletionSource<object>();
            return _result.Task;
        }

        private void CloseDialog(object parameter)
        {
            if (!IsOpen)
                throw new InvalidOperationException("The DialogHost is not open.");

            Children.Remove(_overlay);
            _overlay = null;
            _result.TrySetResult(parameter);
        }
    }
}
