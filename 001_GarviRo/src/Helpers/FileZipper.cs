/*
 * Extracts a zip archive into a folder, replacing whatever that folder held, and offers small
 * file-system helpers for deleting files or folders and for counting or listing files.
 * UnZipFileAsync runs UnZipFile on a thread-pool thread. GeneralAPIs.DownloadFileAsync passes it a
 * stream factory, so the download also happens off the caller's thread. The delete helpers report
 * failures to AppCenterMethods.TrackError and swallow them.
 */
using GarviRo.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace GarviRo.Helpers
{
    public static class FileZipper
    {
        public static Task UnZipFileAsync(Func<Stream> GetStream, string SaveLocation,IProgress<string> progress)
        {
            return Task.Run(() => UnZipFile(GetStream, SaveLocation, progress));
        }

        public static void UnZipFile(Func<Stream> GetStream, string SaveLocation,IProgress<string> progress)
        {
            Stream stream=null;
            try
            {
                stream = GetStream.Invoke();
                if (progress != null)
                {
                    progress.Report($"Extracting the assets...");
                }
                // leaveOpen is false, so disposing the archive also disposes the stream; the
                // finally block still covers a failure before the archive is built.
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read, false))
                {
                    // The old folder is removed only after the archive opens, so an unreadable
                    // stream leaves existing assets in place. If the folder is missing,
                    // DeleteFolder logs the error and ExtractToDirectory then creates the folder.
                    DeleteFolder(SaveLocation);
                    ZipFileExtensions.ExtractToDirectory(archive, SaveLocation);
                }
                if(progress !=null)
                {
                    progress.Report($"Extracting complete");
                }
            }
            finally
            {
                stream?.Dispose();  // To ensure that stream is disposed no matter what happens during UnZip Process
            }
        }

        public static void DeleteIfExist(string basePath,IEnumerable<string> paths)
        {
            try
            {
                // File.Delete does not throw for a missing file; any other failure ends the loop,
                // and the remaining paths are left as they are.
                foreach (var x in paths)
                    File.Delete(Path.Combine(basePath, x));
                
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        public static void DeleteFolder(string dirPath) 
        {
            try
            {
                new DirectoryInfo(dirPath).Delete(true);
            }
            catch(Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        public static bool IsFolderExits(string fullName)
        {
            return Directory.Exists(fullName);
        }

        /// <summary>
        /// Creates the folder and returns 0 when it is missing; otherwise it counts only the files
        /// directly inside it.
        /// </summary>
        public static int? TotalNumberFilesInFolder(string path)
        {
            if(!IsFolderExits(path))
            {
                Directory.CreateDirectory(path);
                return 0;
            }

            var dirInfo = new DirectoryInfo(path);
            if (dirInfo == null)
                return null;

            var files = dirInfo.EnumerateFiles();
            if (files == null)
                return null;

            return files.Count();
        }

        public static FileInfo[] ReadFiles(string path)
        {
            return new DirectoryInfo(path).GetFiles();
        }
    }
}
