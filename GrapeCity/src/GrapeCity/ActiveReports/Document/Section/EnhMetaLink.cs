/*
 * Draws a metafile image that carries a link string. It inherits from LinkItem but replaces
 * LinkItem's Read and Write with its own stream layout. Before version 3 the stream starts with a
 * reserved UInt16, and the link length is a UInt32 byte count placed before the image bytes. The
 * link chars then follow the image with no terminator. From version 3 the link is a
 * length-prefixed string, and from version 4 the image is stored as a resource key.
 */
using System;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for EnhMetaLink.
	/// </summary>
	public class EnhMetaLink : LinkItem
	{
		/// <summary>
		/// Converts between the stored byte count and the char count of pre-version-3 links: a
		/// stored 20 gives strSize 10, and a 10-char link is written as 20.
		/// </summary>
		const int BYTES_PER_CHARACTER = 2;

		internal EnhMetaLink(Core.Document.IImageConverterService imageConverterService, 
			ResourceKey resource, float left, float top, float width, float height, string link)
			: base(imageConverterService, CanvasType.EnhMetaLink, left, top, width, height, link)
		{
			Resource = resource;
		}

		internal override ResourcedCanvasItem Clone(ResourceManager resourceMgr)
		{
			return new EnhMetaLink(ImageConverterService, ResourceMgr.CloneResource(Resource, resourceMgr), _left, _top, _width, _height, StrLink);
		}

		private EnhMetaLink(Core.Document.IImageConverterService imageConverterService) : base(imageConverterService, CanvasType.EnhMetaLink)
		{
		}

		protected override Guid ImageFormatGuid()
		{
			return Drawing.Imaging.ImageFormat.Wmf.Guid;
		}

		protected override string ImageTypeName()
		{
			return "System.Drawing.Imaging.Metafile";
		}

		/// <summary>
		/// The override is for debug purpose
		/// </summary>
		public override string ToString()
		{
			return $"{base.ToString()} Size: {Size}";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static EnhMetaLink CreateRead(System.IO.BinaryReader reader, short fileVersion,
			Core.Document.Page pageObj, Core.Document.IImageConverterService imageConverterService)
		{
			var enhMetaLink = new EnhMetaLink(imageConverterService) { Page = pageObj };
			enhMetaLink.Read(reader, fileVersion);
			return enhMetaLink;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// Stays 0 for version 3 and later, where ReadString reads its own length.
			uint strSize = 0;

			if (fileVersion < 3)
			{
				// skip reserved (unknown value)
				reader.ReadUInt16();
			}

			ReadBounds(reader, fileVersion);
			if (fileVersion < 4)
			{
				Size = (int)reader.ReadUInt32();
			}

			if (fileVersion < 3)
			{
				strSize = reader.ReadUInt32() / BYTES_PER_CHARACTER; // byte↔char
			}

			if (fileVersion < 4)
			{
				try
				{
					// A bad length or undecodable data throws into the empty catch, so Resource
					// keeps its current key and Read still goes on to the link string.
					if (Size < 0 || (reader.BaseStream.CanSeek && Size > reader.BaseStream.Length - reader.BaseStream.Position))
						throw new InvalidDataException("Image data size exceeds the remaining stream length.");
					var imageBytes = reader.ReadBytes(Size);
					Resource = ResourceMgr.Add(GetImage(imageBytes));
				}
				catch (Exception)
				{
				}
			}
			else
			{
				Resource = ResourceMgr.ReadResourceKey(reader);
			}

			if (fileVersion < 3)
			{
				char[] chars = reader.ReadChars((int)strSize);
				StrLink = new string(chars);
			}
			else
			{
				StrLink = reader.ReadString();
			}
			ReadTitleAndDescription(reader, fileVersion);
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(
				writer,
				fileVersion
				);
			if (fileVersion < 3)
			{
				// reserved
				writer.Write((short)0);
			}
			// Metafile's bounds
			WriteBounds(writer, fileVersion);
			if (fileVersion < 4)
			{
				byte[] imageBytes = ResourceMgr.GetImageBytes(Resource);
				writer.Write(imageBytes.Length);
				if (fileVersion < 3)
				{
					// This count sits between the image size and the image bytes, while the link
					// chars follow the image, matching the order in Read.
					writer.Write(StrLink.Length * BYTES_PER_CHARACTER); // char↔byte
				}
				writer.Write(imageBytes);
			}
			else
			{
				ResourceMgr.WriteResourceKey(writer, Resource);
			}
			// link string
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
}
