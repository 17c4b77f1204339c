using System.Windows;

namespace DriverDistributor.Common.CustomControls.PasswordBoxMVVM
{
    /// <summary>
    /// Bubbling events that the views raise from a PasswordBox when its IsEnabled changes.
    /// </summary>
    public static class PasswordBoxAttachedEvent
    {
        public static readonly RoutedEvent HasBeenEnabledEvent =
            EventManager.RegisterRoutedEvent("HasBeenEnabled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PasswordBoxAttachedEvent));

        public static readonly RoutedEvent HasBeenDisabledEvent =
            EventManager.RegisterRoutedEvent("HasBeenDisabled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PasswordBoxAttachedEvent));
    }
}
