using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgName: the 1-based NAME index, then two unused bytes.
    /// </summary>
    internal class NameTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            ushort nameIndex = reader.ReadUInt16();
            reader.ReadUInt16();
            return new NameToken(id, nameIndex);
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            writer.Write(((NameToken)token).NameIndex);
            writer.Write((ushort)0);
        }
    }
}
