using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;
using GrapeCity.Documents.Metafile.Tools;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// A bitmap drawn with its alpha (EMR_ALPHABLEND): bounds, destination rectangle, blend function, source origin
	/// and transform, background colour, colour usage, the bitmap at its offsets and the source size.
	/// </summary>
	internal sealed class AlphaBlendRecord : EmfRecord
	{
		private readonly Rectangle dest;
		private readonly Rectangle src;
		private readonly byte[] imageData;

		public AlphaBlendRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.AlphaBlend)
				throw new ArgumentException("Invalid record type.", "recordType");
			long recordStart = reader.BaseStream.Position - 8;
			DrawBox.Read(reader); // bounds
			dest = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
			reader.ReadInt32(); // blend function
			int xSrc = reader.ReadInt32();
			int ySrc = reader.ReadInt32();
			reader.ReadBytes(24 + 4 + 4); // source transform, background colour, colour usage
			int offBmi = reader.ReadInt32();
			int cbBmi = reader.ReadInt32();
			int offBits = reader.ReadInt32();
			int cbBits = reader.ReadInt32();
			int cxSrc = reader.ReadInt32();
			int cySrc = reader.ReadInt32();
			src = new Rectangle(xSrc, ySrc, cxSrc, cySrc);
			imageData = BitBltRecord.ReadBitmap(reader, recordStart, recordSize, offBmi, cbBmi, offBits, cbBits);
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			if (imageData != null)
				renderDevice.DrawImage(imageData, dest, src, true);
		}
	}
}
