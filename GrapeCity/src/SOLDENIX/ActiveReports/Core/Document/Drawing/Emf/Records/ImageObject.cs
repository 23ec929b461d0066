/*
 * Parses an EMF+ image object. It reads a packed signature/version word and the image data type,
 * then hands the reader to the matching ImageDataBase subclass to read the payload. Render
 * forwards to that payload, so only metafile payloads produce output; bitmap, generic and unknown
 * payloads render nothing.
 */
using System;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class ImageObject : EmfPlusObjectBase
	{
		#region private fields

		private readonly int metafileSignature;
		private readonly EmfPlusGraphicsVersion graphicsVersion;
		private readonly EmfPlusImageDataType imageType;
		private readonly ImageDataBase imageData;
		#endregion private fields

		public ImageObject(BinaryReader reader, EmfPlusObjectType objectType, int dataSize)
			: base(objectType, dataSize, reader.BaseStream.Position)
		{
			if (objectType != EmfPlusObjectType.ObjectTypeImage)
				throw new ArgumentOutOfRangeException("objectType");

			// The upper 20 bits are the signature and the lower 12 bits are the version, so
			// 0x12345678 gives signature 0x12345 and version 0x678.
			uint data = reader.ReadUInt32();
			metafileSignature = (int)((data & 0xFFFFF000) >> 12); // MetafileSignature__;
			graphicsVersion = (EmfPlusGraphicsVersion)(int)(data & 0x00000FFF); // GraphicsVersion_;

			// Every switch branch assigns imageData, so it is non-null after construction. The
			// subclasses read dataSize less the two 4-byte fields read here (MetafileImageData
			// balances its own count), so the object consumes the declared dataSize in total.
			imageType = (EmfPlusImageDataType)reader.ReadUInt32();
			switch (imageType)
			{
				case EmfPlusImageDataType.ImageDataTypeBitmap:
					imageData = new BitmapImageData(reader, imageType, dataSize);
					break;
				case EmfPlusImageDataType.ImageDataTypeMetafile:
					imageData = new MetafileImageData(reader, imageType, dataSize);
					break;
				case EmfPlusImageDataType.ImageDataTypeMetafile_WMF:
				case EmfPlusImageDataType.ImageDataTypeMetafile_EMF:
				case EmfPlusImageDataType.ImageDataTypeMetafile_EMFPlus:
				case EmfPlusImageDataType.ImageDataTypeMetafile_EMF_Earlier:
					imageData = new GenericImageData(reader, imageType, dataSize);
					break;
				case EmfPlusImageDataType.ImageDataTypeUnknown:
					imageData = new UnknownImageData(reader, imageType, dataSize);
					break;
				default:
					// Types outside the listed cases are kept as raw bytes rather than rejected,
					// so an unexpected type does not stop parsing.
					imageData = new GenericImageData(reader, imageType, dataSize);
					break;
			}
		}

		public int MetafileSignature
		{
			get { return metafileSignature; }
		}

		public EmfPlusGraphicsVersion GraphicsVersion
		{
			get { return graphicsVersion; }
		}

		public EmfPlusImageDataType Type
		{
			get { return imageType; }
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			if (imageData != null)
				imageData.Render(renderDevice);
		}

		public override string ToString()
		{
			// Prints the full DataSize, not DataSize - 8 as the base description does.
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Image:{2}",
				ObjectType, DataSize, imageType);
		}
	}
}
