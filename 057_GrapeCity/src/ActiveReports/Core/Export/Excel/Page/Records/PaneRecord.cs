/*
 * Writes and reads a sheet view's pane layout: split position, first visible row and column of the
 * second panes, and the active pane, in a 10-byte body.
 */
using System.IO;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for PaneRecord.
	/// </summary>
	internal class PaneRecord:BiffRecord2
	{
		public PaneRecord():base(RecordId.PaneRecord)
		{
		}

        #region Read & Write

        public override void Write(RecordManager manager, RecordContext context)
        {
            BinaryWriter bw = manager.BinaryWriter;

            SheetPaneContext s = (SheetPaneContext)context;
            bw.Write(this.Id);
            bw.Write((short) 10);// data length

            // Write selects the view by the context's Index. Read always fills the last view in
            // Shapes2, so that view must exist before its pane record is read.
            SheetViewSettings view = s.Sheet.Shapes2[s.Index];

            SheetPane pd = view.PaneData;

            // When panes are not frozen the first two fields carry X and Y. When they are frozen,
            // the left column and top row are written in their place.
            if (!view.FreezePanes) 
            {
                bw.Write((ushort)pd.X);
                bw.Write((ushort)pd.Y);
            }
            else 
            {
                bw.Write((ushort)pd.LeftVisibleColumnInRightPane);
                bw.Write((ushort)pd.TopVisibleRowInBottomPane);
            }
            bw.Write((ushort)pd.TopVisibleRowInBottomPane);
            bw.Write((ushort)pd.LeftVisibleColumnInRightPane);
            bw.Write((short)pd.ActivePane);
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;
            SheetContext xlsheet = (SheetContext)context;
            SheetViewSettings pd = xlsheet.Sheet.Shapes2[xlsheet.Sheet.Shapes2.Count - 1];
            br.ReadInt16(); // reserved
            // Read stores the first two fields in X and Y whatever the view's FreezePanes setting
            // is.
            pd.PaneData.X = br.ReadUInt16();
            pd.PaneData.Y = br.ReadUInt16();
            pd.PaneData.TopVisibleRowInBottomPane = br.ReadUInt16();
            pd.PaneData.LeftVisibleColumnInRightPane = br.ReadUInt16();
            pd.PaneData.ActivePane = (ActivePane)br.ReadInt16();
        }

        #endregion
	}
}
