/*
 * Reads a DIB pattern brush record and rebuilds an in-memory bitmap file from the bitmap info
 * header and the pixel bits it carries. Offsets in the record are measured from the record start,
 * and the two blocks may come in either order, so the constructor skips the gap before each block.
 * On render, the bitmap is checked for its colors: a bitmap whose two colors are equal becomes a
 * solid brush of that color, and any other bitmap becomes a transparent brush. When the blocks
 * were missing or out of range, the slot receives null.
 */
using System;
using System.IO;
using System.Globalization;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile.Emf;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class CreateDibPatternBrushRecord : EmfRecord
	{
		private readonly int m_handle;
		//CreateDIBPatternBrushPt parameters
		private readonly int m_useDibPalColors;
		/// <summary>
		/// This offset and the one for the pixel bits are measured from the record start. The type,
		/// size and six int fields take 32 bytes, which is why the skips below subtract 32.
		/// </summary>
		private readonly int m_offsetOfDataPortion;
		private readonly int m_bmiSize;
		private readonly int m_startOfBitmapData;
		private readonly int m_lengthOfBitmapData;
		private readonly byte[] m_rawData;

		public CreateDibPatternBrushRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.CreateDIBPatternBrushPT)
				throw new ArgumentException("Invalid record type.", "recordType");

			this.m_handle = reader.ReadInt32();
			this.m_useDibPalColors = reader.ReadInt32();
			this.m_offsetOfDataPortion = reader.ReadInt32();
			this.m_bmiSize = reader.ReadInt32();
			this.m_startOfBitmapData = reader.ReadInt32();
			this.m_lengthOfBitmapData = reader.ReadInt32();

			// Both sizes must be positive and each block must end within recordSize; the long
			// casts keep offset plus size from overflowing int. Otherwise m_rawData stays null and
			// nothing past the six fields is read.
			if (m_bmiSize > 0 && m_lengthOfBitmapData > 0
				&& (long)this.m_offsetOfDataPortion + this.m_bmiSize <= recordSize
				&& (long)this.m_startOfBitmapData + this.m_lengthOfBitmapData <= recordSize)
			{

				int pad;
				byte[] bitmapInfoHeader;
				byte[] rawData;

				// Header-first layout, for example offset 32 and size 40 for the header, with bits
				// at 72. The first skip is 32 - 32 = 0, then 40 header bytes are read, and the gap
				// is 72 - 32 - 40 = 0.
				if (this.m_offsetOfDataPortion < this.m_startOfBitmapData)
				{
					pad = this.m_offsetOfDataPortion - 32;
					if (pad > 0)
					{
						reader.ReadBytes(pad);
					}
					bitmapInfoHeader = new byte[this.m_bmiSize];
					reader.Read(bitmapInfoHeader, 0, bitmapInfoHeader.Length);

					// Skips any gap between the end of the info header and the start of the pixel
					// bits.
					pad = this.m_startOfBitmapData - this.m_offsetOfDataPortion - this.m_bmiSize;
					if (pad > 0)
					{
						reader.ReadBytes(pad);
					}
					rawData = new byte[this.m_lengthOfBitmapData];
					reader.Read(rawData, 0, rawData.Length);
				}
				else
				{
					// Bits-first layout: skip to the bits, read them, skip the gap after them,
					// then read the info header.
					pad = this.m_startOfBitmapData - 32;
					if (pad > 0)
					{
						reader.ReadBytes(pad);
					}
					rawData = new byte[this.m_lengthOfBitmapData];
					reader.Read(rawData, 0, rawData.Length);

					pad = this.m_offsetOfDataPortion - this.m_startOfBitmapData - this.m_lengthOfBitmapData;
					if (pad > 0)
					{
						reader.ReadBytes(pad);
					}
					bitmapInfoHeader = new byte[this.m_bmiSize];
					reader.Read(bitmapInfoHeader, 0, bitmapInfoHeader.Length);
				}

				// The assembled image is the file header, then the info header, then the bits. Its
				// total length, SizeOf + bmiSize + bitsLength, is also written into the file
				// header's size field.
				MemoryStream _stream = new MemoryStream(BitmapFileHeader.SizeOf + this.m_bmiSize + this.m_lengthOfBitmapData);
				BitmapFileHeader fileHeader = new BitmapFileHeader();
				fileHeader.SetSize(BitmapFileHeader.SizeOf + m_bmiSize + m_lengthOfBitmapData);
				fileHeader.SetOffBits(BitmapFileHeader.SizeOf + m_bmiSize - 2);
				fileHeader.WriteTo(_stream);
				_stream.Write(bitmapInfoHeader, 0, bitmapInfoHeader.Length);
				_stream.Write(rawData, 0, rawData.Length);
				m_rawData = _stream.ToArray();
			}
		}

		/// <summary>
		/// Returns null when the constructor could not extract the bitmap, so the handle slot ends
		/// up null.
		/// </summary>
		Brush CreateBrush()
		{
			if (m_rawData == null) return null;
			Color foreColor;
			Color backColor;
			// Only a bitmap reported as two-colored with equal fore and back colors yields a
			// visible brush. Every other result, including a true two-color pattern, falls through
			// to transparent.
			if (DibColorAnalyzer.Is2Colored(this.m_rawData, out foreColor, out backColor))
			{
				if (foreColor == backColor)
				{
					return new SolidBrush(foreColor);
				}
			}
			return new SolidBrush(Color.Transparent);
		}

		public override void Render(IGraphicsContext device)
		{
			// Overwrites the slot without disposing the previous occupant; the value may be null.
			device.HandleTable[this.m_handle] = CreateBrush();
		}

		public override String ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} Brush:[{1}]", this.RecordType, this.m_handle);
		}
	}
}
