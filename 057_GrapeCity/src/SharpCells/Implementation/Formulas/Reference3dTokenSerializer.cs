using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgRef3d and ptgRefErr3d: EXTERNSHEET index, then the cell as in ptgRef.
    /// </summary>
    internal class Reference3dTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            Reference3dToken reference = new Reference3dToken(id);
            reference.SheetIndex = reader.ReadUInt16();
            if (info.Workbook != null)
                reference.ExternalSheet = info.Workbook.Context.GetExternalSheet(reference.SheetIndex);
            reference.ReadCell(reader);
            return reference;
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            Reference3dToken reference = (Reference3dToken)token;
            writer.Write(SheetIndexOf(reference.ExternalSheet, reference.SheetIndex));
            reference.WriteCell(writer);
        }
    }
}
