using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgAttr: a type byte and a data word. A space attribute becomes a SpaceToken, put on
    /// the context's stack for the next token; IF becomes an IfToken whose false branch starts the
    /// data word's distance past the attribute; CHOOSE becomes an ArrayToken with the absolute
    /// positions of its jump table; anything else is kept as an AttributeToken. (IF, CHOOSE and
    /// spaces are written by the formula serializer itself.)
    /// </summary>
    internal class AttributeTokenSerializer : FormulaTokenSerializer
    {
        private const byte AttrIf = 0x02;
        private const byte AttrChoose = 0x04;
        private const byte AttrSpace = 0x40;

        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            byte attribute = reader.ReadByte();
            if ((attribute & AttrSpace) != 0)
            {
                SpaceToken.SpaceType type = (SpaceToken.SpaceType)reader.ReadByte();
                SpaceToken space = new SpaceToken(id, type, reader.ReadByte());
                info.SpaceTokensStack.Push(space);
                return space;
            }
            ushort data = reader.ReadUInt16();
            if ((attribute & AttrIf) != 0)
            {
                IfToken token = new IfToken(id);
                token.FalsePosition = reader.BaseStream.Position + data;
                return token;
            }
            if ((attribute & AttrChoose) != 0)
            {
                long start = reader.BaseStream.Position;
                long[] positions = new long[data + 1];
                for (int i = 0; i < positions.Length; i++)
                    positions[i] = start + reader.ReadUInt16();
                return new ArrayToken(id, positions);
            }
            return new AttributeToken(id, attribute, data);
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            AttributeToken attribute = (AttributeToken)token;
            writer.Write((byte)token.Id);
            writer.Write(attribute.Attribute);
            writer.Write(attribute.Data);
        }
    }
}
