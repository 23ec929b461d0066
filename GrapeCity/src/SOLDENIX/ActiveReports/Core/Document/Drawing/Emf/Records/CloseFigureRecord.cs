using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Closes the open figure of the current path.
	/// </summary>
	internal sealed class CloseFigureRecord : EmfRecord
	{
		public CloseFigureRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.CloseFigure)
				throw new ArgumentException("Invalid record type.", "recordType");
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			renderDevice.CloseFigure();
		}
	}
}
