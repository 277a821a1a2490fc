// Stand-in for Plugin.DownloadManager: HTTP downloads into the device's Download folder, in the background, with progress.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus
    {
        INITIALIZED,
        PENDING,
        RUNNING,
        PAUSED,
        COMPLETED,
        CANCELED,
        FAILED
    }

    public interface IDownloadFile : INotifyPropertyChanged
    {
        DownloadFileStatus Status { get; }
        float TotalBytesExpected { get; }
        float TotalBytesWritten { get; }
    }

    public interface IDownloadManager
    {
        IDownloadFile CreateDownloadFile(string url);
        void Start(IDownloadFile file, bool mobileNetworkAllowed);
        void Abort(IDownloadFile file);
    }
}

namespace Plugin.DownloadManager
{
    public static class CrossDownloadManager
    {
        public static IDownloadManager Current { get; } = new DownloadManagerImplementation();
    }

    class DownloadFile : IDownloadFile
    {
        DownloadFileStatus status;
        float expected, written;
        public CancellationTokenSource Cancel;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Url { get; set; }
        public string DestinationPathName { get; set; }

        public DownloadFileStatus Status
        {
            get => status;
            set => Set(ref status, value);
        }

        public float TotalBytesExpected
        {
            get => expected;
            set => Set(ref expected, value);
        }

        public float TotalBytesWritten
        {
            get => written;
            set => Set(ref written, value);
        }

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    class DownloadManagerImplementation : IDownloadManager
    {
        static readonly HttpClient client = new HttpClient();

        public IDownloadFile CreateDownloadFile(string url) => new DownloadFile { Url = url };

        /// <summary>
        /// The mobileNetworkAllowed argument is ignored here. The plugin passes it to the
        /// platform's download service, which uses it to decide whether a download may run over
        /// mobile data.
        /// </summary>
        public void Start(IDownloadFile file, bool mobileNetworkAllowed)
        {
            var download = (DownloadFile)file;
            download.Cancel = new CancellationTokenSource();
            download.Status = DownloadFileStatus.PENDING;
            // The main loop counts the download as running work, so a command settles after it.
            MainLoop.BeginWork();
            Task.Run(() => Run(download)).ContinueWith(_ => MainLoop.EndWork());
        }

        public void Abort(IDownloadFile file) => ((DownloadFile)file).Cancel?.Cancel();

        static async Task Run(DownloadFile file)
        {
            var token = file.Cancel.Token;
            var result = DownloadFileStatus.COMPLETED;
            try
            {
                using (var response = await client.GetAsync(file.Url, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response.EnsureSuccessStatusCode();
                    Directory.CreateDirectory(DeviceHost.DownloadFolder);
                    file.DestinationPathName = Path.Combine(DeviceHost.DownloadFolder, Path.GetFileName(Uri.UnescapeDataString(new Uri(file.Url).AbsolutePath)));
                    file.TotalBytesExpected = response.Content.Headers.ContentLength ?? 0;
                    file.Status = DownloadFileStatus.RUNNING;
                    using (var source = await response.Content.ReadAsStreamAsync(token))
                    using (var target = File.Create(file.DestinationPathName))
                    {
                        var buffer = new byte[65536];
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read, token);
                            file.TotalBytesWritten += read;
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (file.DestinationPathName != null)
                    File.Delete(file.DestinationPathName);
                result = token.IsCancellationRequested ? DownloadFileStatus.CANCELED : DownloadFileStatus.FAILED;
            }
            if (result == DownloadFileStatus.COMPLETED)
                DeviceHost.Report("download: " + file.DestinationPathName);
            file.Status = result;
        }
    }
}
