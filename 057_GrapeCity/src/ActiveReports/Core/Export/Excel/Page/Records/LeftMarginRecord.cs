/*
 * Writes and reads the sheet's left page margin as an eight-byte double after the record id and
 * length.
 */
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for LeftMarginRecord.
	/// </summary>
	internal class LeftMarginRecord : BiffRecord2
	{
		public LeftMarginRecord():base(RecordId.LeftMarginRecord)
		{
		}
		
        #region Read & Write

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;
            SheetContext xlsheet = (SheetContext)context;

            br.ReadInt16(); // reserved
            xlsheet.Sheet.PageSetup.LeftMargin = br.ReadDouble();
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            manager.BinaryWriter.Write(this.Id);
            manager.BinaryWriter.Write((short) 8);// data length
            // BinaryWriter emits the double in little-endian IEEE form, the form ReadDouble parses
            // in Read.
            manager.BinaryWriter.Write(((SheetContext)context).Sheet.PageSetup.LeftMargin);
        }

        #endregion
	}
}
