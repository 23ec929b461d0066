/*
 * Writes and reads defined names as Name records. On write, a name of the form "Sheet!Name" is
 * split, and the part after '!' becomes the name text. The sheet part is looked up with
 * GetSheetByNames, and its Index is written twice. On read, a nonzero sheet field selects
 * Sheets[ind - 1], whose name and '!' are put back in front. The formula goes through
 * FormulaSerializer, and its byte length is patched in afterwards.
 */
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class NameRecord : BiffRecord2
	{
        public NameRecord() : base(RecordId.Name)
		{
		}
		
		public override void Write(RecordManager manager, RecordContext context)
		{
			IndexedWorkbookContext workbookContext = (IndexedWorkbookContext) context;
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			
			writer.Write(Id);
			OffsetPatcher sizeRecorder = new OffsetPatcher(writer.BaseStream.Position);
			writer.Write((ushort) 0);
			
			// Name options
			DefinedName3 name = (DefinedName3) workbookContext.Workbook.Names.GetByIndex(workbookContext.Index);
			ushort options = (ushort) 0;
			writer.Write(options);
			writer.Write((byte) 0); // keyboard shortcut
			
			// IndexOf returns -1 when there is no '!', so refer is then the whole name.
			// "Sheet1!Total" gives refer "Total" and worksheet "Sheet1".
			string refer = name.TheName.Substring(name.TheName.IndexOf('!') + 1);
			string worksheet = string.Empty;
			if (name.TheName != refer)
			{
				worksheet = name.TheName.Substring(0, name.TheName.IndexOf('!'));
			}
			
			// The name length is stored as a single byte holding the character count.
			writer.Write((byte) refer.Length);
			
			// This marks the formula length field. CountPosition is set just before the formula is
			// written, so the patched value is the formula's byte length.
			CountOffsetPatcher tmpSize = new CountOffsetPatcher(writer.BaseStream.Position);
			writer.Write((ushort) 0);
			if (worksheet.Length > 0)
			{
				// The index is written into both sheet fields. Read discards the first one and
				// uses the second as ind.
				ushort index = (ushort)workbookContext.Workbook.GetSheetByNames(worksheet).Index;
				writer.Write(index);
				writer.Write(index);
			}
			else
			{
				writer.Write(0U);
			}
			// Four zero length bytes follow; they match the four trailing string lengths Read
			// checks.
			writer.Write((byte)0);
			writer.Write((byte)0);
			writer.Write((byte)0);
			writer.Write((byte)0);

			// This flag byte is the option that ReadUnicodeStringChars receives when the name is
			// read back.
			writer.Write((byte) 0x01);
			BiffStringHelper.WriteUnicodeStringChars(writer, refer);
			
			FormulaSerializer formulaContext = new FormulaSerializer();
			tmpSize.CountPosition = writer.BaseStream.Position;
			
			formulaContext.Write(manager, name.Formula);

			tmpSize.WriteInt16(writer);
			
			sizeRecorder.WriteInt16(writer);
		}
		
		public override void Read(RecordManager manager, RecordContext context)
		{
			WorkbookContext workbookContext = (WorkbookContext) context;
			System.IO.BinaryReader reader = manager.BinaryReader;
			// Skips the size and the options, then the keyboard shortcut byte.
			reader.ReadUInt16();
			reader.ReadUInt16();
			reader.ReadByte();
			byte nameLenght = reader.ReadByte();
			ushort formulaLength = reader.ReadUInt16();
			reader.ReadUInt16(); // unusedA
			ushort ind = reader.ReadUInt16();
			byte formulaLen = reader.ReadByte();
			byte descLen = reader.ReadByte();
			byte helpLen = reader.ReadByte();
			byte statLen = reader.ReadByte();
			string name = string.Empty;
			if (nameLenght > 0)
			{
				name = BiffStringHelper.ReadUnicodeStringChars(reader, nameLenght, reader.ReadByte());
			}
			
			FormulaSerializer formulaContext = new FormulaSerializer();
			Formula2 range;
			range = formulaContext.Read(manager, workbookContext.Workbook, formulaLength, formulaLength, false);
			// The trailing strings are read only to advance the stream and are then discarded.
			if (formulaLen > 0)
			{
				BiffStringHelper.ReadUnicodeStringChars(reader, formulaLen, reader.ReadByte());
			}
			if (descLen > 0)
			{
				BiffStringHelper.ReadUnicodeStringChars(reader, descLen, reader.ReadByte());
			}
			if (helpLen > 0)
			{
				BiffStringHelper.ReadUnicodeStringChars(reader, helpLen, reader.ReadByte());
			}
			if (statLen > 0)
			{
				BiffStringHelper.ReadUnicodeStringChars(reader, statLen, reader.ReadByte());
			}
			
			// ind 0 means the name is not tied to a sheet and keeps no prefix.
			if (ind > 0)
			{
				name = workbookContext.Workbook.Sheets[ind - 1].Name + "!" + name;
			}

			DefinedName3 cname = new DefinedName3(workbookContext.Workbook.Names);
			cname.TheName = name;
			cname.Formula = range;
			
			workbookContext.Workbook.Names.Add(name, cname);
		}
	}
}
