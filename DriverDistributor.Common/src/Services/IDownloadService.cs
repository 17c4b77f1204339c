/*
 * Contract for downloading a file. A download is started asynchronously, with or without a
 * cancellation token, and progress is reported through an event.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Total size and percentage are nullable and may be absent, while the count of bytes
    /// downloaded is non-nullable.
    /// </summary>
    public delegate void ProgressChangedHandler(
        long? totalFileSize,
        long totalBytesDownloaded,
        double? progressPercentage);

    /// <summary>
    /// Provides downloading of a file
    /// </summary>
    public interface IDownloadService
    {
        event ProgressChangedHandler ProgressChanged;

        Task StartDownload();

        Task StartDownload(System.Threading.CancellationToken cancellationToken);
    }
}
