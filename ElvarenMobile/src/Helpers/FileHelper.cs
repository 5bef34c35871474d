/*
 * Reads a stream from its current position to the end and returns it as Base64 text; for example,
 * 3 bytes become 4 characters. The input stream is not disposed here.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Elvaren.Mobile.Helpers
{
    public static class FileHelper
    {
        public static async Task<string> ConvertToBase64(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }
}
