using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;
using GrapeCity.Documents.Metafile.Tools;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// A bit-block transfer (EMR_BITBLT): bounds, destination rectangle, raster operation, source origin and
	/// transform, background colour, colour usage, and the source bitmap at its offsets. With a bitmap the source
	/// part is drawn into the destination; without one the raster operation fills the destination (PATCOPY with the
	/// current brush, BLACKNESS and WHITENESS with black and white).
	/// </summary>
	internal sealed class BitBltRecord : EmfRecord
	{
		private readonly Rectangle dest;
		private readonly GdiRasterOperation rasterOperation;
		private readonly int xSrc;
		private readonly int ySrc;
		private readonly byte[] imageData;

		public BitBltRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.BitBlt)
				throw new ArgumentException("Invalid record type.", "recordType");
			long recordStart = reader.BaseStream.Position - 8;
			DrawBox.Read(reader); // bounds
			dest = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
			rasterOperation = (GdiRasterOperation)reader.ReadUInt32();
			xSrc = reader.ReadInt32();
			ySrc = reader.ReadInt32();
			reader.ReadBytes(24 + 4 + 4); // source transform, background colour, colour usage
			int offBmi = reader.ReadInt32();
			int cbBmi = reader.ReadInt32();
			int offBits = reader.ReadInt32();
			int cbBits = reader.ReadInt32();
			imageData = ReadBitmap(reader, recordStart, recordSize, offBmi, cbBmi, offBits, cbBits);
		}

		/// <summary>
		/// The bitmap the record carries (its info header and bits, at their offsets from the record's start) as a
		/// bitmap file, or null when it carries none; leaves the reader at the record's end.
		/// </summary>
		internal static byte[] ReadBitmap(BinaryReader reader, long recordStart, int recordSize, int offBmi, int cbBmi, int offBits, int cbBits)
		{
			byte[] image = null;
			long end = recordStart + recordSize;
			if (cbBmi > 0 && cbBits > 0 && offBmi + cbBmi <= recordSize && offBits + cbBits <= recordSize && end <= reader.BaseStream.Length)
			{
				reader.BaseStream.Position = recordStart + offBmi;
				byte[] bitmapInfo = reader.ReadBytes(cbBmi);
				reader.BaseStream.Position = recordStart + offBits;
				byte[] bitmapBits = reader.ReadBytes(cbBits);

				MemoryStream ms = new MemoryStream(BitmapFileHeader.SizeOf + cbBmi + cbBits);
				BitmapFileHeader fileHeader = new BitmapFileHeader();
				fileHeader.SetSize(BitmapFileHeader.SizeOf + cbBmi + cbBits);
				fileHeader.SetOffBits(BitmapFileHeader.SizeOf + cbBmi - 2);
				fileHeader.WriteTo(ms);
				ms.Write(bitmapInfo, 0, bitmapInfo.Length);
				ms.Write(bitmapBits, 0, bitmapBits.Length);
				image = ms.ToArray();
			}
			if (end <= reader.BaseStream.Length)
				reader.BaseStream.Position = end;
			return image;
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			if (imageData != null)
				renderDevice.DrawImage(imageData, dest, new Rectangle(xSrc, ySrc, dest.Width, dest.Height), false);
			else if (rasterOperation == GdiRasterOperation.PatCopy && renderDevice.Brush != null)
				renderDevice.FillRectangle(dest, renderDevice.Brush);
			else if (rasterOperation == GdiRasterOperation.Blackness)
				renderDevice.FillRectangle(dest, Color.Black);
			else if (rasterOperation == GdiRasterOperation.Whiteness)
				renderDevice.FillRectangle(dest, Color.White);
		}
	}
}
