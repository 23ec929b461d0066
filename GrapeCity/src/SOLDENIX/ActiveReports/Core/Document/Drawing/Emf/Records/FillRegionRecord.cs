/*
 * Reads a region-fill record (bounds, two ints, region header and rectangles) and on render fills
 * each region rectangle with the brush found in the handle table. A solid brush fills through the
 * color overload, and any other brush through the brush overload. A slot holding null or a
 * non-brush object draws nothing. The rectangles are stored as left/top/right/bottom and converted
 * to position and size only when drawn.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile.Emf;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class FillRegionRecord : EmfRecord
	{
		readonly DrawBox m_boundsRect;
		/// <summary>
		/// Read before m_handle; Render uses m_handle, the second of the two ints, as the table
		/// index.
		/// </summary>
		readonly int m_brush;
		readonly int m_handle;
		readonly RegionData m_rgn;

		/// <summary>
		/// Sequential layout structs matching the region header and rectangle layout, filled field
		/// by field from the reader.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct RectStruct
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct RegionDataHeader
		{
			public int dwSize;
			public int iType;
			public int nCount;
			public int nRgnSize;
			public RectStruct rcBound;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct RegionData
		{
			public RegionDataHeader rdh;
			public RectStruct[] rects;
		}

		public FillRegionRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.FillRgn)
				throw new ArgumentException("Invalid record type.", "recordType");

			this.m_boundsRect = DrawBox.Read(reader);
			this.m_brush = reader.ReadInt32();
			this.m_handle = reader.ReadInt32();

			// Eight header ints, 32 bytes in all; only nCount drives the rectangle loop, while
			// dwSize, iType, nRgnSize and rcBound are stored without further checks.
			this.m_rgn.rdh.dwSize = reader.ReadInt32();
			this.m_rgn.rdh.iType = reader.ReadInt32();
			this.m_rgn.rdh.nCount = reader.ReadInt32();
			this.m_rgn.rdh.nRgnSize = reader.ReadInt32();
			this.m_rgn.rdh.rcBound.left = reader.ReadInt32();
			this.m_rgn.rdh.rcBound.top = reader.ReadInt32();
			this.m_rgn.rdh.rcBound.right = reader.ReadInt32();
			this.m_rgn.rdh.rcBound.bottom = reader.ReadInt32();
			// Each rectangle takes 16 bytes, so the count is capped at recordSize / 16. For
			// example, recordSize 80 allows at most 5; a negative count is rejected.
			if (this.m_rgn.rdh.nCount < 0 || this.m_rgn.rdh.nCount > recordSize / 16)
				throw new ArgumentException("Invalid region rectangle count.", "recordSize");
			this.m_rgn.rects = new RectStruct[this.m_rgn.rdh.nCount];

			for (int i = 0; i < this.m_rgn.rdh.nCount; i++)
			{
				this.m_rgn.rects[i].left = reader.ReadInt32();
				this.m_rgn.rects[i].top = reader.ReadInt32();
				this.m_rgn.rects[i].right = reader.ReadInt32();
				this.m_rgn.rects[i].bottom = reader.ReadInt32();
			}
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			// What an out-of-range index does here is decided by the handle table's indexer.
			object brushObject = renderDevice.HandleTable[this.m_handle];
			SolidBrush brush = brushObject as SolidBrush;
			int i;
			if (brush != null)
			{
				for (i = 0; i < this.m_rgn.rdh.nCount; i++)
				{
					// Left/top/right/bottom become x, y, width and height. For example, (10, 20,
					// 30, 50) becomes x 10, y 20, width 20, height 30.
					renderDevice.FillRectangle(
						new Rectangle(
						this.m_rgn.rects[i].left, this.m_rgn.rects[i].top,
						this.m_rgn.rects[i].right - this.m_rgn.rects[i].left,
						this.m_rgn.rects[i].bottom - this.m_rgn.rects[i].top),
						brush.Color);
				}
				return;
			}
			// Reached only for brushes that are not solid, such as hatch brushes.
			Brush brush2 = brushObject as Brush;
			if (brush2 != null)
			{
				for (int i2 = 0; i2 < this.m_rgn.rdh.nCount; i2++)
				{
					renderDevice.FillRectangle(
						new Rectangle(
						this.m_rgn.rects[i2].left,
						this.m_rgn.rects[i2].top,
						this.m_rgn.rects[i2].right - this.m_rgn.rects[i2].left,
						this.m_rgn.rects[i2].bottom - this.m_rgn.rects[i2].top),
						brush2);
				}
			}
		}

		public override String ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} Rect:[{1}]", this.RecordType, this.m_boundsRect);
		}
	}
}
