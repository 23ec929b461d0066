using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DIDrawing=GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Imaging;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
    /// <summary>
    /// Holds list of images together with info about it and provides method to add new item and check properties.
    /// </summary>
    internal class ImageRegistry
    {
        private const float DefaultResolution = 96.0f;
        private readonly IDictionary<string, int> _imageHash; //contais image names with hash::number in _imageInfo
        private readonly IDictionary<int, string> _fileNames; //contains image names with files number
        private readonly List<ImageData> _imageInfo; //holds info about images
        private CheckBoxRenderer _renderer;
        private readonly IImageConverterService _imageConverterService;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ImageRegistry"/>.
        /// </summary>
        /// <param name="imageConverterService">Конвертер для сервиса изображений.</param>
        public ImageRegistry(IImageConverterService imageConverterService)
        {
            _imageConverterService = imageConverterService;
            _imageInfo = new List<ImageData>();
            _imageHash = new Dictionary<string, int>();
            _fileNames = new Dictionary<int, string>();
        }

        /// <summary>
        /// Adds image to collection or returns index for existing image based on image hash. Low level method.
        /// </summary>
        /// <param name="imageStream">Image</param>
        public int Add(MemoryStream imageStream, string key)
        {
            // A null key falls back to a hash of the stream content, so identical images share one
            // entry; the position is reset afterwards because hashing reads the stream.
            string imageKey = key ?? HashCalculator.ComputeSimpleStringHash(imageStream);
            imageStream.Position = 0;
            
            // A repeated key returns the first index without converting again, so later streams
            // under the same key are never read.
            if(_imageHash.ContainsKey(imageKey))
                return _imageHash[imageKey]; //don't  need to read stream because for html export only first image data is required
            //read image from stream
            var imageData = _imageConverterService.Convert(imageStream, new[]{DIDrawing.Imaging.ImageFormat.Png, DIDrawing.Imaging.ImageFormat.Jpeg}, false);
            // A failed conversion returns -1 and records nothing, so callers must check for -1
            // before calling GetImageData.
            if (imageData.MemoryStream == null)
                return -1;

            // Indexes are dense and in insertion order: the new item's index is the count before
            // adding, so the first image gets 0, the second 1.
            int newResNumber = _imageInfo.Count;
            _imageInfo.Add(imageData);
            _imageHash[imageKey] = newResNumber;
            return newResNumber;
        }

        /// <summary>
        /// Returns image info for given offset in collection
        /// </summary>
        public ImageData GetImageData(int imageIndex)
        {
            return _imageInfo[imageIndex];
        }

        /// <summary>
        /// Returns image file name for export
        /// </summary>
        public string GetFileName(int imageIndex)
        {
            // Null means no file name has been assigned yet for this index; it is not an error.
            if (!_fileNames.ContainsKey(imageIndex))
                return null;
            return _fileNames[imageIndex];
        }

        /// <summary>
        /// Sets new file name for recorded image
        /// </summary>
        public void SetFileName(int imageIndex, string fileName)
        {
            _fileNames[imageIndex] = fileName;
        }

        /// <summary>
        /// Created lazily on first use and then shared, so its cache of drawn checkboxes lives as
        /// long as this registry.
        /// </summary>
        public CheckBoxRenderer Renderer => _renderer ?? (_renderer = new CheckBoxRenderer());

        public class CheckBoxRenderer
        {
            private readonly IDictionary<string, MemoryStream> _rendered = new Dictionary<string, MemoryStream>();
            private static readonly float _dpiX = 96f;
            private static readonly float _dpiY = 96f;

            /// <summary>
            /// The key covers every input that changes the picture, so equal size, color and state
            /// reuse one stream.
            /// </summary>
            private static string GetHashcode(SizeF size, Color color, bool isChecked)
            {
                return $"{size.Width.ToString()},{size.Height.ToString()},{color.ToString()},{isChecked.ToString()}";
            }

            public MemoryStream Render(SizeF size, Color color, bool isChecked)
            {
                var key = GetHashcode(size, color, isChecked);
                // Cached streams are returned as the same instance each time, so a caller that
                // reads or disposes one affects every later caller.
                if (_rendered.ContainsKey(key))
                    return _rendered[key];

                // Size is multiplied by 96, so it is taken in inches: a 0.13 by 0.13 size gives a
                // 12 by 12 pixel bitmap after truncation.
                var result = new GcBitmap((int)(size.Width * _dpiX), (int)(size.Height * _dpiY), false, DefaultResolution, DefaultResolution, false);
                result.ApplyLicenseKey("LICENSE_KEY_PLACEHOLDER");
                var gr = result.CreateGraphics(Color.Transparent);
                var pen = new GrapeCity.Documents.Drawing.Pen(color, 1f);
                // One is subtracted from width and height so the one-pixel border stays inside the
                // bitmap.
                gr.DrawRectangle(new RectangleF(0, 0, result.Width - 1, result.Height - 1), pen);
                var r = new RectangleF(0, 0, result.Width, result.Height);
                if (isChecked)
                {
                    // The tick is drawn inside a rectangle shrunk by 2 pixels on each side, away
                    // from the border.
                    r.Inflate(-2, -2);
                    // Three strokes, each one pixel higher, give the check mark a thickness of
                    // three pixels.
                    for (var i = 0; i < 3; i++)
                    {
                        var p1 = new PointF((int)(1.0f + r.Left + r.Width / 3.0f - 2), 3 + (int)(r.Bottom - 4 - 1.0f - i));
                        var p2 = new PointF((int)(1.0f + r.Left + r.Width / 3.0f), 3 + (int)(r.Bottom - 3 - i));
                        var p3 = new PointF(p2.X + (int)r.Width / 2, p2.Y - (int)r.Width / 2);
                        gr.DrawLine(p1, p2, pen);
                        gr.DrawLine(p2, p3, pen);
                    }
                }
                gr.Dispose();
                var stream = new MemoryStream();
                result.SaveAsPng(stream);
                // Rewound so the first reader starts at the PNG header.
                stream.Position = 0;
                return _rendered[key] = stream;
            }
        }
    }
}
