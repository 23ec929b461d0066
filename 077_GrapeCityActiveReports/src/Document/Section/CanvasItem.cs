using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.Utilities;

namespace GrapeCity.ActiveReports.Document.Section
{
    /// <summary>
    /// Enhanced metafile item of the report canvas.
    /// </summary>
    public class EnhMeta : ResourcedCanvasItem
    {
        private uint _reserved;

        /// <summary>
        /// Create an enhanced metafile item by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static EnhMeta CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new EnhMeta(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }

        private EnhMeta(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.EnhMeta)
        {
        }

        internal EnhMeta(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height)
            : base(imageConverterService, CanvasType.EnhMeta, left, top, width, height)
        {
            Resource = resource;
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            // The image is copied into the target resource manager, and the new key goes to the
            // clone.
            return new EnhMeta(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height);
        }

        /// <summary>Return a <see cref="string"/> that represents the current object.</summary>
        /// <returns>A <see cref="string"/> that represents the current object.</returns>
        public override string ToString()
        {
            return $"{base.ToString()} Size: {Size} ResourceId: {Resource}";
        }

        internal override void Read(BinaryReader reader, short fileVersion)
        {
            // Fields are read in the exact order Write emits them; version 3 dropped orientation
            // and the reserved word, and version 4 replaced inline bytes with a resource key.
            if (fileVersion < 3)
            {
                reader.ReadUInt16();    // orientation
            }

            ReadBounds(reader, fileVersion);

            if (fileVersion < 4)
            {
                // The cast maps values above int.MaxValue to negatives, which the size check then
                // rejects.
                Size = (int)reader.ReadUInt32();     // data size
            }

            if (fileVersion < 3)
            {
                // Kept so that writing back to a version below 3 reproduces the value that was
                // read.
                _reserved = reader.ReadUInt32();
            }

            if (fileVersion < 4)
            {
                // Any failure while loading legacy image data is swallowed: the item keeps
                // ResourceKey.Empty and reading carries on, so the remaining fields are parsed
                // from wherever the stream position ended up.
                try
                {
                    // A negative size, or one larger than the bytes left in a seekable stream, is
                    // rejected before any buffer is allocated; the throw lands in the catch below,
                    // so the item is left without an image resource.
                    if (Size < 0 || (reader.BaseStream.CanSeek && Size > reader.BaseStream.Length - reader.BaseStream.Position))
                    {
                        throw new InvalidDataException("Invalid image data size.");
                    }

                    byte[] buffer;

                    try
                    {
                        buffer = reader.ReadBytes(Size);
                        Resource = ResourceMgr.Add(GetImage(buffer));
                    }
                    catch (OverflowException)
                    {
                        // this is an error in the .Net framework (v1.1 at least)
                        // this api should never throw an overflow exception for this value
                        buffer = new byte[Size];
                        // Fallback copy in 1024-byte chunks; a 2500-byte image takes three reads
                        // of 1024, 1024 and 452 bytes.
                        var temp = new byte[1024];

                        var bytesRedMax = 0;
                        while (bytesRedMax < Size)
                        {
                            var dataRed = reader.BaseStream.Read(temp, 0, Math.Min(temp.Length, Size - bytesRedMax));
                            // A stream that ends early stops the loop and leaves the rest of the
                            // buffer zero-filled rather than throwing.
                            if (dataRed <= 0)
                            {
                                break;
                            }

                            Array.Copy(temp, 0, buffer, bytesRedMax, dataRed);
                            bytesRedMax += dataRed;
                        }

                        Resource = ResourceMgr.Add(GetImage(buffer));
                    }
                }
                catch (Exception)
                {
                    // Catch all system errors
                    // Errors to watch for:
                    // .Net Framework version stale
                    // memory
                }
            }
            else
            {
                Resource = ResourceMgr.ReadResourceKey(reader);
            }

            ReadTitleAndDescription(reader, fileVersion);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Wmf.Guid;
        }

        protected override string ImageTypeName()
        {
            return "System.Drawing.Imaging.Metafile";
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            // The base writer runs first, and the field order below must mirror Read for every
            // version branch.
            base.Write(writer, fileVersion);

            if (fileVersion < 3)
            {
                writer.Write((short)0); // orientation
            }

            WriteBounds(writer, fileVersion);

            if (fileVersion < 4)
            {
                var bytes = ResourceMgr.GetImageBytes(Resource);
                // The length prefix must come before the reserved word and the bytes, matching the
                // read order.
                writer.Write(bytes.Length); // data size

                if (fileVersion < 3)
                {
                    writer.Write(_reserved);     // reserved
                }

                writer.Write(bytes);
            }
            else
            {
                ResourceMgr.WriteResourceKey(writer, Resource);
            }

            WriteTitleAndDescription(writer, fileVersion);
        }
    }

    /// <summary>
    /// Enhanced metafile item with a hyperlink.
    /// </summary>
    public class EnhMetaLink : LinkItem
    {
        /// <summary>
        /// Create an enhanced metafile item with a link by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static EnhMetaLink CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new EnhMetaLink(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }

        private const int BYTES_PER_CHARACTER = 2;

        private EnhMetaLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.EnhMetaLink)
        {
        }

        internal EnhMetaLink(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height, string link)
            : base(imageConverterService, CanvasType.EnhMetaLink, left, top, width, height, link)
        {
            Resource = resource;
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            return new EnhMetaLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height, StrLink);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Wmf.Guid;
        }

        protected override string ImageTypeName()
        {
            return "System.Drawing.Imaging.Metafile";
        }

        /// <summary>Return a <see cref="string"/> that represents the current object.</summary>
        /// <returns>A <see cref="string"/> that represents the current object.</returns>
        public override string ToString()
        {
            return $"{base.ToString()} Size: {Size}";
        }

        internal override void Read(BinaryReader reader, short fileVersion)
        {
            uint num = 0;

            if (fileVersion < 3)
            {
                reader.ReadUInt16();    // orientation
            }

            ReadBounds(reader, fileVersion);

            if (fileVersion < 4)
            {
                Size = (int)reader.ReadUInt32();     // data size
            }

            if (fileVersion < 3)
            {
                // For versions below 3 this word holds the link length in bytes at two bytes per
                // character; 20 bytes gives 10 characters read after the image data.
                num = reader.ReadUInt32() / BYTES_PER_CHARACTER; // reserved
            }

            if (fileVersion < 4)
            {
                try
                {
                    // Same bounds check as EnhMeta; the throw is swallowed by the catch below,
                    // leaving Resource empty.
                    if (Size < 0 || (reader.BaseStream.CanSeek && Size > reader.BaseStream.Length - reader.BaseStream.Position))
                    {
                        throw new InvalidDataException("Invalid image data size.");
                    }

                    var buffer = reader.ReadBytes(Size);
                    Resource = ResourceMgr.Add(GetImage(buffer));
                }
                catch (Exception)
                {
                    // Catch all system errors
                    // Errors to watch for:
                    // .Net Framework version stale
                    // memory
                }
            }
            else
            {
                Resource = ResourceMgr.ReadResourceKey(reader);
            }

            if (fileVersion < 3)
            {
                // The link follows the image bytes in the old layout, so it must be read after the
                // resource.
                var linkText = reader.ReadChars((int)num);
                StrLink = new string(linkText);
            }
            else
            {
                StrLink = reader.ReadString();
            }

            ReadTitleAndDescription(reader, fileVersion);
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            base.Write(writer, fileVersion);

            if (fileVersion < 3)
            {
                writer.Write((short)0); // orientation
            }

            WriteBounds(writer, fileVersion);

            if (fileVersion < 4)
            {
                var bytes = ResourceMgr.GetImageBytes(Resource);
                writer.Write(bytes.Length);

                if (fileVersion < 3)
                {
                    // Written as UTF-16 byte count so the reader's division by BYTES_PER_CHARACTER
                    // recovers the character count.
                    writer.Write(StrLink.Length * BYTES_PER_CHARACTER);    // reserved
                }

                writer.Write(bytes);
            }
            else
            {
                ResourceMgr.WriteResourceKey(writer, Resource);
            }

            if (fileVersion < 3)
            {
                writer.Write(StrLink.ToCharArray());
            }
            else
            {
                writer.Write(StrLink);
            }

            WriteTitleAndDescription(writer, fileVersion);
        }
    }

    /// <summary>
    /// GIF format image item of the report canvas.
    /// </summary>
    public class GifImage : BitmapImage
    {
        private GifImage(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.GIF)
        {
        }

        internal GifImage(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height)
            : base(imageConverterService, CanvasType.GIF, left, top, width, height)
        {
            Resource = resource;
        }

        private GifImage(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, RectangleF rc)
            : this(imageConverterService, resource, rc.X, rc.Y, rc.Width, rc.Height)
        {
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            return new GifImage(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Gif.Guid;
        }

        protected override string ImageTypeName()
        {
            return "System.Drawing.Bitmap";
        }

        /// <summary>
        /// Create a gif image item by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        public static GifImage CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new GifImage(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }
    }

    /// <summary>
    /// GIF format image item with a hyperlink.
    /// </summary>
    public class GifLink : LinkItem
    {
        private GifLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.GIFLink)
        {
        }

        internal GifLink(
            Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height, string strLink
        ) : base(imageConverterService, CanvasType.GIFLink, left, top, width, height, strLink)
        {
            Resource = resource;
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            return new GifLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height, StrLink);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Gif.Guid;
        }

        protected override string ImageTypeName()
        {
            return "System.Drawing.Bitmap";
        }

        /// <summary>
        /// Create a gif image item with a link by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static GifLink CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new GifLink(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }
    }

    /// <summary>
    /// JPEG image item of the report canvas.
    /// </summary>
    public class JPEGImage : BitmapImage
    {
        private JPEGImage(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.JPEG)
        {
        }

        internal JPEGImage(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height)
            : base(imageConverterService, CanvasType.JPEG, left, top, width, height)
        {
            Resource = resource;
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            return new JPEGImage(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Jpeg.Guid;
        }

        /// <summary>
        /// Create a JPEG image item by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static JPEGImage CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new JPEGImage(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }
    }

    /// <summary>
    /// JPEG format image item with a hyperlink.
    /// </summary>
    public class JPEGLink : LinkItem
    {
        private JPEGLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.JPEGLink)
        {
        }

        internal JPEGLink(
            Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height, string strLink
        ) : base(imageConverterService, CanvasType.JPEGLink, left, top, width, height, strLink)
        {
            Resource = resource;
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            return new JPEGLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height, StrLink);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Jpeg.Guid;
        }

        protected override string ImageTypeName()
        {
            return "System.Drawing.Bitmap";
        }

        /// <summary>
        /// Create a JPEG format image item with a link by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static JPEGLink CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new JPEGLink(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }
    }

    /// <summary>
    /// An item of the report canvas with a hyperlink.
    /// </summary>
    public abstract class LinkItem : ResourcedCanvasItem, ILinkItem
    {
        /// <summary>
        /// The hyperlink of this item.
        /// </summary>
        protected string StrLink = string.Empty;

        /// <summary>
        /// Initialize an instance of a <see cref="LinkItem"/> object.
        /// </summary>
        /// <param name="imageConverterService">Service for converting images.</param>
        /// <param name="ctType">An enumerator that specifies the CanvasType.</param>
        protected LinkItem(Core.Document.IImageConverterService imageConverterService, CanvasType ctType) : base(imageConverterService, ctType)
        {
        }

        /// <summary>
        /// Initialize an instance of a <see cref="LinkItem"/> object.
        /// </summary>
        /// <param name="imageConverterService">Service for converting images.</param>
        /// <param name="canvasType">An enumerator that specifies the CanvasType.</param>
        /// <param name="left">The distance, in inches, from the left edge of the report canvas to the item bounds.</param>
        /// <param name="top">The distance, in inches, from the top edge of the report canvas to the item bounds.</param>
        /// <param name="width">The width, in inches, of the item bounds.</param>
        /// <param name="height">The height, in inches, of the item bounds.</param>
        /// <param name="strLink">The hyperlink of this item.</param>
        protected LinkItem(Core.Document.IImageConverterService imageConverterService, CanvasType canvasType, float left, float top, float width, float height, string strLink)
            : base(imageConverterService, canvasType, left, top, width, height)
        {
            // The link also becomes the default title; for files of version 6 and later
            // ReadTitleAndDescription can replace it.
            StrLink = strLink;
            Title = strLink;
        }

        /// <summary>
        /// The hyperlink of this item.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Link
        {
            // The raw link is stored and serialized as is; only this getter passes it through
            // LinkProcessor.
            get { return LinkProcessor.ProcessLink(StrLink); }
        }

        /// <summary>Return a <see cref="string"/> that represents the current object.</summary>
        /// <returns>A <see cref="string"/> that represents the current object.</returns>
        public override string ToString()
        {
            return base.ToString() + " Link: " + StrLink;
        }

        /// <summary>
        /// Unlike EnhMetaLink there is no orientation field here, and the base writer is not
        /// mirrored by a read in this method.
        /// </summary>
        internal override void Read(BinaryReader reader, short fileVersion)
        {
            ReadBounds(reader, fileVersion);

            short stringLength = 0;
            if (fileVersion < 4)
            {
                // For backward compatibility: read content from file 
                int contentLength = reader.ReadInt32();
                if (fileVersion < 3)
                {
                    // The stored length counts a trailing terminator, so it is one more than the
                    // number of link characters.
                    stringLength = reader.ReadInt16();
                }

                // Unlike the EnhMeta readers, this check is not caught here, so invalid data
                // aborts the read.
                if (contentLength < 0 || (reader.BaseStream.CanSeek && contentLength > reader.BaseStream.Length - reader.BaseStream.Position))
                {
                    throw new InvalidDataException("Invalid image data size.");
                }

                var content = reader.ReadBytes(contentLength);
                Resource = ResourceMgr.Add(GetImage(content));
            }
            else
            {
                Resource = ResourceMgr.ReadResourceKey(reader);
            }

            if (fileVersion < 3)
            {
                // Reads length minus one characters, then consumes the terminator separately so
                // the stream lands on the next field.
                var linkText = reader.ReadChars(stringLength - 1);
                StrLink = new string(linkText);
                reader.ReadChar();
            }
            else
            {
                StrLink = reader.ReadString();
            }

            ReadTitleAndDescription(reader, fileVersion);
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            base.Write(writer, fileVersion);

            WriteBounds(writer, fileVersion);

            if (fileVersion < 4)
            {
                var bytes = ResourceMgr.GetImageBytes(Resource);
                writer.Write(bytes.Length);

                if (fileVersion < 3)
                {
                    // For backward compatibility: overwrite string length
                    var stringLength = (short)(StrLink.Length + 1);
                    writer.Write(stringLength);
                }

                writer.Write(bytes);
            }
            else
            {
                ResourceMgr.WriteResourceKey(writer, Resource);
            }

            if (fileVersion < 3)
            {
                writer.Write(StrLink.ToCharArray());
                // Terminator that Read consumes with ReadChar.
                writer.Write((short)0);
            }
            else
            {
                writer.Write(StrLink);
            }

            WriteTitleAndDescription(writer, fileVersion);
        }
    }

    /// <summary>
    /// PNG format image item of the report canvas.
    /// </summary>
    public class PngImage : BitmapImage
    {
        private PngImage(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.PING)
        {
        }

        internal PngImage(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height)
            : base(imageConverterService, CanvasType.PING, left, top, width, height)
        {
            Resource = resource;
        }

        private PngImage(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, RectangleF rc)
            : this(imageConverterService, resource, rc.X, rc.Y, rc.Width, rc.Height)
        {
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            return new PngImage(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Png.Guid;
        }

        protected override string ImageTypeName()
        {
            return "System.Drawing.Bitmap";
        }

        /// <summary>
        /// Create a PING format image item by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        public static PngImage CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new PngImage(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }
    }

    /// <summary>
    /// PNG format image item with a hyperlink.
    /// </summary>
    public class PngLink : LinkItem
    {
        private PngLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.PINGLink)
        {
        }

        internal PngLink(Core.Document.IImageConverterService imageConverterService, Core.Document.ResourceStorage.ResourceKey resource, float left, float top, float width, float height, string strLink)
            : base(imageConverterService, CanvasType.PINGLink, left, top, width, height, strLink)
        {
            Resource = resource;
        }

        internal override ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager resourceMgr)
        {
            return new PngLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), Left, Top, Width, Height, StrLink);
        }

        protected override Guid ImageFormatGuid()
        {
            return Document.Drawing.Imaging.ImageFormat.Png.Guid;
        }

        protected override string ImageTypeName()
        {
            return "System.Drawing.Bitmap";
        }

        /// <summary>
        /// Create a PING format image item with a link by reading from a serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that reads binary data from the file.</param>
        /// <param name="fileVersion">Version of the report file format.</param>
        /// <param name="pageObj">The report <see cref="Core.Document.Page"/> this item belongs to.</param>
        /// <param name="imageConverterService">Service for converting images.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PngLink CreateRead(BinaryReader reader, short fileVersion, Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
        {
            var x = new PngLink(imageConverterService) { Page = pageObj };
            x.Read(reader, fileVersion);
            return x;
        }
    }

    /// <summary>
    /// An abstract data type that is the base of all items canvas in the report document.
    /// </summary>
    public abstract class ResourcedCanvasItem : CanvasItem, IBordered
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal Core.Document.ResourceStorage.ResourceKey Resource { get; set; } = Core.Document.ResourceStorage.ResourceKey.Empty;

        private float _left;

        private float _top;

        private float _width;

        private float _height;

        /// <summary>
        /// Title
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Description
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Desc { get; set; } = string.Empty;

        /// <summary>
        /// The distance, in inches, from the left edge of the report canvas to the item bounds.
        /// </summary>
        protected float Left
        {
            get { return _left; }
            set { _left = value; }
        }

        /// <summary>
        /// The distance, in inches, from the top edge of the report canvas to the item bounds.
        /// </summary>
        protected float Top
        {
            get { return _top; }
            set { _top = value; }
        }

        /// <summary>
        /// The width, in inches, of the item bounds.
        /// </summary>
        protected float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// The height, in inches, of the item bounds.
        /// </summary>
        protected float Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// The size, in bytes, of the canvas item.
        /// </summary>
        public int Size { get; protected set; }

        /// <summary>
        /// Optional service for images conversion.
        /// </summary>
        protected readonly Core.Document.IImageConverterService ImageConverterService;

        internal Core.Document.ResourceStorage.ResourceManager ResourceMgr
        {
            get
            {
                // Items must be attached to a page before any resource access; CreateRead sets
                // Page before calling Read for that reason.
                if (Page == null)
                {
                    throw new InvalidOperationException("Resource is not attached to any page");
                }

                return Page.Resources;
            }
        }

        /// <summary>
        /// Initialize an instance of an abstract <see cref="ResourcedCanvasItem"/> object.
        /// </summary>
        /// <param name="imageConverterService">Optional service for images conversion.</param>
        /// <param name="canvasType">Canvas item type.</param>
        protected ResourcedCanvasItem(Core.Document.IImageConverterService imageConverterService, CanvasType canvasType) : base(canvasType)
        {
            ImageConverterService = imageConverterService;
        }

        /// <summary>
        /// Initialize an instance of an abstract <see cref="ResourcedCanvasItem"/> object.
        /// </summary>
        /// <param name="imageConverterService">Optional service for images conversion.</param>
        /// <param name="canvasType">Canvas item type.</param>
        /// <param name="left">The distance, in inches, from the left edge of the report canvas to the item bounds.</param>
        /// <param name="top">The distance, in inches, from the top edge of the report canvas to the item bounds.</param>
        /// <param name="width">The width, in inches, of the item bounds.</param>
        /// <param name="height">The height, in inches, of the item bounds.</param>

        protected ResourcedCanvasItem(Core.Document.IImageConverterService imageConverterService, CanvasType canvasType, float left, float top, float width, float height)
            : this(imageConverterService, canvasType)
        {
            _left = left;
            _top = top;
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Gets stream with item's resource data
        /// </summary>
        /// <returns>Stream with item's resource data</returns>
        public MemoryStream GetImageStream() => ResourceMgr.GetImageStream(Resource);

        /// <summary>
        /// Converts image to another format
        /// </summary>
        /// <param name="allowedFormats">Formats image can be converted to</param>
        /// <param name="fixRotation">Fixes rotation of the image</param>
        /// <returns>Converted image data</returns>
        public Core.Document.ImageData ConvertImageData(Document.Drawing.Imaging.ImageFormat[] allowedFormats, bool fixRotation)
            => ImageConverterService.Convert(ResourceMgr.GetImageStream(Resource), allowedFormats, fixRotation);

        /// <summary>
        /// Gets inner key from resource storage
        /// </summary>
		/// <exception cref="Core.Document.ResourceStorage.ResourceManager.ResourceNotFoundException">thrown if resource key is not found</exception>
        public int InnerKey => ResourceMgr.LocateInnerKey(Resource).Id;

        /// <summary>
        /// Gets a <see cref="RectangleF"/> structure that specifies the position, size (combined into single structure
        /// called bounding rectangle/bounds), and measurement unit of the item.
        /// </summary>
        public RectangleF Bounds
        {
            get { return new RectangleF(_left, _top, _width, _height); }
        }

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of the item.</returns>
        public sealed override CanvasItem Clone()
        {
            // Resource items need a target resource manager to copy their image, so only the
            // internal overload taking one is supported.
            throw new Exception("The method or operation is not available for resource canvas items.");
        }

        /// <summary>Return a <see cref="string"/> that represents the current object.</summary>
        /// <returns>A <see cref="string"/> that represents the current object.</returns>
        public override string ToString()
        {
            // Invariant culture keeps the decimal separator stable across locales, four decimals
            // each.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} Left: {1:0.0000} Top: {2:0.0000} Width: {3:0.0000} Height: {4:0.0000}", GetType().Name, _left, _top, _width, _height);
        }

        /// <summary>
        /// Read bounding rectangle for the canvas item from the serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that is used to read binary data from the file</param>
        /// <param name="fileVersion">Version of the file format.</param>
        protected void ReadBounds(BinaryReader reader, short fileVersion)
        {
            // Files before version 3 store bounds as integer twips; later versions store inches as
            // singles.
            if (fileVersion < 3)
            {
                _left = Core.Document.Globals.TwipsToInchesX(reader.ReadInt32());
                _top = Core.Document.Globals.TwipsToInchesY(reader.ReadInt32());
                _width = Core.Document.Globals.TwipsToInchesX(reader.ReadInt32());
                _height = Core.Document.Globals.TwipsToInchesY(reader.ReadInt32());
            }
            else
            {
                _left = reader.ReadSingle();
                _top = reader.ReadSingle();
                _width = reader.ReadSingle();
                _height = reader.ReadSingle();
            }
        }

        /// <summary>
        /// Write bounding rectangle for the canvas item to the serialized file.
        /// </summary>
        /// <param name="writer">A <see cref="BinaryWriter"/> that is used to write binary data to the file</param>
        /// <param name="fileVersion">Version of the file format.</param>
        protected void WriteBounds(BinaryWriter writer, short fileVersion)
        {
            if (fileVersion < 3)
            {
                writer.Write(Core.Document.Globals.InchesToTwipsX(_left));
                writer.Write(Core.Document.Globals.InchesToTwipsY(_top));
                writer.Write(Core.Document.Globals.InchesToTwipsX(_width));
                writer.Write(Core.Document.Globals.InchesToTwipsY(_height));
            }
            else
            {
                writer.Write(_left);
                writer.Write(_top);
                writer.Write(_width);
                writer.Write(_height);
            }
        }

        /// <summary>
        /// Read Title and Description for the canvas item from the serialized file.
        /// </summary>
        /// <param name="reader">A <see cref="BinaryReader"/> that is used to read binary data from the file</param>
        /// <param name="fileVersion">Version of the file format.</param>
        protected void ReadTitleAndDescription(BinaryReader reader, short fileVersion)
        {
            // Title and description exist only in version 6 and later; older files keep the
            // defaults.
            if (fileVersion <= 5)
            {
                return;
            }

            Title = reader.ReadString();
            Desc = reader.ReadString();
        }

        /// <summary>
        /// Write Title and Description for the canvas item to the serialized file.
        /// </summary>
        /// <param name="writer">A <see cref="BinaryWriter"/> that is used to write binary data from the file</param>
        /// <param name="fileVersion">Version of the file format.</param>
        protected void WriteTitleAndDescription(BinaryWriter writer, short fileVersion)
        {
            if (fileVersion <= 5)
            {
                return;
            }

            writer.Write(Title);
            writer.Write(Desc);
        }

        internal abstract ResourcedCanvasItem Clone(Core.Document.ResourceStorage.ResourceManager targetResourceMgr);
        protected abstract Guid ImageFormatGuid();
        protected abstract string ImageTypeName();

        private protected Core.Document.ResourceStorage.ResourceManager.ImageResource GetImage(byte[] imageBytes)
        {
            // The assembly name and type name are recorded with the image so that the resource
            // entry identifies its runtime type and format.
            return new Core.Document.ResourceStorage.ResourceManager.ImageResource(
                Document.Drawing.Image.FromBytes(imageBytes),
                "System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51",
                ImageTypeName(),
                ImageFormatGuid());
        }
    }
}
