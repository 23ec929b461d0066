/*
 * Stores whether the sheet prints centred horizontally, as a two-byte flag after the record
 * length.
 */
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for HorizontalCenterRecord.
	/// </summary>
	internal class HorizontalCenterRecord: BiffRecord2
	{
		public HorizontalCenterRecord(): base(RecordId.HCenterRecord)
		{
		}

        #region Read & Write

        public override void Read(RecordManager manager, RecordContext context)
        {
            SheetContext xlsheet = (SheetContext)context;
            BinaryReader br = manager.BinaryReader;
            PageSetup setup = xlsheet.Sheet.PageSetup;

            br.ReadInt16(); // reserved
            // Any nonzero value counts as centred.
            if(br.ReadInt16() != 0)
                setup.CenterHorizontally = true;
            else
                setup.CenterHorizontally = false;
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            BinaryWriter bw = manager.BinaryWriter;
            PageSetup setup = ((SheetContext)context).Sheet.PageSetup;

            bw.Write(this.Id);
            bw.Write((short) 2);
            // Writes 1 for centred and 0 otherwise.
            bw.Write(setup.CenterHorizontally ? (short)1 : (short)0);
        }

        #endregion
	}
}
