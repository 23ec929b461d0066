using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgArea3d and ptgAreaErr3d: EXTERNSHEET index, then the range as in ptgArea.
    /// </summary>
    internal class Area3dTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            Area3dToken area = new Area3dToken(id);
            area.SheetIndex = reader.ReadUInt16();
            if (info.Workbook != null)
                area.ExternalSheet = info.Workbook.Context.GetExternalSheet(area.SheetIndex);
            area.ReadArea(reader);
            return area;
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            Area3dToken area = (Area3dToken)token;
            writer.Write(SheetIndexOf(area.ExternalSheet, area.SheetIndex));
            area.WriteArea(writer);
        }
    }
}
