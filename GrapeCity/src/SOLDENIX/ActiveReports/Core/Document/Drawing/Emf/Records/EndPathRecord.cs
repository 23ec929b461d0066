/*
 * Carries no payload; reading only checks the record type, and rendering asks the device to end
 * the path it is currently recording.
 */
using System;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class EndPathRecord : EmfRecord
	{
		public EndPathRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.EndPath)
				throw new ArgumentException("Invalid record type.", "recordType");
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			renderDevice.EndPath();
		}
	}
}
