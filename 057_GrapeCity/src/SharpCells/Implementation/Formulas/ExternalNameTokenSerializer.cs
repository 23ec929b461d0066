using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgNameX: EXTERNSHEET index, 1-based name index, two unused bytes.
    /// </summary>
    internal class ExternalNameTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            ushort sheetIndex = reader.ReadUInt16();
            ushort nameIndex = reader.ReadUInt16();
            reader.ReadUInt16();
            return new ExternalNameToken(id, sheetIndex, nameIndex);
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            ExternalNameToken name = (ExternalNameToken)token;
            writer.Write(name.SheetIndex);
            writer.Write(name.NameIndex);
            writer.Write((ushort)0);
        }
    }
}
