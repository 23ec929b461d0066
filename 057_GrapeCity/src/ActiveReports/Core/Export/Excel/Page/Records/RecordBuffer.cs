/*
 * Collects records in one memory stream and reads them back by index. ResetToWrite must run first,
 * because until then the positions list is null. Record i spans positions[i] to positions[i+1].
 * For example, with positions [0, 12, 30], record 1 is 18 bytes read from offset 12.
 */
using System.Collections;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class RecordBuffer
	{
		private MemoryStream stream;
		private BinaryReader reader;
		private BinaryWriter writer;
		private ArrayList positions;

		public RecordBuffer()
		{
		}

		public void AddPosition(long position)
		{
			positions.Add(position);
		}

		public void ResetToWrite()
		{
			stream = new MemoryStream();
			writer = new BinaryWriter(stream);
			positions = new ArrayList();
			positions.Add(0L);
		}

		public byte[] GetRecord(int index)
		{
			reader = new BinaryReader(stream);
			reader.BaseStream.Position = (long)positions[index];

			return reader.ReadBytes((int)((long)positions[index + 1] - (long)positions[index]));
		}

		public BinaryWriter Writer => writer;
	}
}
