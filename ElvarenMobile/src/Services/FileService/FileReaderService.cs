/*
 * Reads a JSON file embedded in the executing assembly and deserializes it into T with Newtonsoft.
 * The work runs on a thread-pool task. A null file name returns default at once. Any failure, such
 * as a missing resource, is reported through AppCenterHelper and also gives default, so callers
 * cannot tell a failure from a file that holds null.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Exceptions;

namespace Elvaren.Mobile.Services.FileService
{
    public class FileReaderService : IFileReaderService
    {
        #region -- Private helpers --

        private readonly IAppServicesFacade _appServicesFacade;
        public FileReaderService(IAppServicesFacade appServicesFacade)
        {
            _appServicesFacade = appServicesFacade;
        }

        #endregion -- Private helpers --

        #region -- Public methods --

        public async Task<T> ReadJsonFileAsync<T>(string fileName)
        {
            if (fileName is null)
            {
                return default;
            }

            // Task.Run moves the resource read and the deserialization off the caller's thread.
            return await Task.Run(async () =>
            {
                return await ParseFile<T>(fileName);
            }).ConfigureAwait(false);
        }

        #endregion -- Public methods --

        private async Task<T> ParseFile<T>(string fileName)
        {
            try
            {
                // For example, "items.json" becomes "Elvaren.Mobile.Resources.Files.items.json".
                // The file must be embedded under that exact name.
                string resourceName = string.Concat("Elvaren.Mobile.Resources.Files.", fileName);

                // If no resource has that name the stream is null and the StreamReader constructor
                // throws, which the catch below handles.
                using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                using var streamReader = new StreamReader(stream);
                using var reader = new JsonTextReader(streamReader);

                // A new serializer with default settings is made per call; none of the ApiService
                // JSON settings apply here.
                var serializer = new JsonSerializer();
                return serializer.Deserialize<T>(reader);
            }
            catch (Exception ex)
            {
                // After the error is tracked, control falls through to return default.
                await AppCenterHelper.TrackErrorAsync(ex, _appServicesFacade.SettingsService);
            }

            return default;
        }
    }
}
