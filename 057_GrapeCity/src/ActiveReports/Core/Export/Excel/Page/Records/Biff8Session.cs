/*
 * Supplies the BIFF8 settings for a RecordManager over a stream: it passes a new
 * BiffRecordRegistry and the stream to the base, reports version 8, and returns a new
 * FormulaSerializer or ExternalBookTable each time the base asks for one.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation;

    internal class Biff8Session : RecordManager
    {
        public Biff8Session(Stream stream)
            : base(new BiffRecordRegistry(), stream)
        {
        }

        public override int BiffVersion
        {
            get { return 8; }
        }

        internal override FormulaSerializer CreateSheetReader()
        {
            return new FormulaSerializer();
        }

        internal override LinkTableBase CreateExternalBookWriter()
        {
            return new ExternalBookTable();
        }
    }
}
