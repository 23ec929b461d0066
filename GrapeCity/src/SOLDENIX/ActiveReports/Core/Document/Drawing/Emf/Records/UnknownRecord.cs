/*
 * Catches EMF+ record types that have no dedicated parser and reads their payload as raw bytes, so
 * the stream stays positioned for the next record. It draws nothing.
 */
using System.IO;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class UnknownRecord : EmfPlusRecordBase
	{
		#region private fields

		private readonly byte[] data;

		#endregion private fields

		/// <summary>
		/// Reads RecordSize - 8 bytes, so RecordSize 40 stores 32.
		/// </summary>
		public UnknownRecord(BinaryReader reader, EmfPlusRecordType recordType, ushort recordFlags, uint recordSize)
			: base(recordType, recordFlags, recordSize, reader.BaseStream.Position)
		{
			// Other record types not supported now
			if (RecordSize - 8 > 0)
				data = reader.ReadBytes((int)RecordSize - 8);
		}

		/// <summary>
		/// Data
		/// </summary>
		public byte[] Data
		{
			get { return data; }
		}

		public override void Render(IGraphicsContext renderDevice)
		{
		}
	}
}
