using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgInt: an unsigned 16-bit integer.
    /// </summary>
    internal class IntegerTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            return new IntegerToken(id, reader.ReadUInt16());
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            writer.Write(((IntegerToken)token).Value);
        }
    }
}
