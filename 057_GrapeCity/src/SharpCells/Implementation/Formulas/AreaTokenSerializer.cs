using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgArea, ptgAreaErr and ptgAreaN: first row, last row, first column word, last column word.
    /// </summary>
    internal class AreaTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            AreaToken area = new AreaToken(id);
            area.ReadArea(reader);
            return area;
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            writer.Write((byte)token.Id);
            ((AreaToken)token).WriteArea(writer);
        }
    }
}
