using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgFuncVar: the argument count byte, then the 16-bit function index.
    /// </summary>
    internal class VariableFunctionTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            byte argumentCount = reader.ReadByte();
            return new VariableFunctionToken(id, argumentCount, reader.ReadUInt16());
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            VariableFunctionToken function = (VariableFunctionToken)token;
            writer.Write(function.ArgumentCount);
            writer.Write(function.FunctionIndex);
        }
    }
}
