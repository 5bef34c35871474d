// Stand-in for the phone's on-device text recognizer (OCR): the served RapidOcrNet (PaddleOCR models from the
// package, in models/v5 beside the program) reads the text lines in the image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RapidOcrNet;

namespace Plugin.TextRecognition
{
    public static class TextRecognizer
    {
        private static readonly Lazy<RapidOcr> _ocr = new Lazy<RapidOcr>(() =>
        {
            var ocr = new RapidOcr();
            var dir = Path.Combine(AppContext.BaseDirectory, RapidOcr.ModelsFolderName, RapidOcr.ModelsVersion);
            ocr.InitModels(Path.Combine(dir, RapidOcr.DefaultDetModelPath), Path.Combine(dir, RapidOcr.DefaultClsModelPath),
                Path.Combine(dir, RapidOcr.DefaultRecModelPath), Path.Combine(dir, RapidOcr.DefaultKeysFilePath));
            return ocr;
        });

        /// <summary>Gets the non-empty text lines recognized in the image, in reading order (none when it shows no text).</summary>
        public static async Task<IList<string>> RecognizeLinesAsync(string imagePath)
        {
            var result = await _ocr.Value.DetectAsync(imagePath, RapidOcrOptions.Default);
            return result.TextBlocks.Select(b => b.Text.Trim()).Where(l => l.Length > 0).ToList();
        }
    }
}
