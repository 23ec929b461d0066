using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller WorkbookWriter.WriteSst: the EXTSST record after the SST. It is only a
	/// lookup aid for readers; the SST writer keeps no bucket positions, so the record names the
	/// usual eight strings a bucket and lists no buckets. Reading skips it.
	/// </summary>
	internal class SstIndexRecord : BiffRecord2
	{
		private const short StringsPerBucket = 8;

		public SstIndexRecord()
			: base(RecordId.ExtSst)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write(Id);
			writer.Write((short)2);
			writer.Write(StringsPerBucket);
		}
	}
}
