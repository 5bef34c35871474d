// Stand-in for the phone's on-device text recognizer (OCR): the text a photo shows is kept beside it, one line a
// line, in "<photo>.txt" (e.g. label.png.txt), and that is what is recognized.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.TextRecognition
{
    public static class TextRecognizer
    {
        /// <summary>Gets the non-empty text lines recognized in the image (none when it shows no text).</summary>
        public static async Task<IList<string>> RecognizeLinesAsync(string imagePath)
        {
            var text = imagePath + ".txt";
            if (!File.Exists(text))
            {
                return Array.Empty<string>();
            }

            return (await File.ReadAllLinesAsync(text)).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }
    }
}
