using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller BiffWorkbookWriter.WriteExternalData: an EXTERNNAME record, a name of a
	/// SUPBOOK (IndexedWorkbookContext.Index is the book, Index2 the name). Its formula is the name's
	/// stored formula, or #REF! when it has none, as for add-in functions. Reading adds the name to the
	/// last SUPBOOK read.
	/// </summary>
	internal class ExternNameRecord : BiffRecord2
	{
		private static readonly byte[] RefError = { 0x1C, 0x17 };

		public ExternNameRecord()
			: base(RecordId.ExternName)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			IndexedWorkbookContext indexed = (IndexedWorkbookContext)context;
			ExternalBookTable table = (ExternalBookTable)indexed.ExternalData;
			ExternalBookTable.ExternalBook book = (ExternalBookTable.ExternalBook)table.SupBooks[indexed.Index];
			ExternalName name = (ExternalName)book.ExternNames[indexed.Index2];
			byte[] formula = name.Formula != null ? name.Formula.Data : RefError;
			int formulaLength = name.Formula != null ? name.Formula.FormulaLength : RefError.Length;
			string text = name.Name ?? string.Empty;

			BinaryWriter writer = manager.BinaryWriter;
			writer.Write(Id);
			writer.Write((short)(6 + 2 + 2 * text.Length + 2 + formula.Length));
			writer.Write((short)0);
			writer.Write(0);
			writer.Write((byte)text.Length);
			writer.Write((byte)1);
			BiffStringHelper.WriteUnicodeStringChars(writer, text);
			writer.Write((ushort)formulaLength);
			writer.Write(formula);
		}

		public override void Read(RecordManager manager, RecordContext context)
		{
			BinaryReader reader = manager.BinaryReader;
			int length = reader.ReadUInt16();
			long end = reader.BaseStream.Position + length;
			ExternalBookTable table = ((WorkbookContext)context).ExternalData as ExternalBookTable;
			if (table == null || table.SupBooks.Count == 0)
			{
				reader.BaseStream.Position = end;
				return;
			}
			reader.ReadUInt16();
			reader.ReadInt32();
			string text = BiffStringHelper.ReadN1UnicodeString(reader);
			ExternalName name = new ExternalName(null);
			name.Name = text;
			int remaining = (int)(end - reader.BaseStream.Position);
			if (remaining >= 2)
			{
				int formulaLength = reader.ReadUInt16();
				byte[] formula = reader.ReadBytes(remaining - 2);
				name.Formula = new FormulaData(8, formulaLength, formula);
			}
			ExternalBookTable.ExternalBook book = (ExternalBookTable.ExternalBook)table.SupBooks[table.SupBooks.Count - 1];
			name.BiffIndex = book.ExternNames.Count + 1;
			book.ExternNames.Add(name);
			reader.BaseStream.Position = end;
		}
	}
}
