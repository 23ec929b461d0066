/*
 * Maps image file extensions to MIME types and lists a directory's images, each with a thumbnail.
 * ImageResourceRepository filters files through ImageMimeTypes, then reads every matching file:
 * SVG bytes are passed through as they are, while other formats are decoded into a bitmap, resized
 * and re-encoded as PNG. Listing therefore opens and decodes each image file in the directory.
 */
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    static class ImageMimeTypes
    {
        public const string SvgMimeType = "image/svg+xml";
        
        // image extension matches required mime type
        static readonly Dictionary<string, string> ImageMimeTypesMap = new Dictionary<string, string>
        {
                {".bmp", "image/bmp"},
                {".jpg", "image/jpeg"},
                {".jpeg", "image/jpeg"},
                {".png", "image/png"},
                {".gif", "image/gif"},
                {".tiff", "image/tiff"},
                {".emf", "image/x-emf"},
                {".wmf", "image/x-wmf"},
                {".svg", SvgMimeType },
        };

        /// <summary>
        /// The lookup is case-sensitive because the map uses the default string comparer, so ".PNG"
        /// yields an empty string rather than image/png, and null is rejected up front.
        /// </summary>
        public static string GetImageMimeType(string extension)
        {
            if( extension == null )
                throw new System.ArgumentNullException(nameof(extension));

            if (!ImageMimeTypesMap.TryGetValue(extension, out string value))
            {
                return string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Uses the same case-sensitive map, so only the lower-case extensions listed above pass
        /// the filter that ListResources applies.
        /// </summary>
        public static bool ImageHasValidExtension(FileInfo name)
        {
            return ImageMimeTypesMap.ContainsKey(name.Extension);
        }
    }

    class ImageResourceRepository : FileResourceRepository
    {
        private const string LicenseKey = "YOUR_LICENSE_KEY";
        public ImageResourceRepository(DirectoryInfo rootDirectory, bool topDirOnly) : base(rootDirectory, topDirOnly) { }

        public override ResourceDescriptor[] ListResources(ResourceType resourceType)
        {
            var list = GetFiles(ImageMimeTypes.ImageHasValidExtension)
                .Select(GetListResourceItem)
                .ToArray();
            return list;
        }

        /// <summary>
        /// Throws ImageNotFoundException when the file no longer exists at the moment it is read;
        /// mimeType always comes from the extension, not from the bytes.
        /// </summary>
        private byte[] GetByteArrayForImage(FileInfo file, out string mimeType)
        {
            if (!file.Exists)
            {
                throw new ImageNotFoundException();
            }

            using var stream = file.OpenRead();

            mimeType = ImageMimeTypes.GetImageMimeType(file.Extension);

            // svg can't be resized
            if (mimeType == ImageMimeTypes.SvgMimeType)
                return stream.ToArray();

            var ms = new MemoryStream();

            using var image = new GcBitmap();
            image.ApplyLicenseKey(LicenseKey);
            image.Load(stream);
            // Every raster image is scaled to exactly 128 by 128, so the aspect ratio is not kept,
            // and the result is encoded as PNG whatever the source format was.
            using var resizedImage = image.Resize(128, 128, InterpolationMode.Linear);
            resizedImage.SaveAsPng(ms);
            return ms.ToArray();
        }

        private ImageResourceDescriptor GetListResourceItem(FileInfo file)
        {
            var fullName = EncodeFilePath(file);

            // Both ContentType fields take the extension-based type, e.g. image/jpeg for a .jpg
            // whose thumbnail bytes are PNG; Name is the encoded path itself, while Id encodes it
            // once more.
            var bytes = GetByteArrayForImage(file, out var mimeType);

            return new ImageResourceDescriptor
            {
                Id = EncodeResourceName(fullName),
                Name = fullName,
                ContentType = mimeType,
                Thumbnail = new Thumbnail
                {
                    ContentType = mimeType,
                    Data = bytes
                }
            };
        }
    }
}
