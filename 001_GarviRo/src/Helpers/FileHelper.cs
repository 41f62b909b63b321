/*
 * Writes a stream to a file under a fixed external-storage folder after a storage permission
 * check, and returns the full path. The async overloads run that same blocking work on a
 * thread-pool thread.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using static GarviRo.CommonUtilities.CommonData;

namespace GarviRo.Helpers
{
    internal static class FileHelper
    {
        private static readonly string RootDir = "/storage/emulated/0/pdfjs";

        public static Task<string> SaveFileAsync(string fileName, Stream inputStream)
        {
            return Task.Run(() => SaveFile(fileName, inputStream));
        }

        public static Task<string> SaveFileAsync(string fileName, Func<Stream> inputStream)
        {
            // The stream factory is invoked inside the background task, so opening the stream also
            // happens off the caller's thread.
            return Task.Run(() => SaveFile(fileName, inputStream.Invoke()));
        }

        public static string SaveFile(string fileName, Stream inputStream)
        {
            // Blocks the current thread until the storage permission check finishes, before any
            // directory or file is touched.
            GeneralMethods.PermissionChecker(Plugin.Permissions.Abstractions.Permission.Storage, "Permission is required to view this file.").GetAwaiter().GetResult();

            if (!Directory.Exists(RootDir))
            {
                Directory.CreateDirectory(RootDir);
            }

            string filePath = Path.Combine(RootDir, fileName);
            // Buffers the whole stream in memory, then overwrites any existing file with the same
            // name.
            using (var memoryStream = new MemoryStream())
            {
                inputStream.CopyTo(memoryStream);
                File.WriteAllBytes(filePath, memoryStream.ToArray());
            }

            return filePath;
        }
    }
}
