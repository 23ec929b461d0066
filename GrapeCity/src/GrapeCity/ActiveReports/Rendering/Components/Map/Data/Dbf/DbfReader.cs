using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf
{
	public class DbfReader : IDisposable
	{
		private static class DbfConsts
		{
			public const byte ValidRecord = 0x20; //' '
			public const byte Deleted = 0x2A; // '*'
			public const byte EndOfData = 0x1A;
			public const byte EndOfField = 0x0D;

			public const byte BoolDbNull = 0x3F; // '?'
			public const char NumericDbNull = '?';
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct DbfHeader
		{
			public byte Signature;
			public short HeaderLength;
			public int RecordsCount;
			public short RecordLength;
			public IDbfField[] Fields;
		}

		private readonly BinaryReader _stream;
		private readonly DbfHeader _header;

		private readonly bool _closeStream;
		private readonly Encoding _encoding = Encoding.UTF8;

		private bool _isDisposed;

		public int Version
		{
			// Only the low three bits of the signature carry the version; higher bits are flags
			// such as the memo marker.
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

		/// <summary>
		/// This overload owns the file it opens, so Dispose closes it; a caller-supplied stream is
		/// left open.
		/// </summary>
		public DbfReader(string fileName)
			: this(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			_closeStream = true;
		}

		public DbfReader(Stream inputStream)
		{
			_stream = new BinaryReader(inputStream);

			try
			{
				// ArgumentException and FormatException from header parsing surface as
				// DataReaderException so callers see a single error type for malformed files.
				_header = ReadHeader(_stream);
			}
			catch (ArgumentException)
			{
				throw new DataReaderException("Invalid file format");
			}
			catch (FormatException)
			{
				throw new DataReaderException("Invalid file format");
			}
			// Header is 32 fixed bytes plus 32 per field descriptor, then the one 0x0D terminator
			// already consumed; anything beyond that is skipped so the stream sits on the first
			// record.
			int skip = _header.HeaderLength - (32 + 32 * _header.Fields.Length) - 1;
			if (skip > 0)
			{
				_stream.ReadBytes(skip);
			}
		}

		private static DbfHeader ReadHeader(BinaryReader reader)
		{
			//http://www.dbase.com/KnowledgeBase/int/db7_file_fmt.htm
			var dbfHeader = new DbfHeader();
			// File type flag
			//0x03 ( 00000011)
			//0x0A   00001010
			//0x1B   00011011
			//0x43 ( 01000011 )  With dBASE IV and up, a memo file is associated with this type of database file
			dbfHeader.Signature = reader.ReadByte();

			// Date of last update
			reader.ReadByte(); // YY
			reader.ReadByte(); // MM
			reader.ReadByte(); // DD
			// YYYYMMDD
			// If a file was first created on October 12, 2005, and the file was updated on December 31, 2005,
			// the bytes 1, 2, and 3 would contain the following information: 05h 0Ch 1Fh.

			//Number of records in data file
			dbfHeader.RecordsCount = reader.ReadInt32();

			//Length of header structure
			dbfHeader.HeaderLength = reader.ReadInt16();

			//Length of one data record, including delete flag
			dbfHeader.RecordLength = reader.ReadInt16();

			// Reserved
			reader.ReadInt16(); // Offset 12-13

			// Table flags: 0x01
			// Codepage mark: 0x00, 
			// 0x01 -	DOS United States; 
			// 0x64 -	Windows ANSI
			reader.ReadByte(); // Offset 14
			reader.ReadByte(); // Offset 15

			// Reserved, filled with 0x00
			// reserved bytes (12 bytes).
			reader.ReadInt32(); // Offset 16-19
			reader.ReadInt32(); // Offset 20-23
			reader.ReadInt32(); // Offset 24-27

			// Language driver ID.
			reader.ReadByte(); // Offset 28
			// Reserved, filled with 0x00
			reader.ReadByte(); // Offset 29
			// Reserved, filled with 0x00
			reader.ReadInt16(); // Offset 30-31

			// Field descriptor array
			// Terminating character 0x0D

			var fields = new List<IDbfField>();
			int ordinal = 0;
			while (true)
			{
				IDbfField field = ReadField(reader, ordinal);
				if (field == null)
				{
					break;
				}
				fields.Add(field);
				ordinal++;
			}
			dbfHeader.Fields = fields.ToArray();

			return dbfHeader;
		}


		internal static IDbfField ReadField(BinaryReader reader, int ordinal)
		{
			byte firstByte = reader.ReadByte();
			// A 0x0D byte where a field name would start ends the descriptor array, so the loop in
			// ReadHeader stops on null.
			if (firstByte == 0x0D) // end of header
			{
				return null;
			}

			byte[] nameBytes = new byte[11];
			nameBytes[0] = firstByte;
			reader.Read(nameBytes, 1, 10);
			// The name is read as 11 bytes padded with zeros; if no zero byte is present, IndexOf
			// returns -1 and GetString throws ArgumentException, which the constructor reports as
			// an invalid format.
			string name = Encoding.ASCII.GetString(nameBytes, 0, Array.IndexOf(nameBytes, (byte)0));

			var type = (DbfType)reader.ReadByte();

			reader.ReadInt32(); // skip offset

			var length = (int)reader.ReadByte();
			byte decimalCount = reader.ReadByte();

			if (type == DbfType.Char)
			{
				// For character fields the decimal-count byte is the high byte of the length, so
				// lengths above 255 are possible; e.g. length 0x2C with decimal count 1 gives 256
				// + 44 = 300.
				length += decimalCount << 8;
			}

			reader.ReadBytes(13); // reserved: 13 bytes

			reader.ReadByte(); // work area ID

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
				Ordinal = ordinal;
				Name = name;
				Type = type;
				Length = length;
			}
		}

		/// <summary>
		/// Lazy sequence: each step reads one live record, skipping deleted ones, and it ends at
		/// the 0x1A marker or end of stream.
		/// </summary>
		public IEnumerable<IDbfRecord> ReadRecords()
		{
			//The .dbf file has one record for every shape
			while (true)
			{
				if (_isDisposed)
				{
					throw new DataReaderException("Object is disposed");
				}

				//Records format:
				//Record length including deletion flag char.
				//Deletion flag 
				//20h if not deleted 
				//2Ah if deleted
				//Deleted records are included as dummies, to keep the same number
				//of records than in .shp file.

				var buffers = new byte[_header.Fields.Length][];

				try
				{
					while (true)
					{
						//Records
						byte deletedFlag = _stream.ReadByte();
						// 0x20 marks a live record, 0x1A ends the data, and 0x2A marks a deleted
						// record whose bytes are skipped; any other flag byte means the file is
						// malformed.
						if (deletedFlag == 0x20)
						{
							break;
						}
						if (deletedFlag == 0x1A)
						{
							yield break;
						}

						if (deletedFlag != 0x2A)
						{
							//Only do not break if the record is deleted (which is acceptable)!
							throw new DataReaderException("Invalid file format");
						}

						// RecordLength includes the flag byte already read, hence the minus one.
						_stream.ReadBytes(_header.RecordLength - 1);
					}

					foreach (IDbfField field in _header.Fields)
					{
						// Fields are read in descriptor order, so each buffer lands at its field's
						// ordinal.
						buffers[field.Ordinal] = _stream.ReadBytes(field.Length);
					}
				}
				catch (EndOfStreamException)
				{
					// A truncated final record ends the sequence quietly instead of failing.
					yield break;
				}
				catch (IOException ex)
				{
					throw new DataReaderException("Failed to read file", ex);
				}

				yield return new DbfRecord(this, buffers);
			}
		}

		/// <summary>
		/// Holds the raw bytes of one row and converts a field only when it is asked for.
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

			public IEnumerable<IDbfField> Fields
			{
				get
				{
					return _reader.Fields;
				}
			}

			public string GetInvariantString(int index)
			{
				object value = GetValue(index);
				var convertible = value as IConvertible;
				if (convertible == null)
				{
					return value.ToString();
				}
				return convertible.ToString(CultureInfo.InvariantCulture);
			}

			public object this[int index]
			{
				get { return GetValue(index); }
			}

			public object this[string name]
			{
				get { return GetValue(GetOrdinal(name)); }
			}

			private object GetValue(int index)
			{
				DbfType type = _reader.Fields[index].Type;
				switch (type)
				{
					case DbfType.Char:
						return GetString(index).TrimEnd();
					case DbfType.Float:
						try
						{
							string stringValue = GetString(index).Trim();
							// An empty value, or one ending in '?', is returned as DBNull rather
							// than parsed.
							return (stringValue.Length == 0 || stringValue[stringValue.Length - 1] == DbfConsts.NumericDbNull) ? DBNull.Value : (object)double.Parse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture);
						}
						catch (FormatException ex)
						{
							throw new DataReaderException("Invalid Float format", ex);
						}
					case DbfType.Date:
						try
						{
							// Dates are stored as eight digits YYYYMMDD, e.g. "20051231"; blank
							// means DBNull.
							string stringValue = GetString(index).Trim();
							if (stringValue == string.Empty)
							{
								return DBNull.Value;
							}
							if (stringValue.Length != 8)
							{
								throw new DataReaderException("Invalid Date format");
							}

							int year = int.Parse(stringValue.Substring(0, 4));
							int month = int.Parse(stringValue.Substring(4, 2));
							int day = int.Parse(stringValue.Substring(6, 2));
							// An impossible date such as month 13 throws
							// ArgumentOutOfRangeException, which is reported as an invalid date
							// format.
							return new DateTime(year, month, day);
						}
						catch (FormatException ex)
						{
							throw new DataReaderException("Invalid Date format", ex);
						}
						catch (ArgumentOutOfRangeException ex)
						{
							throw new DataReaderException("Invalid Date format", ex);
						}
					case DbfType.Numeric:
						try
						{
							string stringValue = GetString(index).Trim();
							return (stringValue.Length == 0 || stringValue[stringValue.Length - 1] == DbfConsts.NumericDbNull) ? DBNull.Value : (object)decimal.Parse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture);
						}
						catch (FormatException ex)
						{
							throw new DataReaderException("Invalid Numeric format", ex);
						}
					case DbfType.Logical:
						// 'Y', 'y', 'T' and 't' mean true, '?' means null, and every other byte
						// means false.
						byte value = _data[index][0];
						switch (value)
						{
							case (byte)'Y':
							case (byte)'y':
							case (byte)'T':
							case (byte)'t':
								return true;
							case (byte)'?':
								return DBNull.Value;
							default:
								return false;
						}
					case DbfType.Memo:
						throw new DataReaderException("Memo type is not supported");
				}
				// Types not handled above read as DBNull instead of throwing.
				return DBNull.Value;
			}

			private int GetOrdinal(string name)
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}
				
				// Name lookup is exact and case-sensitive; with duplicate names, the first field
				// wins.
				IDbfField f = _reader.Fields.FirstOrDefault(field => field.Name == name);
				
				if (f == null)
				{
					throw new DataReaderException("Field not found: " + name);
				}

				return f.Ordinal;
			}

			private string GetString(int index)
			{
				return _reader._encoding.GetString(_data[index]);
			}
		}

		public void Dispose()
		{
			if (_closeStream)
			{
				_stream.Close();
			}
			// Later enumeration of ReadRecords throws once the reader has been disposed.
			_isDisposed = true;
		}
	}
}
