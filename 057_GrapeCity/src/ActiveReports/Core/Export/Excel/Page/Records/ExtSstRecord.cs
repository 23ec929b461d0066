/*
 * Reads an ExtSst record whole and keeps it on the context instead of writing it out; any later
 * ExtSst record replaces it.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class ExtSstRecord : BiffRecordProcessor
    {
        public ExtSstRecord()
            : base(GrapeCity.SharpCells.Implementation.Biff.RecordId.ExtSst)
        {
        }

        public override void Process(BiffContext context)
        {
            context.ExtSst = new BiffRecord((short) this.rId, context.Input.ReadBytes(context.Input.ReadInt16()));
        }
    }
}
