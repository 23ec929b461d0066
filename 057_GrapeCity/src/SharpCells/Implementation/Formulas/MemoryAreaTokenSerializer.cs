using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgMemArea (four unused bytes, then the size word; its rectangle list - a count word
    /// and 8 bytes a rectangle - comes after the formula's tokens), ptgMemFunc and ptgMemAreaN
    /// (only the size word).
    /// </summary>
    internal class MemoryAreaTokenSerializer : FormulaTokenSerializer
    {
        private const int MemArea = 0x26;

        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            if (BaseIdOf(id) != MemArea)
                return new MemoryAreaToken(id, reader.ReadUInt16());

            reader.ReadUInt32();
            MemoryAreaToken token = new MemoryAreaToken(id, reader.ReadUInt16());
            long position = reader.BaseStream.Position;
            reader.BaseStream.Position = info.LastPostDataPosition;
            int count = reader.ReadUInt16();
            token.Rectangles = reader.ReadBytes(count * 8);
            info.LastPostDataPosition = reader.BaseStream.Position;
            reader.BaseStream.Position = position;
            return token;
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            MemoryAreaToken memory = (MemoryAreaToken)token;
            writer.Write((byte)token.Id);
            if (BaseIdOf(token.Id) == MemArea)
            {
                writer.Write(0u);
                byte[] rectangles = memory.Rectangles ?? new byte[0];
                BinaryWriter post = new BinaryWriter(info.PostData);
                post.Write((ushort)(rectangles.Length / 8));
                post.Write(rectangles);
                post.Flush();
            }
            writer.Write(memory.Size);
        }
    }
}
