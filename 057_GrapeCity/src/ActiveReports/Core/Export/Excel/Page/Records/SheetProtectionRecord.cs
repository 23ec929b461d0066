/*
 * Stores a worksheet's sheetCode as one 16-bit value under the password record id, after a fixed
 * length of 2.
 */
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for SheetProtectionRecord.
	/// </summary>
	internal class SheetProtectionRecord: BiffRecord2
	{
		public SheetProtectionRecord():base(RecordId.PasswordRecord)
		{
		}
		
        #region Write & Read

        public override void Write(RecordManager manager, RecordContext context)
        {
            BinaryWriter bw = manager.BinaryWriter;
            bw.Write(this.Id);
            bw.Write((short) 2);// data length
            ushort flag = (ushort)0;

            // Contexts other than WorksheetContext write 0.
            if(context is WorksheetContext)
                flag = ((WorksheetContext)context).Worksheet.sheetCode;

            bw.Write(flag);
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;
            br.ReadUInt16();// data length
            ushort flag = br.ReadUInt16();
            // The value is always consumed but stored only when the context is a WorksheetContext.
            if(context is WorksheetContext)
                ((WorksheetContext)context).Worksheet.sheetCode = flag;
        }

        #endregion
	}
}
