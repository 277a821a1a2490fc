/*
 * Downloads a file from a URL into a folder under external storage and reports the outcome through
 * OnFileDownloaded, registered as the Xamarin.Forms IDownloader dependency. DownloadFile starts
 * the transfer in the background, and Completed later disposes the client and raises the event.
 */
using Android.OS;
using Android.Widget;
using Solmedex.Droid;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidDownloader))]
namespace Solmedex.Droid
{
    public class AndroidDownloader : IDownloader
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public void DownloadFile(string url, string folder)
        {
            var dir = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, folder);
            // This sits outside the try, so a failure creating the folder propagates to the caller
            // instead of raising the event.
            Directory.CreateDirectory(dir);

            try
            {
                WebClient wc = new WebClient();
                wc.DownloadFileCompleted += Completed;
                var fileDest = Path.Combine(dir, Path.GetFileName(url));
                wc.DownloadFileAsync(new Uri(url), fileDest);
            }
            catch (Exception)
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
            }
        }

        /// <summary>
        /// The event reports true only when the completed download carries no error.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            if(e.Error !=null)
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
            else
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true));
        }
    }
}
