/*
 * Holds a metafile image placed on a report page and reads or writes it in the page's binary
 * stream, branching on fileVersion. CreateRead attaches the page before Read, because every image
 * lookup goes through ResourceMgr and that needs a page. Write emits the fields in exactly the
 * order Read consumes them. Streams before version 4 embed the image bytes inline, and Read
 * registers them with the page's resource manager. From version 4 on, only a resource key is
 * stored.
 */
using System;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for EnhMeta.
	/// </summary>
	public class EnhMeta : ResourcedCanvasItem
	{
		/// <summary>
		/// Keeps the reserved UInt32 from pre-version-3 streams so that Write can put the same
		/// value back; it stays 0 for items built by the internal constructor.
		/// </summary>
		uint _reserved;

		internal EnhMeta(Core.Document.IImageConverterService imageConverterService, ResourceKey resource, float left, float top, float width, float height)
			: base(imageConverterService, CanvasType.EnhMeta, left, top, width, height)
		{
			Resource = resource;
		}

		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			return new EnhMeta(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width, _height);
		}

		private EnhMeta(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.EnhMeta)
		{
		}

		/// <summary>
		/// The override is for debug purpose
		/// </summary>
		public override string ToString()
		{
			return $"{base.ToString()} Size: {Size} ResourceId: {Resource}";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static EnhMeta CreateRead(System.IO.BinaryReader reader, short fileVersion,
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			// Page is set in the initializer, before Read runs, since ResourceMgr throws
			// InvalidOperationException while Page is null.
			var enhMeta = new EnhMeta(imageConverterService) { Page = pageObj };
			enhMeta.Read(reader, fileVersion);
			return enhMeta;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// Streams older than version 3 start with a reserved UInt16 that is read and dropped;
			// Write emits 0 in that slot.
			if (fileVersion < 3)
			{
				// reserved;
				reader.ReadUInt16();
			}
			ReadBounds(reader, fileVersion);
			// Only streams before version 4 carry the byte count; for later versions Size is not
			// read and keeps its current value.
			if (fileVersion < 4)
			{
				Size = (int)reader.ReadUInt32();
			}
			if (fileVersion < 3)
			{
				// reserved;
				_reserved = reader.ReadUInt32();
			}
			if (fileVersion < 4)
			{
				try
				{
					// Rejects a negative size, or one larger than the bytes left on a seekable
					// stream; the outer catch absorbs the exception, so Resource keeps its current
					// key and reading goes on to the title fields.
					if (Size < 0 || (reader.BaseStream.CanSeek && Size > reader.BaseStream.Length - reader.BaseStream.Position))
						throw new InvalidDataException("Image data size exceeds the remaining stream length.");
					var imageBytes = new byte[Size];
					try
					{
						imageBytes = reader.ReadBytes(Size);
						Resource = ResourceMgr.Add(GetImage(imageBytes));
					}
					catch (OverflowException)
					{
						// Copies the data in 1024-byte chunks and stops once the stream returns no
						// bytes, so a short stream leaves the tail of imageBytes as zeros.
						byte[] tmpbuf = new byte[1024];
						int offset = 0;
						while (offset < Size)
						{
							int count = reader.BaseStream.Read(tmpbuf, 0, Math.Min(tmpbuf.Length, Size - offset));
							if (count <= 0)
								break;
							Array.Copy(tmpbuf, 0, imageBytes, offset, count);
							offset += count;
						}
						Resource = ResourceMgr.Add(GetImage(imageBytes));
					}
				}
				catch (Exception)
				{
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
			return Drawing.Imaging.ImageFormat.Wmf.Guid;
		}

		protected override string ImageTypeName()
		{
			return "System.Drawing.Imaging.Metafile";
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			
			if (fileVersion < 3)
			{
				// reserved
				writer.Write((short)0);
			}
			WriteBounds(writer, fileVersion);
			if (fileVersion < 4)
			{
				// image size
				byte[] imageBytes = ResourceMgr.GetImageBytes(Resource);
				// The length comes from the stored resource bytes rather than from Size, so it
				// always matches the bytes written after it.
				writer.Write(imageBytes.Length);
			
				if (fileVersion < 3)
				{
					// reserved
					writer.Write(_reserved);
				}

				// metafile dat
				writer.Write(imageBytes);
			}
			else
			{
				ResourceMgr.WriteResourceKey(writer, Resource);
			}
			WriteTitleAndDescription(writer, fileVersion);
		}
	}
}
