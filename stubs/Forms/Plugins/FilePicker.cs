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

        public string FileName { get; }
        public string FilePath { get; }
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
        // allowedTypes: extensions (".pdf"); the picker lists only matching files.
        public async Task<FileData> PickFile(string[] allowedTypes)
        {
            // allowedTypes has no default, and a null array throws in string.Join; the library's
            // PickFile defaults it to null, which allows any file.
            var path = await DeviceHost.Ask(new Prompt { Kind = "file", Title = "انتخاب فایل", Message = string.Join(" ", allowedTypes) });
            if (path == null || !File.Exists(path) || !allowedTypes.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase))
                return null;
            return new FileData(path);
        }
    }
}
