using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Serilog;
using DriverDistributor.Common.Services;
using System.Threading.Tasks;

namespace DriverDistributor.Common.UserControls
{
    /// <summary>
    /// Interaction logic for AsyncImage.xaml
    /// </summary>
    public partial class AsyncImage : UserControl
    {
        /// <summary>
        /// One token source per control instance; it is cancelled on Unload and replaced before a
        /// retry, so callers must not cache the Token.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

        public AsyncImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Source url or physical file path that need to be loaded into async image
        /// </summary>
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(AsyncImage),
                                new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnSourceChanged)));

        /// <summary>
        /// Runs on every Source change; an empty or null Source leaves the current picture and
        /// visibility as they are.
        /// </summary>
        private static async void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var image = d as AsyncImage;
                if (image != null && !string.IsNullOrEmpty(image.Source))
                {
                    image.progressBar.Visibility = Visibility.Visible;
                    image.image.Visibility = Visibility.Collapsed;
                    image.errorIcon.Visibility = Visibility.Collapsed;

                    var bitmap = new BitmapImage();
                    // OnLoad makes the bitmap copy the whole stream during EndInit, so the stream
                    // is released right after it.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.BeginInit();
                    // Throws UriFormatException for relative paths, which lands in the general
                    // catch and shows the error icon.
                    if (new Uri(image.Source).IsFile)
                        bitmap.StreamSource = new FileStream(image.Source, FileMode.Open, FileAccess.Read);
                    else
                    {
                        var httpClient = await NetworkService.GetHttpClient(image.Source);
                        httpClient.Timeout = TimeSpan.FromSeconds(5);
                        // ResponseHeadersRead returns once headers arrive; the body is read later
                        // as a stream by the bitmap.
                        var response = await httpClient.GetAsync(image.Source, HttpCompletionOption.ResponseHeadersRead, image.CancellationTokenSource.Token);
                        // On .NET Framework a failed status disposes the response content here.
                        response.EnsureSuccessStatusCode();
                        // CAMO returns 200 OK response for image not found
                        // and returns 404.html instead. To prevent the browser from displaying
                        // a broken image icon, github returns a placeholder image.
                        // We need to manually check if the image is not found   
                        if (response.RequestMessage.RequestUri.OriginalString.EndsWith("404.html", StringComparison.CurrentCultureIgnoreCase))
                        {
                            response.Dispose();
                            throw new FileNotFoundException("Image not found");
                        }

                        bitmap.StreamSource = await response.Content.ReadAsStreamAsync();
                    }
                    bitmap.EndInit();
                    bitmap.StreamSource.Dispose();
                    image.image.Source = bitmap;
                    image.progressBar.Visibility = Visibility.Collapsed;
                    image.image.Visibility = Visibility.Visible;
                    image.errorIcon.Visibility = Visibility.Collapsed;
                }
            }
            catch (TaskCanceledException ex)
            {                
                var image = d as AsyncImage;
                // A timeout of the HttpClient also surfaces as TaskCanceledException; only that
                // case, not an Unload cancel, triggers a retry with a fresh token source.
                if (!image.CancellationTokenSource.IsCancellationRequested && ex.CancellationToken.IsCancellationRequested)
                {
                    image.CancellationTokenSource = new CancellationTokenSource();
                    // The retry repeats the whole load, so repeated timeouts keep retrying with no
                    // upper bound.
                    await CommonUtility.RunVoidTask(() => OnSourceChanged(d, e));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a 404.html redirect or a non-success status, ends with
                // only the error icon visible.
                Log.Error($"Unable to retrieve image: {ex}");
                var image = d as AsyncImage;
                image.progressBar.Visibility = Visibility.Collapsed;
                image.image.Visibility = Visibility.Collapsed;
                image.errorIcon.Visibility = Visibility.Visible;
            }
        }

        private void CancelApiCall(Object sender, RoutedEventArgs e)
        {
            (sender as AsyncImage).CancellationTokenSource.Cancel();
        }
    }
}
