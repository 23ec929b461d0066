using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgRef, ptgRefErr and ptgRefN: row word and column word (with the relative bits).
    /// </summary>
    internal class ReferenceTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            ReferenceToken reference = new ReferenceToken(id);
            reference.ReadCell(reader);
            return reference;
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            ((ReferenceToken)token).WriteCell(writer);
        }
    }
}
