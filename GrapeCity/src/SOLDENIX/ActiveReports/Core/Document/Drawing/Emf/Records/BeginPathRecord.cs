using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Opens a path bracket: the drawing records that follow build the current path.
	/// </summary>
	internal sealed class BeginPathRecord : EmfRecord
	{
		public BeginPathRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.BeginPath)
				throw new ArgumentException("Invalid record type.", "recordType");
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			renderDevice.BeginPath();
		}
	}
}
