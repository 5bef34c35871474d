/*
 * Contract for reading a named JSON file into an object of type T.
 */
using System.Threading.Tasks;

namespace Elvaren.Mobile.Services.FileService
{
    public interface IFileReaderService
    {
        Task<T> ReadJsonFileAsync<T>(string fileName);
    }
}
