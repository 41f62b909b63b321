/*
 * Saves a stream to a named file, and looks up a file's path if present.
 */
using System.IO;
using System.Threading.Tasks;

namespace GarviRo.Interfaces
{
    public interface ILocalFileProvider
    {
        Task<string> SaveFileToDisk(Stream stream, string fileName);
        string GetFilePathIfExist(string fileName);
    }
}
