/*
 * Splits text from a TextReader into rows and fields, either by separator strings with optional
 * quoting or by fixed column widths. CsvTextParser pulls characters one at a time through the
 * nested BufferedCharReader. Its small ring buffer lets the parser read ahead to test for a
 * doubled qualifier or a repeated separator, then push those characters back. CsvDataReader calls
 * SkipHeader, then ReadHeader once when there is a header row, then ReadFields once per row until
 * it returns false. TextParserSettings carries the separators, qualifier, escape character and
 * widths, and ListExtensions adds a chaining AddRange for any ICollection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	/// <summary>
	/// The CsvTextParser constructor replaces a null separator array or qualifier with the Default
	/// value, but copies EscapeCharSymbol, the widths and the join flags exactly as given.
	/// </summary>
	internal struct TextParserSettings
	{
		public string[] RowsSeparators;
		public string[] ColumnsSeparators;
		public int[] ColumnsWidths;
		public string TextQualifier;
		public uint DataStartLine;
		public char EscapeCharSymbol;

		/// <summary>
		/// Rows end in CRLF or LF, fields are split on tab, fields may be wrapped in double quotes,
		/// and a backslash escapes inside quotes.
		/// </summary>
		public static TextParserSettings Default = new TextParserSettings()
		{
			RowsSeparators = new []{ "\r\n" , "\n"},
			ColumnsSeparators = new []{ "\t"},
			TextQualifier = "\"",
			DataStartLine = 0,
			EscapeCharSymbol = '\\',
		};

		/// <summary>
		/// A non-empty ColumnsWidths switches to fixed-width mode, where only the row separators
		/// are used and column separators and qualifiers are ignored.
		/// </summary>
		public bool IsDelimited => (this.ColumnsWidths == null || this.ColumnsWidths.Length == 0);
		/// <summary>
		/// When set, a run of the same separator counts as one, so three tabs in a row end just one
		/// field; JoinRowsSeparators does the same for row separators.
		/// </summary>
		public bool JoinColumnsSeparators;
		public bool JoinRowsSeparators;
	}

	internal class CsvTextParser : IDisposable
	{
		///<summary>
		/// Buffer which can be used for unreading data.
		///</summary>
		internal sealed class BufferedCharReader : IDisposable
		{
			private readonly int _bufferSize;
			private readonly TextReader _reader;
			/// <summary>
			/// Ring of the last _bufferSize values taken from the source, including -1 at end of
			/// stream; _start is the oldest slot and _end is the next slot to write.
			/// </summary>
			private readonly int[] _buffer;
			private int _start;
			private int _end;
			/// <summary>
			/// Counts reads from the source only, not replays; while it is below _bufferSize the
			/// ring has not wrapped yet.
			/// </summary>
			private int _count;
			/// <summary>
			/// Slot to replay from after Unread, or -1 when reads go straight to the source.
			/// </summary>
			private int _currentIndex = -1;

			public BufferedCharReader(TextReader reader, int bufferSize)
			{
				_bufferSize = bufferSize;
				_reader = reader;
				_buffer = new int[bufferSize];
			}

			public int Read()
			{
				int value;

				// Replays buffered values in order until the write position is reached, then falls
				// back to the source.
				if (_currentIndex != -1)
				{
					value = _buffer[_currentIndex];
					_currentIndex = (_currentIndex + 1) % _bufferSize;

					if (_currentIndex == _end)
						_currentIndex = -1;

					return value;
				}

				value = _reader.Read();

				// Add to buffer
				_buffer[_end] = value;

				// Reset buffer back if required
				_end = (_end + 1) % _bufferSize;
				// A full ring overwrites its oldest value, so only the last _bufferSize reads can
				// be pushed back.
				if (_end == _start)
				{
					_start = (_start + 1) % _bufferSize;
				}

				_count++;
				return value;
			}

			internal void Unread(int count)
			{
				if (count <= 0 || count > _bufferSize)
				{
					throw new ArgumentException("Invalid count.", "count");
				}

				if (_count == 0)
					return;

				if (_count < _bufferSize)
				{
					_currentIndex = 0;
					return;
				}

				if (_currentIndex == -1)
					_currentIndex = _end;

				// Steps back from the write position. With size 2, reading a then b leaves _end at
				// 0, so Unread(1) lands on slot 1 and the next Read returns b again.
				_currentIndex = (_currentIndex - count + _bufferSize) % _bufferSize;

				if (_currentIndex < _start && _start < _end)
				{
					throw new InvalidOperationException("Not enough characters in buffer to unread.");
				}
			}

			/// <summary>
			/// Reads from the pending replay slot when there is one, so End stays correct after an
			/// Unread.
			/// </summary>
			internal int Peek()
			{
				if (_currentIndex != -1)
					return _buffer[_currentIndex];

				return _reader.Peek();
			}

			internal void CloseSource()
			{
				_reader.Close();
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			private void Dispose(bool disposing)
			{
				if (disposing)
					_reader?.Dispose();
			}
		}

		/// <summary>
		/// Initial capacity of the character list in ReadLine; in fixed-width mode it is raised to
		/// one full line plus its separator.
		/// </summary>
		private readonly int _bufferSize = 256;
		private readonly BufferedCharReader _streamBuf;
		private readonly TextParserSettings _settings;
		private readonly Regex _fwRowRegex;

		/// <summary>
		/// The StreamReader created here belongs to the parser and is disposed along with it.
		/// </summary>
		public CsvTextParser(Stream stream, TextParserSettings settings, Encoding encoding)
			: this(new StreamReader(stream, encoding), settings)
		{ }

		public CsvTextParser(TextReader reader, TextParserSettings settings)
		{
			_settings = new TextParserSettings()
			{
				ColumnsSeparators = settings.ColumnsSeparators ?? TextParserSettings.Default.ColumnsSeparators,
				RowsSeparators = settings.RowsSeparators ?? TextParserSettings.Default.RowsSeparators,
				TextQualifier = settings.TextQualifier ?? TextParserSettings.Default.TextQualifier,
				ColumnsWidths = settings.ColumnsWidths,
				DataStartLine = settings.DataStartLine,
				EscapeCharSymbol = settings.EscapeCharSymbol,
				JoinColumnsSeparators = settings.JoinColumnsSeparators,
				JoinRowsSeparators = settings.JoinRowsSeparators,
			};

			// The ring is sized to the longest separator so that a separator read ahead can be
			// pushed back whole; with the defaults that is 2, for CRLF.
			_streamBuf = new BufferedCharReader(reader, this._settings.ColumnsSeparators.Concat(this._settings.RowsSeparators).Max(x => x.Length));

			if (!this._settings.IsDelimited)
			{
				// Builds one capture group per width, each taking up to that many characters;
				// widths 3 and 2 give ^(.{0,3})(.{0,2}).
				var reg = string.Join("", this._settings.ColumnsWidths.Take(this._settings.ColumnsWidths.Length).Select(c => "(.{0," + c.ToString() + "})").ToArray());
				this._fwRowRegex = new Regex("^" + reg, RegexOptions.Compiled);
				this._bufferSize = _settings.ColumnsWidths.Sum() + _settings.RowsSeparators.Max(x => x.Length);
			}
		}

		public bool End => _streamBuf.Peek() < 0;

		public void SkipHeader()
		{
			for (var i = 0; i < this._settings.DataStartLine; i++)
				ReadLine();
		}

		/// <summary>
		/// Reads through the next row separator and removes it; at end of stream it returns
		/// whatever was read, possibly empty. Separators are tested in array order, so listing CRLF
		/// before LF strips both characters.
		/// </summary>
		public string ReadLine()
		{
			var sb = new List<char>(_bufferSize);

			var currChar = _streamBuf.Read();
			while (currChar >= 0)
			{
				sb.Add((char)currChar);

				if (IncludeRows(sb, this._settings.RowsSeparators))
					break;

				currChar = _streamBuf.Read();
			}

			return new string(sb.ToArray());
		}

		/// <summary>
		/// Header cells are trimmed before qualifiers are stripped, so a cell of space, quote, a,
		/// quote, space becomes a; ReadFields keeps the quotes on the same input.
		/// </summary>
		public bool ReadHeader(IList<string> data)
		{
			if (this.End)
				return false;

			if (this._settings.IsDelimited)
				ReadDelimited(data, Unqualify);
			else
				ReadFW(data);

			return data.Count > 0;
		}

		public bool ReadFields(IList<string> data)
		{
			if (this.End)
				return false;

			if (this._settings.IsDelimited)
				ReadDelimited(data, UnqualifyTrim);
			else
				ReadFW(data);

			return data.Count > 0;
		}

		/// <summary>
		/// Strips one qualifier from each end only when the raw value starts and ends with it,
		/// leaving inner spaces as they are; otherwise it trims whitespace. A lone quote is shorter
		/// than two qualifiers, so it is only trimmed.
		/// </summary>
		private string UnqualifyTrim(char[] c)
		{
			if (c == null || c.Length == 0)
				return string.Empty;

			ReadOnlySpan<char> span = c.AsSpan();
			ReadOnlySpan<char> qualifierSpan = this._settings.TextQualifier.AsSpan();
			if (span.Length >= 2 * qualifierSpan.Length && span.StartsWith(qualifierSpan) && span.EndsWith(qualifierSpan))
			{
				return span.Slice(this._settings.TextQualifier.Length, span.Length - this._settings.TextQualifier.Length * 2).ToString();
			}
			return span.Trim().ToString();
		}

		private string Unqualify(char[] c)
		{
			if (c == null || c.Length == 0)
				return string.Empty;

			var s = new string(c).Trim();
			return UnqualifyTrim(s.ToCharArray());
		}

		/// <summary>
		/// Always adds at least one value, so an empty line yields one empty field.
		/// </summary>
		private void ReadDelimited(IList<string> data, Func<char[], string> unqualifier)
		{
			var sb = new List<char>(64);   // Değer için Buffer
			var sstr = false;

			while (!sstr)
			{
				sstr = ReadValue(sb);
				data.Add(unqualifier(sb.ToArray()));
				sb.Clear();
			}
		}

		private void ReadFW(IList<string> data)
		{
			// Splitting on an anchored match returns the empty text before it, each captured
			// group, then the rest of the line. Indices 1 to Length-2 are therefore the columns:
			// abcdefg with widths 3 and 2 gives abc and de, and fg is dropped.
			var values = _fwRowRegex.Split(this.ReadLine());
			for (var i = 1; i < values.Length - 1; i++)
				data.Add(values[i].Trim());
		}

		/// <summary>
		/// Reads one field into the buffer and removes the separator that ended it. Returns true
		/// when the field ended at a row separator or at end of stream, and false when it ended at
		/// a column separator.
		/// </summary>
		private bool ReadValue(List<char> columnValueBuffer)
		{
			bool qualifier = false;

			var intValue = _streamBuf.Read();
			while (intValue >= 0)
			{
				columnValueBuffer.Add((char)intValue);

				// Inside quotes, separators are plain text. The escape character is dropped and
				// the character after it is kept literally. A qualifier followed at once by a
				// second one is kept once and the second is consumed; any other qualifier closes
				// quoting.
				if (qualifier)
				{
					if (intValue == _settings.EscapeCharSymbol)
					{
						// Keep the column value free from the Escape Character
						columnValueBuffer.RemoveRange(columnValueBuffer.Count - 1, 1);
						// Get the next character, which could be an EscapeCharSymbol or TextQualifierChar
						intValue = _streamBuf.Read();
						// End of stream right after an escape ends the field without the escape.
						if (intValue == -1)
							break;

						// don't take action, even if it was a TextQualifierChar, just add it to the columnValue char buffer.
						columnValueBuffer.Add((char)intValue);
					}
					else if (EndWith(columnValueBuffer, this._settings.TextQualifier))
					{
						// if the the last character we got is text qualifier, but unless the next character is not the text qualifier close the text mode
						if (!ValidateTextQulifier(this._settings.TextQualifier))
							qualifier = false;
					}
				}
				else
				{
					// A row separator followed by copies of itself is consumed as one, so blank
					// lines between rows are skipped.
					if (this._settings.JoinRowsSeparators)
					{
						var seperator = this._settings.RowsSeparators.FirstOrDefault(m => EndWith(columnValueBuffer, m));
						if (!string.IsNullOrEmpty(seperator))
						{
							while (this.ValidateTextQulifier(seperator))
							{
								// it is a joined rows seperator, so skip the repeated ones
							}
						}
					}

					// Row separators are checked before column separators, and -1 makes the method
					// report end of row.
					if (IncludeRows(columnValueBuffer, this._settings.RowsSeparators))
					{
						intValue = -1;
						break;
					}

					if (this._settings.JoinColumnsSeparators)
					{
						var seperator = this._settings.ColumnsSeparators.FirstOrDefault(m => EndWith(columnValueBuffer, m));
						if (!string.IsNullOrEmpty(seperator))
						{
							while (this.ValidateTextQulifier(seperator))
							{
								// it is a joined columns seperator, so skip the repeated ones
							}
						}
					}

					if (IncludeRows(columnValueBuffer, this._settings.ColumnsSeparators))
						break;

					// Quoting opens only when the qualifier is the very first text of the field,
					// so a"b outside quotes stays literal.
					qualifier = columnValueBuffer.Count == _settings.TextQualifier.Length
								&& EndWith(columnValueBuffer, _settings.TextQualifier);
				}

				intValue = _streamBuf.Read();
			}

			return intValue < 0;
		}

		/// <summary>
		/// Removes the first listed separator that ends data and reports a match; both the row
		/// checks and the column checks use it.
		/// </summary>
		private static bool IncludeRows(List<char> data, string[] currStr)
		{
			for (var i = 0; i < currStr.Length; i++)
			{
				var s = currStr[i];
				if (EndWith(data, s))
				{
					data.RemoveRange(data.Count - s.Length, s.Length);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Compares from the last character backwards; an empty str always matches.
		/// </summary>
		private static bool EndWith(List<char> data, string str)
		{
			if (data.Count < str.Length)
				return false;

			var d = data.Count - 1;
			for (var i = str.Length - 1; i >= 0; i--)
			{
				if (data[d] != str[i])
					return false;
				d--;
			}

			return true;
		}

		/// <summary>
		/// Reads validator.Length characters ahead. On a full match they stay consumed and the
		/// method returns true. On the first mismatch, including end of stream, every character
		/// read so far is unread and it returns false.
		/// </summary>
		private bool ValidateTextQulifier(string validator)
		{
			var count = 0;

			foreach (var chVal in validator)
			{
				var ch = _streamBuf.Read();
				count++;

				if (ch != chVal)
				{
					this._streamBuf.Unread(count);
					return false;
				}
			}

			return true;
		}

		internal void CloseReader()
		{
			_streamBuf.CloseSource();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this._streamBuf.Dispose();
		}
	}

	internal static class ListExtensions
	{
		/// <summary>
		/// Returns the same collection for chaining; null items leave it unchanged.
		/// </summary>
		public static TCollection AddRange<TCollection, TItem>(
			this TCollection collection,
			IEnumerable<TItem> items) where TCollection : ICollection<TItem>
		{
			if (items == null)
			{
				return collection;
			}

			foreach (var item in items)
			{
				collection.Add(item);
			}
			return collection;
		}
	}
}
