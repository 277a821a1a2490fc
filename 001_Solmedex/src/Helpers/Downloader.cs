/*
 * Wraps a single download-manager file handle so callers can create it from a URL, start or abort
 * it, and ask whether it is still in progress. The handle is created in the constructor and stored
 * in File, and every later call acts on that same handle.
 */
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using System;

namespace Solmedex.Helpers
{
    public class Downloader
    {
        public IDownloadFile File;
        /// <summary>
        /// Only creates the download descriptor for the given path; nothing is fetched until
        /// StartDownloading is called.
        /// </summary>
        public Downloader(string filePath)
        {
            File = CrossDownloadManager.Current.CreateDownloadFile(filePath);
        }
        public void StartDownloading(bool mobileNetworkAllowed)
        {
            CrossDownloadManager.Current.Start(File, mobileNetworkAllowed);
        }

        public void AbortDownloading()
        {
            CrossDownloadManager.Current.Abort(File);
        }

        /// <summary>
        /// A null File reports false. Paused, pending and initialized count as still downloading
        /// along with running, while completed, canceled and failed do not; any other status value
        /// throws.
        /// </summary>
        public bool IsDownloading()
        {
            if (File == null)
            {
                return false;
            }

            switch (File.Status)
            {
                case DownloadFileStatus.INITIALIZED:
                case DownloadFileStatus.PENDING:
                case DownloadFileStatus.PAUSED:
                case DownloadFileStatus.RUNNING:
                    return true;
                case DownloadFileStatus.COMPLETED:
                case DownloadFileStatus.CANCELED:
                case DownloadFileStatus.FAILED:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
