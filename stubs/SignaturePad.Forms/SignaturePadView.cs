// Stand-in for the SignaturePad.Forms package (not served here): strokes arrive as point lists from the host
// (`type N x,y x,y …` on the pad calls AddStroke) instead of touches, and are drawn as lines into a real image
// (StbImageWriteSharp encodes it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StbImageWriteSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// Only Png is declared here, while the package's enum also offers Jpeg.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png
    }

    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        private readonly List<Point[]> _strokes = new List<Point[]>();

        public event EventHandler StrokeCompleted;

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth { get; set; } = 2f;

        /// <summary>
        /// CaptionText, ClearText, PromptText and CaptionFontSize are stored but never read here,
        /// while the package shows them as labels on the pad.
        /// </summary>
        public string CaptionText { get; set; }

        public string ClearText { get; set; }

        public string PromptText { get; set; }

        public double CaptionFontSize { get; set; }

        public bool IsBlank => _strokes.Count == 0;

        public IEnumerable<IEnumerable<Point>> Strokes => _strokes;

        /// <summary>Adds a stroke as if drawn by a finger; a disabled pad takes none.</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points?.ToArray() ?? new Point[0];
            if (!IsEnabled || stroke.Length == 0)
            {
                return;
            }

            _strokes.Add(stroke);
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear() => _strokes.Clear();

        /// <summary>
        /// Draws the strokes as a PNG cropped to them (null when blank); nothing is scaled, so shouldCrop and
        /// keepAspectRatio change nothing.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }

            var points = _strokes.SelectMany(stroke => stroke).ToList();
            var pad = Math.Max(1, (int)Math.Ceiling(StrokeWidth));
            var left = points.Min(p => p.X) - pad;
            var top = points.Min(p => p.Y) - pad;
            var right = points.Max(p => p.X) + pad;
            var bottom = points.Max(p => p.Y) + pad;
            var width = Math.Max(1, (int)Math.Ceiling(right - left));
            var height = Math.Max(1, (int)Math.Ceiling(bottom - top));

            var background = BackgroundColor.IsDefault ? Color.Transparent : BackgroundColor;
            var pixels = new byte[width * height * 4];
            for (var i = 0; i < pixels.Length; i += 4)
            {
                SetPixel(pixels, i, background);
            }

            var radius = Math.Max(0.5, StrokeWidth / 2.0);
            foreach (var stroke in _strokes)
            {
                for (var i = 0; i < stroke.Length; i++)
                {
                    var from = stroke[Math.Max(0, i - 1)];
                    var to = stroke[i];
                    var steps = Math.Max(1, (int)Math.Ceiling(from.Distance(to) * 2));
                    for (var step = 0; step <= steps; step++)
                    {
                        var x = from.X + (to.X - from.X) * step / steps - left;
                        var y = from.Y + (to.Y - from.Y) * step / steps - top;
                        DrawDot(pixels, width, height, x, y, radius);
                    }
                }
            }

            var stream = new MemoryStream();
            // The format argument is never read, so the image is always PNG.
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);

            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }

        private void DrawDot(byte[] pixels, int width, int height, double x, double y, double radius)
        {
            for (var py = (int)Math.Floor(y - radius); py <= (int)Math.Ceiling(y + radius); py++)
            {
                for (var px = (int)Math.Floor(x - radius); px <= (int)Math.Ceiling(x + radius); px++)
                {
                    var dx = px + 0.5 - x;
                    var dy = py + 0.5 - y;
                    if (px >= 0 && py >= 0 && px < width && py < height && dx * dx + dy * dy <= radius * radius + 0.25)
                    {
                        SetPixel(pixels, (py * width + px) * 4, StrokeColor);
                    }
                }
            }
        }

        private static void SetPixel(byte[] pixels, int offset, Color color)
        {
            pixels[offset] = (byte)(color.R * 255);
            pixels[offset + 1] = (byte)(color.G * 255);
            pixels[offset + 2] = (byte)(color.B * 255);
            pixels[offset + 3] = (byte)(color.A * 255);
        }
    }
}
