/*
 * Contract for downloading a link to a named file asynchronously.
 */
using System.Threading.Tasks;

namespace GarviRo.Interfaces
{
    public interface IDownloader
    {
        Task DownloadFile(string link, string fileName);
    }
}
