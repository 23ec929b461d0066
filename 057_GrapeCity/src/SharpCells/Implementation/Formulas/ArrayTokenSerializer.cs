using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgArray: seven unused bytes in the token; the array comes after the formula's tokens:
    /// columns - 1 (byte), rows - 1 (word), then each value row by row with a type byte: 0 empty
    /// (8 bytes), 1 number, 2 string (word length, option byte, characters), 4 boolean and 16
    /// error (a byte and 7 unused bytes).
    /// </summary>
    internal class ArrayTokenSerializer : FormulaTokenSerializer
    {
        private const byte EmptyValue = 0x00;
        private const byte NumberValue = 0x01;
        private const byte StringValue = 0x02;
        private const byte BooleanValue = 0x04;
        private const byte ErrorValue = 0x10;

        public override FormulaToken Read(RecordManager context, FormulaWriteContext info, FormulaTokenId id)
        {
            BinaryReader reader = context.BinaryReader;
            reader.ReadBytes(7);
            long position = reader.BaseStream.Position;
            reader.BaseStream.Position = info.LastPostDataPosition;
            int columns = reader.ReadByte() + 1;
            int rows = reader.ReadUInt16() + 1;
            object[,] values = new object[rows, columns];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                    values[row, column] = ReadValue(reader);
            }
            info.LastPostDataPosition = reader.BaseStream.Position;
            reader.BaseStream.Position = position;
            return new ArrayConstantToken(id, values);
        }

        public override void Write(RecordManager context, FormulaWriteContext info, FormulaToken token)
        {
            BinaryWriter writer = context.BinaryWriter;
            object[,] values = ((ArrayConstantToken)token).Values;
            writer.Write((byte)token.Id);
            writer.Write(new byte[7]);

            BinaryWriter post = new BinaryWriter(info.PostData, Encoding.Unicode);
            int rows = values.GetLength(0);
            int columns = values.GetLength(1);
            post.Write((byte)(columns - 1));
            post.Write((ushort)(rows - 1));
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                    WriteValue(post, values[row, column]);
            }
            post.Flush();
        }

        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case NumberValue:
                    return reader.ReadDouble();
                case StringValue:
                    return StringTokenSerializer.ReadString(reader, reader.ReadUInt16());
                case BooleanValue:
                    bool value = reader.ReadByte() != 0;
                    reader.ReadBytes(7);
                    return value;
                case ErrorValue:
                    byte code = reader.ReadByte();
                    reader.ReadBytes(7);
                    return new ArrayConstantToken.ErrorValue(code);
                default:
                    reader.ReadBytes(8);
                    return null;
            }
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write(EmptyValue);
                writer.Write(new byte[8]);
            }
            else if (value is string)
            {
                string text = (string)value;
                writer.Write(StringValue);
                writer.Write((ushort)text.Length);
                StringTokenSerializer.WriteCharacters(writer, text);
            }
            else if (value is bool)
            {
                writer.Write(BooleanValue);
                writer.Write((byte)((bool)value ? 1 : 0));
                writer.Write(new byte[7]);
            }
            else if (value is ArrayConstantToken.ErrorValue)
            {
                writer.Write(ErrorValue);
                writer.Write(((ArrayConstantToken.ErrorValue)value).Code);
                writer.Write(new byte[7]);
            }
            else
            {
                writer.Write(NumberValue);
                writer.Write(System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
