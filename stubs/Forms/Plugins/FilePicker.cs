// Stand-in for Plugin.FilePicker (Xamarin.Plugin.FilePicker): the user answers the pick with a file path.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            DataArray = File.ReadAllBytes(filePath);
        }

        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] DataArray { get; }

        public Stream GetStream() => new MemoryStream(DataArray, false);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static FilePickerImplementation Current { get; } = new FilePickerImplementation();
    }

    public class FilePickerImplementation
    {
        // allowedTypes: extensions (".pdf", "pdf") or MIME types; the picker lists only matching files.
        public async Task<FileData> PickFile(string[] allowedTypes = null)
        {
            var prompt = new Prompt { Kind = "file", Title = "انتخاب فایل", Message = allowedTypes == null ? null : string.Join(" ", allowedTypes) };
            var path = await DeviceHost.Ask(prompt);
            if (path == null || !File.Exists(path) || !Allowed(path, allowedTypes))
                return null;
            return new FileData(path);
        }

        static bool Allowed(string path, string[] allowedTypes)
        {
            if (allowedTypes == null || allowedTypes.Length == 0 || allowedTypes.Any(t => t.Contains("/")))
                return true;
            var extension = Path.GetExtension(path).TrimStart('.');
            return allowedTypes.Any(t => string.Equals(t.TrimStart('*', '.'), extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
