using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgStr: character count (one byte), option byte (bit 0: UTF-16, else one byte per
    /// character), then the characters.
    /// </summary>
    internal class StringTokenSerializer : FormulaTokenSerializer
    {
        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            return new StringToken(id, ReadString(reader, reader.ReadByte()));
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            string value = ((StringToken)token).Value ?? string.Empty;
            writer.Write((byte)token.Id);
            writer.Write((byte)value.Length);
            WriteCharacters(writer, value);
        }

        /// <summary>The option byte and the characters of a BIFF8 string of the given length.</summary>
        internal static string ReadString(BinaryReader reader, int length)
        {
            byte options = reader.ReadByte();
            if ((options & 0x01) != 0)
                return Encoding.Unicode.GetString(reader.ReadBytes(length * 2));
            byte[] bytes = reader.ReadBytes(length);
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                chars[i] = (char)bytes[i];
            return new string(chars);
        }

        /// <summary>The option byte and the characters: one byte each when all fit, else UTF-16.</summary>
        internal static void WriteCharacters(BinaryWriter writer, string value)
        {
            bool wide = false;
            foreach (char c in value)
            {
                if (c > 0xFF)
                {
                    wide = true;
                    break;
                }
            }
            writer.Write((byte)(wide ? 1 : 0));
            if (wide)
            {
                writer.Write(Encoding.Unicode.GetBytes(value));
            }
            else
            {
                foreach (char c in value)
                    writer.Write((byte)c);
            }
        }
    }
}
