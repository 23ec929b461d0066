/*
 * Holds the raw bytes of an EMF+ image payload whose type has no dedicated parser, which covers
 * the WMF/EMF metafile subtypes and any unrecognized type. It draws nothing.
 */
using System.IO;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class GenericImageData : ImageDataBase
	{
		#region private fields

		private readonly byte[] data;

		#endregion private fields

		/// <summary>
		/// Unlike the other image data classes, this one accepts any imageType without a check. It
		/// reads dataSize - 8 bytes, for example 64 of 72, and reads nothing when dataSize is 8 or
		/// less.
		/// </summary>
		public GenericImageData(BinaryReader reader, EmfPlusImageDataType imageType, int dataSize)
			: base(imageType, dataSize, reader.BaseStream.Position)
		{
			//  Image Data, even if older than v3.
			if (dataSize > 8)
				data = reader.ReadBytes(dataSize - 8);
		}

		/// <summary>
		/// Data
		/// </summary>
		public byte[] Data
		{
			get { return data; }
		}

		public override void Render(IGraphicsContext renderDevice)
		{
		}
	}
}
