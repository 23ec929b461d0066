/*
 * Wraps an image that an ImageManager keeps under a string key, fetching it from the manager on
 * every access instead of holding it. Size reports the image's extent in twips, or empty when the
 * manager returns no image, and Clone shares the same manager and key.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Drawing;
using GImageEx = GrapeCity.ActiveReports.Drawing.ImageEx;

#nullable enable

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal sealed class CachedImageEx : GImageEx
    {
        private readonly ImageManager _imageManager;

        public readonly string CacheId;

        public CachedImageEx(ImageManager imageManager, string cacheId)
        {
            _imageManager = imageManager;
            CacheId = cacheId;
        }

        public IImage? Image => _imageManager.GetImage(CacheId);

        public override SizeF Size
        {
            get
            {
                var image = _imageManager.GetImage(CacheId);
                if (image != null)
                {
                    // Pixels times 1440 over dots per inch gives twips: 300 pixels at 150 dpi is
                    // 2880.
                    return new SizeF(image.Width * 1440 / image.HorizontalResolution,
                        image.Height * 1440 / image.VerticalResolution);
                }
                return SizeF.Empty;
            }
        }

        public override object Clone()
        {
            return new CachedImageEx(_imageManager, CacheId);
        }
    }
}
