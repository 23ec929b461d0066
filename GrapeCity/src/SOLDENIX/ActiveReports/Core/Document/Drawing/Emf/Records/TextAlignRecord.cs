/*
 * Parses an EMF set-text-align record. When rendered, it sets the graphics context's text
 * alignment flags and draws nothing.
 */
using System;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Metafile;
using GrapeCity.Documents.Metafile.Emf;
using GrapeCity.Documents.Metafile.Tools;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class TextAlignRecord : EmfRecord
	{
		#region private fields

		private readonly GdiTextAlign textAlign;

		#endregion private fields

		public TextAlignRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.SetTextAlign)
				throw new ArgumentException("Invalid record type.", "recordType");

			// The 32-bit value is cast directly to GdiTextAlign, so combined or unknown bits are
			// kept as read without validation.
			textAlign = (GdiTextAlign)reader.ReadInt32();
		}

		public override void Render(IGraphicsContext device)
		{
			device.TextAlign = textAlign;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} Align:{1}",
				RecordType, textAlign);
		}
	}
}
