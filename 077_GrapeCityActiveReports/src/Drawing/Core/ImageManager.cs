/*
 * Keeps a thread-safe cache of decoded images for the GrapeCity document drawing layer, keyed by a
 * caller-supplied id or, when none is given, by a hash of the image stream. CacheImage fills the
 * cache through the overridable LoadGcImage, which can pass the image through a converter service
 * before decoding its bytes. GetImage reads images back, and Dispose releases every cached image.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Resources.Images;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Documents.Drawing;
using Image = System.Drawing.Image;
using ImageInfo = GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo;

namespace GrapeCity.ActiveReports.Drawing.Core
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ImageManager: IDisposable
    {
        //------------------------------------------------------------------------
        // fields

        private readonly IImageConverterService _converterService;
        /// <summary>
        /// Keyed by cache id; Dispose disposes the values and then clears the dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, Documents.Drawing.IImage> _images = new ConcurrentDictionary<string, Documents.Drawing.IImage>();

        //------------------------------------------------------------------------
        // ctor

        public ImageManager(IImageConverterService converterService = null)
        {
            _converterService = converterService;
        }

        //------------------------------------------------------------------------
        // IDisposable

        public virtual void Dispose()
        {
            foreach (var img in _images)
            {
                (img.Value as IDisposable)?.Dispose();
            }

            _images.Clear();
        }

        /// <summary>
        /// cacheId is filled in when it is empty, so the caller learns the key it must later pass
        /// to GetImage.
        /// </summary>
        internal void CacheImage(ImageInfo image, ref string cacheId)
        {
            EnsureId(image.Stream, ref cacheId);
            // An id that is already present is not reloaded, so duplicate images share one decoded
            // instance.
            if (_images.ContainsKey(cacheId))
            {
                return;
            }

            try
            {
                var gcImage = LoadGcImage(image, cacheId);
                _images.TryAdd(cacheId, gcImage);
            }
            catch (NotSupportedException)
            {
                // images of unsupported formats are left uncached
            }
        }

        internal Documents.Drawing.IImage GetImage(string cacheId)
        {
            return _images.TryGetValue(cacheId, out var res) ? res : null;
        }

        protected virtual Documents.Drawing.IImage LoadGcImage(ImageInfo image, string cacheId)
        {
            // Keeps the original image when no service is set or when the service returns null.
            image = _converterService?.Convert(image) ?? image;
            var bytes = ReadBytes(image.Stream);
            var gcImage = Documents.Drawing.Image.FromBytes(bytes);
            return gcImage;
        }

        private static byte[] ReadBytes(Stream stream)
        {
            // ToArray copies the whole MemoryStream contents regardless of its current position,
            // while other streams are copied from their current position onward.
            if (stream is MemoryStream ms)
            {
                return ms.ToArray();
            }

            var newStream = new MemoryStream();
            stream.CopyTo(newStream);
            return newStream.ToArray();
        }

        private static void EnsureId(Stream image, ref string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                return;
            }

            // Rewinding before hashing covers the whole stream, and rewinding afterward leaves the
            // stream at its start for ReadBytes.
            image.Position = 0;
            id = HashCalculator.ComputeSimpleStringHash(image);
            image.Position = 0;
        }
    }
}
