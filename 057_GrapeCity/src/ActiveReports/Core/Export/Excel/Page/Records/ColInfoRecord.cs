namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;

    internal class ColInfoRecord : BiffRecordProcessor
    {
        public ColInfoRecord()
            : base(GrapeCity.SharpCells.Implementation.Biff.RecordId.ColInfo)
        {
        }

        public override void Process(BiffContext context)
        {
            BinaryReader biffReader = context.Input;

            ushort ignoreLength = biffReader.ReadUInt16();
            ushort firstColumn = biffReader.ReadUInt16();
            ushort lastColumn = biffReader.ReadUInt16();
            ushort width = biffReader.ReadUInt16(); // Width of the columns in 1/256 of the width of zero character, using default standard font
            ushort xf = biffReader.ReadUInt16(); // XF index of the other columns
            ushort grbit = biffReader.ReadUInt16(); // Option

            biffReader.ReadBytes(ignoreLength - 10);

            for (int column = firstColumn; column < System.Math.Min(lastColumn + 1, 0xFF); column++)
            {
                ((Worksheet2) context.CurrentSheet).ColumnInfos.Add(column, new ColumnInfo(column, width, xf, grbit, false));
            }
        }
    }
}
