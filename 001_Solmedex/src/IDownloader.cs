/*
 * Contract for a platform file downloader that exposes a completion event.
 */
namespace Solmedex
{
    using Plugin.DownloadManager.Abstractions;
    using System;

    public interface IDownloader
    {
        void DownloadFile(string url, string folder);

        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }

}
