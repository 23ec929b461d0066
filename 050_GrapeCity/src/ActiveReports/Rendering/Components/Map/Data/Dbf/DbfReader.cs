/*
 * Reads records from a dBase table, taken from a given stream or from a file opened for reading.
 * The constructor reads the whole header, including the field descriptors, and skips any extra
 * header bytes so the stream sits on the first record. ReadRecords then yields records lazily from
 * that same stream, skipping deleted ones. Each record keeps the raw bytes of its fields and
 * converts a value to a .NET type only when asked. Disposing the reader makes the next step of any
 * running enumeration throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf
{
    public class DbfReader : IDisposable
    {
        private readonly BinaryReader _stream;
        private readonly DbfHeader _header;
        /// <summary>
        /// True only when the reader opened the file itself; a stream passed in by the caller is
        /// left open on Dispose.
        /// </summary>
        private readonly bool _closeStream;
        /// <summary>
        /// Field values are decoded as UTF-8, while field names are read as ASCII.
        /// </summary>
        private readonly Encoding _encoding = Encoding.UTF8;
        private bool _isDisposed;

        private static class DbfConsts
        {
            /// <summary>
            /// Each record starts with one flag byte: a space marks a live record and an asterisk a
            /// deleted one. The end-of-data byte ends the records, and the end-of-field byte ends
            /// the list of field descriptors in the header.
            /// </summary>
            public const byte ValidRecord = (byte)' ';
            public const byte Deleted = (byte)'*';
            public const byte EndOfData = 0x1A;
            public const byte EndOfField = 0x0D;
            /// <summary>
            /// A logical value stored as a question mark, or numeric text ending in one, is read as
            /// DBNull.
            /// </summary>
            public const byte BoolDbNull = (byte)'?';
            public const char NumericDbNull = '?';
        }
        private struct DbfHeader
        {
            public byte Signature;
            public short HeaderLength;
            public int RecordsCount;
            public short RecordLength;
            public IDbfField[] Fields;
        }
        
        public int Version
        {
            // Only the low three bits of the signature byte are reported as the version.
            get { return _header.Signature & 0x07; }
        }

        public int RecordsCount
        {
            get { return _header.RecordsCount; }
        }

        public IDbfField[] Fields
        {
            get { return _header.Fields; }
        }

        public DbfReader(string fileName)
            : this(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            // Set after the chained constructor has run, so Dispose closes the stream this reader
            // opened.
            _closeStream = true;
        }

        public DbfReader(Stream inputStream)
        {
            _stream = new BinaryReader(inputStream);

            try
            {
                // An ArgumentException or FormatException while reading the header becomes a
                // DbfException with a format message. Other errors, such as reaching the end of
                // the stream, pass through unchanged.
                _header = ReadHeader(_stream);
            }
            catch (ArgumentException)
            {
                throw new DbfException("Invalid file format");
            }
            catch (FormatException)
            {
                throw new DbfException("Invalid file format");
            }
            // The header is 32 bytes, plus 32 per field descriptor, plus the terminator byte;
            // anything beyond that within the declared length is skipped. With 3 fields this is 32
            // + 96 + 1 = 129 bytes, so a declared length of 130 skips one byte.
            var tailLen = _header.HeaderLength - (32 + (32 * _header.Fields.Length) + 1);
            if (tailLen > 0)
                _stream.ReadBytes(tailLen);
        }

        public void Dispose()
        {
            if (_closeStream)
                _stream.Close();
            _isDisposed = true;
        }

        /// <summary>
        /// Returns an enumerator object which allows you to iterate the dbf records.
        /// Each iteration creates a new IDbfRecord instance.
        /// </summary>
        public IEnumerable<IDbfRecord> ReadRecords()
        {
            // As an iterator, this reads nothing until enumeration starts, and each step reads one
            // live record.
            while (true)
            {
                if (_isDisposed)
                    throw new DbfException("Object is disposed");

                // One byte array per field, indexed by the field's ordinal.
                var data = new byte[_header.Fields.Length][];
                while (true)
                {
                    try
                    {
                        // A deleted record is skipped whole by reading the rest of its
                        // RecordLength bytes. A byte that is neither a record flag nor the end
                        // marker means the stream is not positioned on a record.
                        var deleted = _stream.ReadByte();
                        if (deleted == DbfConsts.ValidRecord)
                            break;
                        if (deleted == DbfConsts.EndOfData)
                            yield break;
                        if (deleted != DbfConsts.Deleted)
                            throw new DbfException("Invalid file format");
                        _stream.ReadBytes(_header.RecordLength - 1);
                    }
                    catch (EndOfStreamException)
                    {
                        // Running out of data before a flag byte ends the enumeration quietly, as
                        // does a record cut short below.
                        yield break;
                    }
                    catch (IOException e)
                    {
                        throw new DbfException("Failed to read file", e);
                    }
                }
                try
                {
                    foreach (var field in _header.Fields)
                    {
                        // Fields are read in declaration order, and ordinals are their positions
                        // in the header, so each slot of data is filled once.
                        data[field.Ordinal] = _stream.ReadBytes(field.Length);
                    }
                }
                catch (EndOfStreamException)
                {
                    yield break;
                }
                catch (IOException e)
                {
                    throw new DbfException("Failed to read file", e);
                }
                // The record keeps a reference to this reader for the field definitions and the
                // text encoding.
                yield return new DbfRecord(this, data);
            }
        }

        /// <summary>
        /// Reads the fixed 32-byte file header and keeps only the signature, record count, header
        /// length and record length. The other bytes are read and discarded so the stream position
        /// stays right, and field descriptors then follow until the terminator.
        /// </summary>
        private static DbfHeader ReadHeader(BinaryReader dataInput)
        {
            DbfHeader header;
            header.Signature = dataInput.ReadByte();
            dataInput.ReadByte();
            dataInput.ReadByte();
            dataInput.ReadByte();

            header.RecordsCount = dataInput.ReadInt32();
            header.HeaderLength = dataInput.ReadInt16();
            header.RecordLength = dataInput.ReadInt16();

            dataInput.ReadInt16();
            dataInput.ReadByte();
            dataInput.ReadByte();
            dataInput.ReadInt32();
            dataInput.ReadInt32();
            dataInput.ReadInt32();
            dataInput.ReadByte();
            dataInput.ReadByte();
            dataInput.ReadInt16();

            var fields = new List<IDbfField>();
            while (true)
            {
                // The ordinal is the number of fields read so far, so the first field is 0.
                var field = ReadField(dataInput, fields.Count);
                if (field == null) break;
                fields.Add(field);
            }

            header.Fields = fields.ToArray();

            return header;
        }

        internal static IDbfField ReadField(BinaryReader reader, int ordinal)
        {
            // The first byte either ends the descriptor list or is the first character of the
            // name.
            var first = reader.ReadByte();
            if (first == DbfConsts.EndOfField) // the terminating character
                return null;

            var buffer = new byte[11];
            buffer[0] = first;
            // The name takes 11 bytes and ends at the first zero byte.
            reader.Read(buffer, 1, 10);
            var len = Array.IndexOf(buffer, (byte)0);
            var name = Encoding.ASCII.GetString(buffer, 0, len);

            // After the name comes a type byte, four skipped bytes, two size bytes and then 14
            // skipped bytes, making 32 bytes in all.
            var type = (DbfType)reader.ReadByte();
            reader.ReadInt32();

            var sizeByte1 = reader.ReadByte();
            var sizeByte2 = reader.ReadByte();
            int length = sizeByte1;

            // For character fields the second size byte is the high byte of the length, so bytes
            // 44 and 1 give 44 + 256 = 300. Other types use only the first byte.
            if (type == DbfType.Char)
                length += (sizeByte2 << 8);

            reader.ReadBytes(13);
            reader.ReadByte();

            return new DbfField(ordinal, name, type, length);
        }

        private class DbfField : IDbfField
        {
            public int Ordinal { get; private set; }
            public string Name { get; private set; }
            public DbfType Type { get; private set; }
            public int Length { get; private set; }

            public DbfField(int ordinal, string name, DbfType type, int length)
            {
                this.Ordinal = ordinal;
                this.Name = name;
                this.Type = type;
                this.Length = length;
            }
        }

        /// <summary>
        /// Holds one row's raw field bytes and decodes a field each time it is read, so repeated
        /// reads parse again.
        /// </summary>
        private class DbfRecord : IDbfRecord
        {
            private readonly DbfReader _reader;
            private readonly byte[][] _data;

            public DbfRecord(DbfReader reader, byte[][] data)
            {
                _reader = reader;
                _data = data;
            }

            public IEnumerable<IDbfField> Fields => _reader.Fields;

            public string GetInvariantString(int ordinal)
            {
                var value = GetValue(ordinal);
                // IConvertible values such as numbers and dates are formatted with the invariant
                // culture, and DBNull gives an empty string.
                return (value as IConvertible)?.ToString(CultureInfo.InvariantCulture) ?? value.ToString();
            }

            public object this[int index] => GetValue(index);

            /// <summary>
            /// Name lookup goes through GetOrdinal, which throws a DbfException for an unknown
            /// name.
            /// </summary>
            public object this[string name] => GetValue(GetOrdinal(name));

            private object GetValue(int index)
            {
                var dataType = _reader.Fields[index].Type;
                switch (dataType)
                {
                    case DbfType.Char:
                        // Character text keeps leading spaces but drops trailing padding.
                        return GetString(index).TrimEnd();
                    case DbfType.Float:
                        try
                        {
                            var floatStr = GetString(index).Trim();
                            // Blank text, or text ending in a question mark, gives DBNull.
                            // Otherwise the text is parsed as a double with the invariant culture,
                            // so the decimal separator is a period.
                            return floatStr.Length == 0 || floatStr[floatStr.Length - 1] == DbfConsts.NumericDbNull
                                ? DBNull.Value as object
                                : double.Parse(floatStr, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        catch (FormatException e)
                        {
                            throw new DbfException("Invalid Float format", e);
                        }
                    case DbfType.Date:
                        try
                        {
                            // A date is eight characters: a four-digit year, a two-digit month and
                            // a two-digit day. Blank text gives DBNull, and a wrong length,
                            // non-digits or an impossible date each become a DbfException.
                            var buffer = GetString(index).Trim();
                            if (buffer == string.Empty) return DBNull.Value;
                            if (buffer.Length != 8) throw new DbfException("Invalid Date format");
                            var y = int.Parse(buffer.Substring(0, 4));
                            var m = int.Parse(buffer.Substring(4, 2));
                            var d = int.Parse(buffer.Substring(6, 2));
                            var date = new DateTime(y, m, d);
                            return date;
                        }
                        catch (FormatException e)
                        {
                            throw new DbfException("Invalid Date format", e);
                        }
                        catch (ArgumentOutOfRangeException e)
                        {
                            throw new DbfException("Invalid Date format", e);
                        }
                    case DbfType.Numeric:
                        try
                        {
                            var numStr = GetString(index).Trim();
                            // Uses the same null rule as Float, but parses the text as decimal
                            // rather than double.
                            return numStr.Length == 0 || numStr[numStr.Length - 1] == '?'
                                ? DBNull.Value as object
                                : decimal.Parse(numStr, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        catch (FormatException e)
                        {
                            throw new DbfException("Invalid Numeric format", e);
                        }
                    case DbfType.Logical:
                        // Only the first byte counts: Y, y, T or t give true, a question mark
                        // gives DBNull, and any other byte gives false.
                        var b = _data[index][0];
                        switch (b)
                        {
                            case (byte)'Y':
                            case (byte)'y':
                            case (byte)'T':
                            case (byte)'t':
                                return true;
                            default:
                                return b == DbfConsts.BoolDbNull
                                    ? DBNull.Value as object
                                    : false;
                        }
                    case DbfType.Memo:
                        throw new DbfException("Memo type is not supported");
                    default:
                        // Field types not handled above are read as DBNull.
                        return DBNull.Value;
                }
            }

            private int GetOrdinal(string name)
            {
                if (name == null)
                    throw new ArgumentNullException(nameof(name));
                // Names must match exactly, including case; if several fields share a name, the
                // first one is used.
                var field = _reader.Fields.FirstOrDefault(f => f.Name == name);
                if (field == null)
                    throw new DbfException("Field not found: " + name);
                return field.Ordinal;
            }

            private string GetString(int index)
            {
                return _reader._encoding.GetString(_data[index]);
            }
        }
    }
}
