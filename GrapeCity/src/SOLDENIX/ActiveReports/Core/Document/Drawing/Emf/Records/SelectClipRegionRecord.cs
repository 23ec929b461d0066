/*
 * Reads a clip-region record (data size, combine mode, rectangles). On render, AND mode intersects
 * the current clip with the bounding box of all the rectangles, and COPY mode resets the clip
 * first and then does the same; any other mode leaves the clip unchanged.
 */
using System;
using System.IO;
using System.Drawing;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class SelectClipRegionRecord : EmfRecord
	{
		readonly RgnCombineMode m_mode;
		/// <summary>
		/// Starts empty, so ToString and the Length checks in Render work even before region data
		/// is read.
		/// </summary>
		Rectangle[] m_rects = new Rectangle[0];

		public SelectClipRegionRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.ExtSelectClipRgn)
				throw new ArgumentException("Invalid record type.", "recordType");

			int rgnDataSize = reader.ReadInt32();
			this.m_mode = (RgnCombineMode)reader.ReadInt32();
			this.ReadRegionData(reader, rgnDataSize);
		}

		private void ReadRegionData(BinaryReader br, int sizeRemains)
		{
			// The 32-byte header is skipped only when the size allows it. For example, 80 bytes
			// gives (80 - 32) / 16 = 3 rectangles, and leftover bytes are not read.
			if (sizeRemains >= 32)
			{
				br.ReadBytes(32); // region data header
				sizeRemains -= 32;
			}
			int num = sizeRemains / 16; // loop num
			Rectangle[] rects = new Rectangle[num];
			for (int i = 0; i < num; ++i)
			{
				int left = br.ReadInt32();
				int top = br.ReadInt32();
				int right = br.ReadInt32();
				int bottom = br.ReadInt32();
				rects[i] = Rectangle.FromLTRB(left, top, right, bottom);
			}
			m_rects = rects;
		}

		public override void Render(IGraphicsContext device)
		{
			switch (this.m_mode)
			{
				case RgnCombineMode.RGN_AND:
					if (m_rects.Length != 0)
						device.IntersectClipDeviceUnits(CalculateRectangle());
					break;
				// With no rectangles, COPY just leaves the clip reset.
				case RgnCombineMode.RGN_COPY:
					device.ResetClip();
					if (m_rects.Length != 0)
						device.IntersectClipDeviceUnits(CalculateRectangle());
					break;
			}
		}

		/// <summary>
		/// Returns the union bounding box, so gaps between separate rectangles become part of the
		/// clip; it requires at least one rectangle.
		/// </summary>
		private Rectangle CalculateRectangle()
		{
			Rectangle result = m_rects[0];
			for (int i = 1; i < m_rects.Length; i++)
			{
				result = Rectangle.Union(result, m_rects[i]);
			}
			return result;
		}

		public override String ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture,
				"{0} Mode:{1} Count:{2}", this.RecordType, this.m_mode, this.m_rects.Length);
		}

		enum RgnCombineMode
		{
			RGN_AND = 1,
			RGN_OR = 2,
			RGN_XOR = 3,
			RGN_DIFF = 4,
			RGN_COPY = 5
		}
	}
}
