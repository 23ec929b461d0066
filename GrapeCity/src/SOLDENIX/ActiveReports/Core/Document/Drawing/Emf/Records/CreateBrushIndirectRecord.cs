/*
 * Parses a record that creates a brush from a handle index plus three 32-bit brush fields, and on
 * render turns those fields into a drawing brush stored in the device's handle table at that
 * index. Solid styles give a solid brush of the record color, and hatched styles give a hatch
 * brush with a transparent background. The null style gives a transparent solid brush, and every
 * other style becomes opaque black. Other records, such as the region fill, read the brush back
 * from the table by the same index.
 */
using System;
using System.IO;
using System.Globalization;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Metafile.Emf;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class CreateBrushIndirectRecord : EmfRecord
	{
		/// <summary>
		/// Slot in the device handle table; the constructor does no range check, so an out-of-range
		/// value surfaces only when Render indexes the table.
		/// </summary>
		private readonly int m_handle;
		private readonly LogBrush m_brush;

		public CreateBrushIndirectRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.CreateBrushIndirect)
				throw new ArgumentException("Invalid record type.", "recordType");

			// The handle comes first, followed by the style, color and hatch fields that
			// LogBrush.Read consumes in that fixed order (16 bytes in all).
			this.m_handle = reader.ReadInt32();
			this.m_brush = LogBrush.Read(reader);
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			Brush brush;
			switch (this.m_brush.lbStyle)
			{
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.Solid:
					brush = new SolidBrush(ColorConverter.FromWin32(this.m_brush.lbColor));
					break;

				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.Hatched:
					{
						HatchStyle hs;
						switch (this.m_brush.lbHatch)
						{
							case GrapeCity.Documents.Metafile.Tools.Win32HatchStyle.BDiagonal:
								hs = HatchStyle.BackwardDiagonal;
								break;

							case GrapeCity.Documents.Metafile.Tools.Win32HatchStyle.Cross:
								hs = HatchStyle.Cross;
								break;

							case GrapeCity.Documents.Metafile.Tools.Win32HatchStyle.DiagCross:
								hs = HatchStyle.DiagonalCross;
								break;

							case GrapeCity.Documents.Metafile.Tools.Win32HatchStyle.FDiagonal:
								hs = HatchStyle.ForwardDiagonal;
								break;

							case GrapeCity.Documents.Metafile.Tools.Win32HatchStyle.Horizontal:
								hs = HatchStyle.Horizontal;
								break;

							case GrapeCity.Documents.Metafile.Tools.Win32HatchStyle.Vertical:
								hs = HatchStyle.Vertical;
								break;

							// Any hatch code outside the six known ones is drawn as horizontal
							// lines rather than failing.
							default:
								hs = HatchStyle.Horizontal;
								break;
						}
						// The transparent background means only the hatch lines cover what is
						// already drawn; the hatch color is the record's Win32 color converted to
						// a drawing color.
						brush = new HatchBrush(hs) { ForeColor = ColorConverter.FromWin32(this.m_brush.lbColor), BackColor = Color.Transparent };
						break;
					}
				// Pattern, indexed and DIB-based styles carry no usable pattern in this record, so
				// they are all rendered as solid black.
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.Pattern:
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.Indexed:
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.DibPattern:
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.DibPatternPt:
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.Pattern8x8:
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.DibPattern8x8:
				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.MonoPattern:
					brush = new SolidBrush(Color.Black);
					break;

				case GrapeCity.Documents.Metafile.Tools.Win32BrushStyle.Null:
					brush = new SolidBrush(Color.Transparent);
					break;

				default:
					brush = new SolidBrush(Color.Black);
					break;
			}
			// Assigning replaces whatever object was already in the slot without disposing it.
			renderDevice.HandleTable[this.m_handle] = brush;
		}

		public override String ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{0} Brush:{1}", this.RecordType, this.m_handle);
		}

		/// <summary>
		/// Mirrors the three 32-bit brush fields; lbColor holds a raw Win32 color value that is
		/// converted only when a brush or a debug string is built.
		/// </summary>
		private struct LogBrush
		{
			public GrapeCity.Documents.Metafile.Tools.Win32BrushStyle lbStyle;
			public int lbColor;
			public GrapeCity.Documents.Metafile.Tools.Win32HatchStyle lbHatch;

			public static LogBrush Read(BinaryReader reader)
			{
				return new LogBrush
				{
					lbStyle = (GrapeCity.Documents.Metafile.Tools.Win32BrushStyle)reader.ReadInt32(),
					lbColor = reader.ReadInt32(),
					lbHatch = (GrapeCity.Documents.Metafile.Tools.Win32HatchStyle)reader.ReadInt32()
				};
			}

			/// <summary>
			/// Debug text showing style, converted color and hatch, formatted with the invariant
			/// culture.
			/// </summary>
			public override String ToString()
			{
				return String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}",
					this.lbStyle.ToString(), ColorConverter.FromWin32(this.lbColor).ToString(), this.lbHatch.ToString());
			}
		}
	}
}
