// Stand-in for Plugin.FilePicker and Plugin.Media: the phone's pickers and camera return the file the phone's
// user chose (Phone.NextFile, set with the screen's `file PATH`); none chosen means the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.FilePicker.Abstractions;
using Plugin.Media.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath, string fileName, byte[] dataArray)
        {
            FilePath = filePath;
            FileName = fileName;
            DataArray = dataArray;
        }

        public string FilePath { get; }

        public string FileName { get; }

        public byte[] DataArray { get; }

        public Stream GetStream() => new MemoryStream(DataArray, false);
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();

        private class FilePickerImplementation : IFilePicker
        {
            /// <summary>
            /// allowedTypes is ignored: whatever file the phone hands over is returned, while the
            /// plugin limits the picker to the given types.
            /// </summary>
            public Task<FileData> PickFile(string[] allowedTypes = null)
            {
                var path = Phone.TakeNextFile();
                return Task.FromResult(path == null ? null : new FileData(path, Path.GetFileName(path), File.ReadAllBytes(path)));
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small = 0,
        Medium = 1,
        Large = 2,
        Full = 3,
        Custom = 4,
        MaxWidthHeight = 5,
    }

    public class PickMediaOptions
    {
        public int? MaxWidthHeight { get; set; }

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public bool SaveMetaData { get; set; } = true;
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool SaveToAlbum { get; set; }

        public bool AllowCropping { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }

    public class MediaPermissionException : Exception
    {
        public MediaPermissionException(params string[] permissions)
            : base($"{string.Join(", ", permissions)} permission(s) are required.")
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        private class MediaImplementation : IMedia
        {
            /// <summary>
            /// Camera availability and photo support are fixed to true, where the plugin checks the
            /// device.
            /// </summary>
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public bool IsPickPhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>
            /// The options are ignored: the chosen file is copied byte for byte, whereas the plugin
            /// resizes the photo according to PhotoSize.
            /// </summary>
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Copy("gallery"));

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Copy("camera"));

            /// <summary>The phone hands the app its own copy of the photo, as the plugin does.</summary>
            private static MediaFile Copy(string from)
            {
                var path = Phone.TakeNextFile();
                if (path == null)
                    return null;
                var folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pictures");
                Directory.CreateDirectory(folder);
                var copy = System.IO.Path.Combine(folder, $"{from}-{DateTime.Now:yyyyMMddHHmmssfff}{System.IO.Path.GetExtension(path)}");
                File.Copy(path, copy);
                return new MediaFile(copy);
            }
        }
    }
}
