/*
 * Turns a search key into two bubbling routed events, Searching and CancelSearch, and keeps
 * whether a search is active only in CurrentIcon compared with CancelIcon. The button click and
 * the Return key both go through Search, which starts a search when the key is non-empty and
 * cancels when the cancel icon is showing. Any other key pressed during an active search drops
 * back to the search icon and raises CancelSearch without clearing SearchKey.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DriverDistributor.Common.UserControls
{
    /// <summary>
    /// Interaction logic for SearchBox.xaml
    /// </summary>
    public partial class SearchBox : UserControl
    {        
        public SearchBox()
        {
            InitializeComponent();
            // The icon doubles as state: CancelIcon means a search is active and the next button
            // press or key clears it.
            CurrentIcon = SearchIcon;
        }

        #region Dependency Properties

        public string SearchKey
        {
            get { return (string)GetValue(SearchKeyProperty); }
            set { SetValue(SearchKeyProperty, value); }
        }
        /// <summary>
        /// Defaults to an empty string; Search treats both null and empty as no key, so nothing is
        /// raised.
        /// </summary>
        public static readonly DependencyProperty SearchKeyProperty =
            DependencyProperty.Register("SearchKey", typeof(string), typeof(SearchBox), new PropertyMetadata(string.Empty));

        public string SearchPlaceholder
        {
            get { return (string)GetValue(SearchPlaceholderProperty); }
            set { SetValue(SearchPlaceholderProperty, value); }
        }
        public static readonly DependencyProperty SearchPlaceholderProperty =
            DependencyProperty.Register("SearchPlaceholder", typeof(string), typeof(SearchBox), new PropertyMetadata("Search"));

        public string SearchIcon
        {
            get { return (string)GetValue(SearchIconProperty); }
            set { SetValue(SearchIconProperty, value); }
        }
        public static readonly DependencyProperty SearchIconProperty =
            DependencyProperty.Register("SearchIcon", typeof(string), typeof(SearchBox), new PropertyMetadata("Search"));

        public string CancelIcon
        {
            get { return (string)GetValue(CancelIconProperty); }
            set { SetValue(CancelIconProperty, value); }
        }
        public static readonly DependencyProperty CancelIconProperty =
            DependencyProperty.Register("CancelIcon", typeof(string), typeof(SearchBox), new PropertyMetadata("CloseCircleOutline"));

        /// <summary>
        /// Compared with CancelIcon by plain string equality, so if SearchIcon and CancelIcon held
        /// the same text, every non-empty Search would take the cancel branch.
        /// </summary>
        public string CurrentIcon
        {
            get { return (string)GetValue(CurrentIconProperty); }
            set { SetValue(CurrentIconProperty, value); }
        }
        public static readonly DependencyProperty CurrentIconProperty =
            DependencyProperty.Register("CurrentIcon", typeof(string), typeof(SearchBox), new PropertyMetadata("Search"));

        #endregion

        #region Events
        /// <summary>
        /// Bubbling lets ancestor elements handle it; the event carries no key, so handlers read
        /// SearchKey themselves.
        /// </summary>
        public static readonly RoutedEvent SearchingEvent = EventManager.RegisterRoutedEvent("Searching", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchBox));

        public event RoutedEventHandler Searching
        {
            add { AddHandler(SearchingEvent, value); }
            remove { RemoveHandler(SearchingEvent, value); }
        }

        /// <summary>
        /// The arguments carry only the routed event, and nothing stops a second Searching from
        /// being raised for the same key.
        /// </summary>
        private void RaiseSearchEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SearchingEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Raised both by Search, after SearchKey is cleared, and by a non-Return key press, where
        /// SearchKey keeps its text.
        /// </summary>
        public static readonly RoutedEvent CancelSearchEvent = EventManager.RegisterRoutedEvent("CancelSearch", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchBox));

        public event RoutedEventHandler CancelSearch
        {
            add { AddHandler(CancelSearchEvent, value); }
            remove { RemoveHandler(CancelSearchEvent, value); }
        }

        private void RaiseCancelEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(CancelSearchEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the text by hand resets the icon without raising CancelSearch.
            if((sender as TextBox).Text.Length == 0)
            {
                CurrentIcon = SearchIcon;
            }
        }

        /// <summary>
        /// Toggles between searching and cancelling; an empty key does nothing, even while the
        /// cancel icon is shown.
        /// </summary>
        private void Search()
        {          
            if (string.IsNullOrEmpty(SearchKey))
            {
                return;
            }
            else if (CurrentIcon == CancelIcon)
            {
                CurrentIcon = SearchIcon;
                // SearchKey is cleared before the event so handlers see an empty key.
                SearchKey = string.Empty;
                RaiseCancelEvent();
            }
            else
            {
                // Example: with key "abc" and icon "Search", the icon becomes "CloseCircleOutline"
                // and Searching is raised; a second press restores "Search", clears the key and
                // raises CancelSearch.
                CurrentIcon = CancelIcon;
                RaiseSearchEvent();
            }
        }

        /// <summary>
        /// This is a preview handler that never sets e.Handled, so every key still reaches the text
        /// box after this runs.
        /// </summary>
        private void SearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter behaves like the button press, including cancelling when a search is active.
            if (e.Key == Key.Return)
            {
                Search();
            }
            else if (CurrentIcon == CancelIcon)
            {
                // Any key other than Return, such as a letter or Backspace, ends an active search
                // here, so editing the key first cancels the previous search.
                CurrentIcon = SearchIcon;
                RaiseCancelEvent();
            }
        }
    }
}
