using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Sets the background colour (EMR_SETBKCOLOR: a COLORREF).
	/// </summary>
	internal sealed class SetBkColorRecord : EmfRecord
	{
		private readonly int color;

		public SetBkColorRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.SetBKColor)
				throw new ArgumentException("Invalid record type.", "recordType");
			color = reader.ReadInt32();
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			renderDevice.BackColor = ColorConverter.FromWin32(color);
		}
	}
}
