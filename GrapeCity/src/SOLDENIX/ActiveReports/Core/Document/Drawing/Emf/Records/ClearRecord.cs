/*
 * Parses an EMF+ clear record and, when rendered, fills the drawing surface with the stored color.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class ClearRecord : EmfPlusRecordBase
	{
		#region private fields

		private readonly Color color;

		#endregion private fields

		public ClearRecord(BinaryReader reader, EmfPlusRecordType recordType, ushort recordFlags, uint recordSize)
			: base(recordType, recordFlags, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfPlusRecordType.EmfPlusClear)
				throw new ArgumentOutOfRangeException("recordType");

			// skip Reserved
			reader.ReadInt32();
			int rawColor = reader.ReadInt32();
			// Color.FromArgb(int) takes alpha from the top byte, so 0x80FF0000 gives
			// half-transparent red.
			color = Color.FromArgb(rawColor);
		}

		public override void Render(IGraphicsContext device)
		{
			// Fills from the origin to device.Size, not to a clip or frame rectangle, so the fill
			// covers everything within that size.
			device.FillRectangle(new Rectangle(0, 0, device.Size.Width, device.Size.Height), color);
		}

		public override string ToString()
		{
			// Reports RecordSize - 8 as the payload size, so RecordSize 16 prints 8.
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1}) PaintColor:[{2}]",
				RecordType, RecordSize - 8, color);
		}
	}
}
