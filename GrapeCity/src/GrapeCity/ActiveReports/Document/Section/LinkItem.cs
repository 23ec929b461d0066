using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Summary description for LinkItem.
	/// </summary>
	public abstract class LinkItem : ResourcedCanvasItem, ILinkItem, IBordered
	{
		/// <summary>
		///  scring object to store a link   
		/// </summary>
		protected string StrLink = string.Empty;

		/// <summary>
		/// Required by new'ed Types
		/// </summary>
		protected LinkItem(Core.Document.IImageConverterService imageConverterService, CanvasType ctType) : base(imageConverterService, ctType) { }

		/// <summary>
		/// LinkItem's Constructor
		/// </summary>
		protected LinkItem(Core.Document.IImageConverterService imageConverterService, CanvasType canvasType, float left, float top, float width, float height, string strLink)
			: base(imageConverterService, canvasType, left, top, width, height)
		{
			StrLink = strLink;
			// The title starts as the link text; files of version 6 and later can overwrite it.
			Title = strLink;
		}

		/// <summary>
		/// property to extract a link string
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Link
		{
			get
			{
				// Returns processed link text, while StrLink keeps the stored form that is
				// serialized.
				return global::GrapeCity.ActiveReports.Core.Document.Support.LinkProcessor.ProcessLink(StrLink);
			}
		}

		/// <summary>
		/// The override is for debug purpose
		/// </summary>
		public override string ToString()
		{
			return base.ToString() + " Link: " + StrLink;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			ReadBounds(reader, fileVersion);
			// Stays 0 unless a file before version 3 supplies it; that length includes a
			// terminator.
			short strLength = 0;
			if (fileVersion < 4)
			{
				// size of image data
				int imageLength = reader.ReadInt32();
				if (fileVersion < 3)
				{
					// length of string
					strLength = reader.ReadInt16();
				}

				// read in the image bytes
				if (imageLength < 0 || (reader.BaseStream.CanSeek && imageLength > reader.BaseStream.Length - reader.BaseStream.Position))
					throw new InvalidDataException("Image data size exceeds the remaining stream length.");
				byte[] imageBytes = reader.ReadBytes(imageLength);
				Resource = ResourceMgr.Add(GetImage(imageBytes));
			}
			else
			{
				Resource = ResourceMgr.ReadResourceKey(reader);
			}
			if (fileVersion < 3)
			{
				//int32 string size, and old string type
				char[] chars = reader.ReadChars(strLength - 1);
				StrLink = new string(chars);
				reader.ReadChar();
			}
			else
			{
				// new string type, WriteString/ReadString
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
				// image size
				byte[] imageBytes = ResourceMgr.GetImageBytes(Resource);
				writer.Write(imageBytes.Length);
			
				if (fileVersion < 3)
				{
					// length of string
					short sLen = (short)(StrLink.Length + 1);
					writer.Write(sLen);
				}

				// image data
				writer.Write(imageBytes);
			}
			else
			{
				ResourceMgr.WriteResourceKey(writer, Resource);
			}
			// string(link)
			if (fileVersion < 3)
			{
				// null teminated string
				writer.Write(StrLink.ToCharArray());
				// Terminator written after the link characters; Read consumes it with ReadChar.
				writer.Write((short)0);
			}
			else
			{
				writer.Write(StrLink);
			}
			WriteTitleAndDescription(writer, fileVersion);
		}
	}
}
