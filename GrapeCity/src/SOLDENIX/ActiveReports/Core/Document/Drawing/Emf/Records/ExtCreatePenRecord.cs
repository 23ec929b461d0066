/*
 * Reads an extended pen record: the handle, four ints, then an ExtLogPen parsed from the rest of
 * the record, skipping any trailing bytes. Render builds a pen from the ExtLogPen alone. A null
 * style makes it transparent, a width of exactly 1 with no type bits set shrinks to 0.25, and the
 * dash style comes from the masked style bits. The pen is stored in the handle table at the
 * record's handle.
 */
using System;
using System.IO;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class ExtCreatePenRecord : EmfRecord
	{
		private readonly int m_handle;
		private readonly int m_brushStyle;
		private readonly int m_color;
		private readonly int m_hatch;
		private readonly int m_numSyleEntries;
		private readonly ExtLogPen m_extPen;

		public ExtCreatePenRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.ExtCreatePen)
				throw new ArgumentException("Invalid record type.", "recordType");

			long initialPosition = reader.BaseStream.Position;

			this.m_handle = reader.ReadInt32();
			this.m_brushStyle = reader.ReadInt32();
			this.m_color = reader.ReadInt32();
			this.m_hatch = reader.ReadInt32();
			this.m_numSyleEntries = reader.ReadInt32();
			// The limit passed is recordSize - 28: 8 bytes of type and size plus the five ints
			// just read.
			m_extPen = ExtLogPen.Read(reader, recordSize - 28);

			long currentPosition = reader.BaseStream.Position;
			// Equals recordSize - bytes consumed - 8. Only a positive remainder is skipped; an
			// overrun is not rewound, unlike the font record.
			long delta = -currentPosition + recordSize + initialPosition - 8/*type+size*/;

			if (delta > 0L)
				reader.Read(new byte[delta], 0, (int)delta);
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			float width = m_extPen.Width;
			// Any bit under mask 0x000F0000 in the style sets isGeographic.
			bool isGeographic = ((uint)m_extPen.Style & 0x000F0000) != 0;
			// Only an exact width of 1 without those bits becomes 0.25; a width of 2, or any width
			// when the bits are set, stays unchanged.
			if (isGeographic == false && m_extPen.Width == 1)
			{
				width = 0.25f; // sometimes line is too thick to view the char fine and not follow the GDI's behavior
			}
			// Like the basic pen, a null style still yields a pen in the slot, but a transparent
			// one.
			bool isNullPen = (m_extPen.Style & GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleMask) == GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleNull;
			Pen pen = new Pen(isNullPen ? System.Drawing.Color.Transparent : ColorConverter.FromWin32(m_extPen.Color), width);
			pen.DashStyle = ExtCreatePenRecord.ConvertStyle(m_extPen.Style);
			renderDevice.HandleTable[this.m_handle] = pen;
		}

		/// <summary>
		/// Same mapping as the basic pen record: four dashed styles, and solid for every other
		/// masked value.
		/// </summary>
		private static DashStyle ConvertStyle(GrapeCity.Documents.Metafile.Tools.Win32PenStyles style)
		{
			switch (style & GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleMask)
			{
				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleDash:
					return DashStyle.Dash;

				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleDashDot:
					return DashStyle.DashDot;

				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleDashDotDot:
					return DashStyle.DashDotDot;

				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleDot:
					return DashStyle.Dot;

				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleInsideFrame:
					return DashStyle.Solid; // no corresponding setting

				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleNull:
					return DashStyle.Solid;

				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.TypeCosmetic:
					return DashStyle.Solid; // no corresponding setting

				case GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleUserStyle:
					return DashStyle.Solid;

				default:
					return DashStyle.Solid;
			}
		}

		/// <summary>
		/// The style shown is the mapped dash style, not the raw Win32 style bits.
		/// </summary>
		public override String ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} Color:{1} Width:{2} Style:{3}",
				RecordType, ColorConverter.FromWin32(this.m_extPen.Color).ToString(), this.m_extPen.Width, ConvertStyle(this.m_extPen.Style));
		}
	}
}
