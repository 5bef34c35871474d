/*
 * Downloads a URL into memory and returns the bytes with a file name, using one HttpClient shared
 * by every DownloadHelper instance.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elvaren.Mobile.Helpers
{
    public class DownloadedFile
    {
        public byte[] Data { get; set; }
        public string FileName { get; set; }
    }

    public class DownloadHelper
    {
        private static readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// Returns null when the server refuses the download. The file name comes from the
        /// Content-Disposition header, else from the URL.
        /// </summary>
        public async Task<DownloadedFile> DownloadDataAsync(string url)
        {
            using (var response = await _client.GetAsync(url))
            {
                if (!response.IsSuccessStatusCode)
                {
                    // Any non-2xx status gives null rather than an exception, and the body is not
                    // read.
                    return null;
                }

                var disposition = response.Content.Headers.ContentDisposition;
                // FileNameStar is preferred over FileName, and surrounding quotes are trimmed.
                // Without a header name, a URL whose local path is /files/a.pdf yields "a.pdf".
                return new DownloadedFile
                {
                    Data = await response.Content.ReadAsByteArrayAsync(),
                    FileName = (disposition?.FileNameStar ?? disposition?.FileName)?.Trim('"')
                        ?? Path.GetFileName(new Uri(url).LocalPath)
                };
            }
        }
    }
}
