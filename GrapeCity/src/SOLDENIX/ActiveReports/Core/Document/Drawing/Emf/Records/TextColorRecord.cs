/*
 * Parses an EMF set-text-color record, converting its 32-bit color value once at load time. When
 * rendered, it sets the graphics context's text color.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class TextColorRecord : EmfRecord
	{
		#region private fields

		private readonly Color textColor;

		#endregion private fields

		public TextColorRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.SetTextColor)
				throw new ArgumentException("Invalid record type.", "recordType");

			int rawColor = reader.ReadInt32();
			// The conversion happens in the constructor, so Render only assigns the stored Color
			// and repeated renders do no extra work.
			textColor = ColorConverter.FromWin32(rawColor);
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			renderDevice.TextColor = textColor;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} Color:{1}",
				RecordType, textColor);
		}
	}
}
