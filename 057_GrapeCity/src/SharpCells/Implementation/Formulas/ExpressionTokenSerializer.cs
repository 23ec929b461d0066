using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgExp / ptgTbl: row and column of the shared formula's or table's first cell.
    /// </summary>
    internal class ExpressionTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            int row = reader.ReadUInt16();
            int column = reader.ReadUInt16();
            return new ExpressionToken(id, row, column);
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            ExpressionToken expression = (ExpressionToken)token;
            writer.Write((ushort)expression.Row);
            writer.Write((ushort)expression.Column);
        }
    }
}
