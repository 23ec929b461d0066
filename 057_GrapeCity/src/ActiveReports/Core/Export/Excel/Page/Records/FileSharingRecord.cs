using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller BiffWorkbookWriter.WriteSecurity: the FILESHARING record - the
	/// read-only-recommended flag, the hash of the write-reservation password (Workbook3.CodePage,
	/// set by Workbook2.SetWriteProtectPassword) and the name of who reserved it (WriteAccess). It is
	/// written only when one of the first two is set. Reading keeps the flag and the hash.
	/// </summary>
	internal class FileSharingRecord : BiffRecord2
	{
		public FileSharingRecord()
			: base(RecordId.FileSharing)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			Workbook3 workbook = ((WorkbookContext)context).Workbook;
			if (!workbook.ReadOnlyRecommended && workbook.CodePage == 0)
			{
				return;
			}
			string user = workbook.WriteAccess ?? string.Empty;
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write(Id);
			writer.Write((short)(4 + 3 + 2 * user.Length));
			writer.Write((short)(workbook.ReadOnlyRecommended ? 1 : 0));
			writer.Write(workbook.CodePage);
			BiffStringHelper.WriteN2UnicodeString(writer, user);
		}

		public override void Read(RecordManager manager, RecordContext context)
		{
			BinaryReader reader = manager.BinaryReader;
			int length = reader.ReadUInt16();
			long end = reader.BaseStream.Position + length;
			((WorkbookContext)context).Workbook.ReadOnlyRecommended = reader.ReadUInt16() != 0;
			reader.BaseStream.Position = end;
		}
	}
}
