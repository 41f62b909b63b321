/*
 * Saves streams as files in the user's documents folder and looks files up there by name,
 * returning the full path, or null when no such file exists.
 */
using GarviRo.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace GarviRo.Helpers
{
    public class LocalFileProvider : ILocalFileProvider
    {
        private readonly string _rootDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        public async Task<string> SaveFileToDisk(Stream stream, string fileName)
        {
            if (!Directory.Exists(_rootDir))
            {
                Directory.CreateDirectory(_rootDir);
            }

            string filePath = Path.Combine(_rootDir, fileName);

            using (var memoryStream = new MemoryStream())
            {
                // Copies asynchronously into memory, then writes all the bytes at once, replacing
                // any existing file with that name.
                await stream.CopyToAsync(memoryStream);
                File.WriteAllBytes(filePath, memoryStream.ToArray());
            }

            return filePath;
        }

        public string GetFilePathIfExist(string fileName)
        {
            string filePath = Path.Combine(_rootDir, fileName);

            return File.Exists(filePath) ? filePath : null;
        }
    }
}
