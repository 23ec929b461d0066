using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// Reads and writes the tokens of one kind of BIFF8 formula token (after the id byte when
    /// reading; including the id byte when writing). Written from its callers: the formula
    /// serializer gets one per token id from the record manager.
    /// </summary>
    internal abstract class FormulaTokenSerializer
    {
        public abstract FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id);

        public abstract void Write(RecordManager context, FormulaWriteContext info, FormulaToken token);

        /// <summary>
        /// The EXTERNSHEET index to write for a 3-D token: its external sheet's current index,
        /// else the index it was read with.
        /// </summary>
        protected static ushort SheetIndexOf(ExternalSheet sheet, ushort readIndex)
        {
            if (sheet != null && sheet.BiffIndex >= 0)
                return (ushort)sheet.BiffIndex;
            return readIndex;
        }

        /// <summary>
        /// The token number without its class: ids 0x40-0x7F fold onto 0x20-0x3F the way the
        /// serializer table does (0x44 and 0x64 both give 0x24).
        /// </summary>
        internal static int BaseIdOf(FormulaTokenId id)
        {
            int value = (byte)id;
            if ((value & 0x40) != 0)
                value |= 0x20;
            return value & 0x3F;
        }
    }
}
