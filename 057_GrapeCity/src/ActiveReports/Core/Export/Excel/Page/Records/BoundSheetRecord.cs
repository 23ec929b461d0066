/*
 * Handles a BoundSheet record by noting where its sheet offset will be patched in the output. It
 * then creates an empty chart sheet or worksheet, named and typed from the record, and appends it
 * to the context's sheet list in record order.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class TemplateBoundSheetRecord : BiffRecordProcessor
    {
        public TemplateBoundSheetRecord() : base(RecordId.BoundSheet)
        {
        }

        public override void Process(BiffContext context)
        {
            // The output position plus four, past a two-byte id and a two-byte length, is stored
            // under the zero-based sheet number before the count grows, so the key matches the
            // Index given to the sheet below.
            BinaryReader biffReader = context.Input;

            // writing BoundSheet position
            context.BoundSheetPositions.Add(context.SheetCount, context.Output.BaseStream.Position + 4); // Keep BoundSheetPos.
            context.SheetCount++;

            biffReader.ReadInt16(); // *.grbit
            biffReader.ReadInt32(); // *.lbPlyPos
            BiffSheetVisibility visibility = (BiffSheetVisibility) biffReader.ReadByte(); // *.hidden
            BiffSheetType sheetType = (BiffSheetType) biffReader.ReadByte(); // *.dt
            string sheetName = BiffStringHelper.ReadN2AnsiString(biffReader); // Worksheet Name

            int index = context.SheetCount - 1;

            WorksheetBase sheet = null;
            if (sheetType == BiffSheetType.Chart)
            {
                sheet = new TemplateChartSheet(context);
            }
            else
            {
                sheet = new Worksheet2(context);
            }

            sheet.Name = sheetName;
            sheet.SheetType = sheetType;
            sheet.Visibility = visibility;
            sheet.Index = index;

            context.Sheets.Add(sheet);
        }
    }
}
