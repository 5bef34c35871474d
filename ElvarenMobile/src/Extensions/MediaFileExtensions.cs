/*
 * Reads a media file into base64 text through FileHelper.
 */
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Elvaren.Mobile.Helpers;

namespace Elvaren.Mobile.Extensions
{
    public static class MediaFileExtensions
    {
        public static async Task<string> ToBase64String(this MediaFile file)
        {
            // The stream is disposed only after the awaited conversion finishes.
            using (var stream = file.GetStream())
            {
                return await FileHelper.ConvertToBase64(stream);
            }
        }
    }
}
