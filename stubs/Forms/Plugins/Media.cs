// Stand-in for Plugin.Media (Xam.Plugin.Media): the user answers a gallery pick or a camera shot with a photo file's path.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        MaxWidthHeight
    }

    public enum CameraDevice
    {
        Front
    }

    public class PickMediaOptions
    {
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; }
        public int CustomPhotoSize { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int MaxWidthHeight { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool AllowCropping { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        /// <summary>
        /// These three flags are fixed to true in this stub, whereas the plugin reports what the
        /// device's hardware and permissions actually support.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var path = await DeviceHost.Ask(new Prompt { Kind = "photo", Title = "گالری", Message = "انتخاب عکس" });
            return path != null && File.Exists(path) ? new MediaFile(path) : null;
        }

        // The camera saves the shot in the app's pictures folder (and the album when asked).
        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var shot = await DeviceHost.Ask(new Prompt { Kind = "photo", Title = "دوربین", Message = "گرفتن عکس" });
            if (shot == null || !File.Exists(shot))
                return null;
            var name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + Path.GetExtension(shot);
            var folder = Path.Combine(DeviceHost.DataFolder, "Pictures", options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.Copy(shot, path, true);
            if (options.SaveToAlbum)
            {
                var album = Path.Combine(DeviceHost.DataFolder, "DCIM");
                Directory.CreateDirectory(album);
                File.Copy(shot, Path.Combine(album, name), true);
            }
            return new MediaFile(path);
        }
    }
}
