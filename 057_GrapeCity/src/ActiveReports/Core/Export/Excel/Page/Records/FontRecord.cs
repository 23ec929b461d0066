/*
 * Adds each Font record to the context's font list and copies it unchanged to the output.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;

    internal class FontRecord : BiffRecordProcessor
    {
        public FontRecord()
            : base(GrapeCity.SharpCells.Implementation.Biff.RecordId.Font)
        {
        }

        public override void Process(BiffContext context)
        {
            // 1 record, max size 8228
            BinaryReader data = context.Input;
            BinaryWriter outPut = context.Output;

            ushort length = data.ReadUInt16(); // record length
            byte[] content = data.ReadBytes(length);

            context.Fonts.Add(new FontInfo(content));

            // The fourth font is added twice so that later fonts sit one index further on,
            // matching BIFF font indexes, which skip 4. For example, the fifth font record lands
            // at index 5.
            if(context.Fonts.Count == 4)
            {
                context.Fonts.Add(new FontInfo(content));
            }

            outPut.Write((ushort)(short)this.Id); // Record Id
            outPut.Write(length); // record length
            outPut.Write(content);
        }
    }
}
