/*
 * Routed event arguments that pair a routed event with one boolean value.
 */
using System.Windows;

namespace DriverDistributor.Common.CustomControls.PasswordBoxMVVM
{
    class HasBeenDisabledEventArgs : RoutedEventArgs
    {
        public bool Value { get; private set; }

        public HasBeenDisabledEventArgs(RoutedEvent routedEvent, bool value) : base(routedEvent)
        {
            // The private setter means Value is fixed once this constructor runs.
            this.Value = value;
        }
    }
}
