/*
 * Parses a basic pen record (handle plus LogPen) and on render stores a pen of the record's color
 * and width in the handle table at that handle. A null-style pen still occupies the slot but is
 * transparent, so drawing with it leaves no mark. Callers can also read the handle and LogPen, or
 * build a pen directly through CreateNetPen, without touching the table.
 */
using System;
using System.IO;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class CreatePenRecord : EmfRecord
	{
		private readonly int m_handle;
		private readonly LogPen m_logPen;

		public CreatePenRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.CreatePen)
				throw new ArgumentException("Invalid record type.", "recordType");

			this.m_handle = reader.ReadInt32();
			this.m_logPen = LogPen.Read(reader);
		}

		public int PenIndex
		{
			get
			{
				return m_handle;
			}
		}

		public LogPen LogPen
		{
			get
			{
				return m_logPen;
			}
		}

		/// <summary>
		/// Delegates to LogPen and does not store the result in the handle table, unlike Render.
		/// </summary>
		public Pen CreateNetPen()
		{
			return m_logPen.CreateNetPen();
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			// Masking with StyleMask isolates the line style from the other flag bits before
			// comparing it with the null style.
			bool isNullPen = (m_logPen.Style & GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleMask) == GrapeCity.Documents.Metafile.Tools.Win32PenStyles.StyleNull;
			// The width is WidthX taken as-is; no minimum-width adjustment is applied here, unlike
			// the extended pen record.
			Pen pen = new Pen(isNullPen ? System.Drawing.Color.Transparent : ColorConverter.FromWin32(m_logPen.Color), (float)m_logPen.WidthX);
			pen.DashStyle = CreatePenRecord.ConvertStyle(m_logPen.Style);
			renderDevice.HandleTable[this.m_handle] = pen;
		}

		/// <summary>
		/// Only dash, dash-dot, dash-dot-dot and dot map to dashed lines; every other masked value,
		/// listed or not, yields a solid line.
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

		public override String ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} Pen:[{1}]", this.RecordType, this.m_handle);
		}
	}
}
