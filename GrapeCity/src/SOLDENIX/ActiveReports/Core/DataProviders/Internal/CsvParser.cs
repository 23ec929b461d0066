/*
 * Splits text from a TextReader into records and columns, either by separator strings with an
 * optional text qualifier or, when column widths are set, by a regular expression built from those
 * widths. Callers normally call SkipConfiguredLines once, then ReadHeaders if the source has a
 * header, then ReadRecord per row, checking IsEndOfStream between them. Every character is read
 * through a LookbackReader so that a partly matched separator or qualifier can be pushed back and
 * read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// Класс, содержащий все необходимое для чтения строк в csv/txt файл.
	/// </summary>
	internal class CsvParser : IDisposable
	{

		/// <summary>
		/// Class for reading from textreader with additional undo possibilities.
		/// </summary>
		sealed class LookbackReader : IDisposable
		{
			/// <summary>
			/// Maximum number of the most recently read characters kept for Rewind; the oldest is
			/// dropped once the count is exceeded.
			/// </summary>
			private readonly int undoBufferSize;
			private readonly System.IO.TextReader tr;
			private readonly LinkedList<int> chars = new LinkedList<int>();
			/// <summary>
			/// Null while characters come fresh from tr; otherwise the next buffered character to
			/// replay after a Rewind.
			/// </summary>
			private LinkedListNode<int> ptr;

			public LookbackReader(TextReader tr, int undoBufferSize)
			{
				this.undoBufferSize = undoBufferSize;
				this.tr = tr;
			}
			public int ReadChar()
			{
				int result;
				// In replay mode the buffered character is returned without touching tr or growing
				// the buffer.
				if (ptr != null)
				{
					result = ptr.Value;
					ptr = ptr.Next;
				}
				else
				{
					// End of input (-1) is buffered as well, so a rewind across the end replays
					// it.
					result = tr.Read();
					chars.AddLast(result);
					if (chars.Count > undoBufferSize)
					{
						chars.RemoveFirst();
					}
				}
				return result;
			}

			internal void Rewind(int count)
			{
				// After reading a, b, c, Rewind(2) points ptr at b, so the next two reads return b
				// and c again; asking for more characters than are buffered throws.
				if (chars.Count < count)
				{
					throw new InvalidOperationException();
				}

				for (; count > 0; --count)
				{
					ptr = ptr == null ? chars.Last : ptr.Previous;
				}
			}

			internal int PeekChar()
			{
				// Checks the replay buffer first so IsEndOfStream agrees with what ReadChar will
				// return next.
				return ptr != null ? ptr.Value : this.tr.Peek();
			}

			internal void CloseSource()
			{
				tr.Close();
			}

			public void Dispose()
			{
				Dispose(true);

				GC.SuppressFinalize(this);
			}

			private void Dispose(bool disposing)
			{
				if (disposing)
					if (tr != null)
						tr.Dispose();
			}
		}

		private readonly LookbackReader sequenceReader;
		private readonly ParserOptions settings;

		private Regex formatRegex;
		/// <summary>
		/// Starting capacity of the record buffer in ReadRawRecord; raised for fixed-width layouts.
		/// </summary>
		private readonly int undoBufferLength = 256;

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="ps">Параметры считывания строк csv/txt.</param>
		public CsvParser(Stream stream, ParserOptions ps, Encoding dataEncoding)
			: this(new StreamReader(stream, dataEncoding), ps)
		{
		}
		public CsvParser(TextReader tr, ParserOptions ps)
		{
			// Separators and qualifier fall back to ParserOptions.Default when the caller passes
			// null; the other options are copied as given.
			settings = new ParserOptions
			{
				ColumnSeparators = ps.ColumnSeparators ?? ParserOptions.Default.ColumnSeparators,
				RowSeparators = ps.RowSeparators ?? ParserOptions.Default.RowSeparators,
				TextQualifier = ps.TextQualifier ?? ParserOptions.Default.TextQualifier,
				NonSeparableColumnWidthSpecifiers = ps.NonSeparableColumnWidthSpecifiers,
				InitialEmptyRowsToSkip = ps.InitialEmptyRowsToSkip,
				EscapeCharacter = ps.EscapeCharacter,
				JoinColumnsSeparators = ps.JoinColumnsSeparators,
				JoinRowsSeparators = ps.JoinRowsSeparators,
			};

			// The undo buffer is sized to the longest column or row separator, so a failed
			// look-ahead for a repeated separator can be undone.
			sequenceReader = new LookbackReader(tr,
				settings.ColumnSeparators.Concat(settings.RowSeparators).Max(s => s.Length));
			// With column widths, the regex gets one piece per width, and the capacity covers one
			// line: widths 5 and 3 with a two-character row separator give 10.
			if (!settings.HasNoColumnWidths)
			{
				string spec = string.Join("", settings.NonSeparableColumnWidthSpecifiers.Take(settings.NonSeparableColumnWidthSpecifiers.Length).Select(i => ResourceLookup.LookupString(17681) + i + ResourceLookup.LookupString(17656)));
				formatRegex = new Regex(ResourceLookup.LookupString(17778) + spec, RegexOptions.Compiled);
				undoBufferLength = settings.NonSeparableColumnWidthSpecifiers.Sum()
					+ settings.RowSeparators.Max(s => s.Length);
			}
		}

		/// <summary>
		/// Получить признак, указывающий, достигнут ли конец потока.
		/// </summary>
		public bool IsEndOfStream => sequenceReader.PeekChar() < 0;

		/// <summary>
		/// Пропускает начальные строки, заданные в настройках.
		/// </summary>
		public void SkipConfiguredLines()
		{
			// Skipped lines are consumed as raw text up to a row separator, so qualifiers and
			// column separators inside them are not interpreted.
			for (var i = 0u; i < settings.InitialEmptyRowsToSkip; ++i)
			{
				ReadRawRecord();
			}
		}

		/// <summary>
		/// Считывает строку данных из ресурса.
		/// </summary>
		/// <returns>Прочитанное значение строки.</returns>
		public string ReadRawRecord()
		{
			var result = new List<char>(undoBufferLength);
			var curCh = sequenceReader.ReadChar();
			// Characters are added until the buffer ends with a row separator, which is then
			// removed; at end of input the remaining text is returned, or an empty string if
			// nothing is left.
			while (curCh >= 0)
			{
				result.Add((char)curCh);
				if (RemoveSeparatorString(result, settings.RowSeparators))
				{
					break;
				}
				curCh = sequenceReader.ReadChar();
			}
			return new string(result.ToArray());
		}

		/// <summary>
		/// Считывает строку заголовоков из ресурса.
		/// </summary>
		/// <returns>Прочитанное значение строки.</returns>
		public string[] ReadHeaders()
		{
			if (IsEndOfStream)
			{
				// An exhausted source yields an empty array rather than one empty column.
				return new string[0];
			}
			if (!settings.HasNoColumnWidths)
			{
				return SplitLineSkipFirstAndLast();
			}

			// Header cells are trimmed before the qualifier is removed, so ` "Name" ` becomes
			// Name, whereas ReadRecord leaves such a cell as "Name" with its qualifiers.
			return ReadColumns(TrimString);
		}

		public string[] ReadRecord()
		{
			if (IsEndOfStream)
			{
				return new string[0];
			}
			if (!settings.HasNoColumnWidths)
			{
				return SplitLineSkipFirstAndLast();
			}

			return ReadColumns(RemoveQualifier);
		}

		private string RemoveQualifier(string s)
		{
			// With qualifier ", the cell " a " becomes  a  with inner spaces kept; a cell without
			// a qualifier at both ends, or shorter than two qualifiers, is trimmed instead.
			return s.Length >= 2 * settings.TextQualifier.Length && s.StartsWith(settings.TextQualifier) && s.EndsWith(settings.TextQualifier)
				? s.Substring(settings.TextQualifier.Length, s.Length - 2 * settings.TextQualifier.Length)
				: s.Trim();
		}

		private string TrimString(string s)
		{
			return RemoveQualifier(s.Trim());
		}

		private string[] ReadColumns(Func<string, string> stringProject)
		{
			var result = new List<string>(16);
			var column = new List<char>(64);
			bool lineEnded = false;
			// Reads columns until ReadColumn reports the end of the line, so an empty line still
			// yields one empty column.
			while (!lineEnded)
			{
				lineEnded = ReadColumn(column);
				result.Add(stringProject(new string(column.ToArray())));
				column.Clear();
			}
			return result.ToArray();
		}
		
		/// <summary>
		/// Разбивает строку на колонки фиксированной ширины.
		/// </summary>
		/// <returns>Строки данных.</returns>
		private string[] SplitLineSkipFirstAndLast()
		{
			// The first and last elements of the regex split are dropped and the rest are trimmed.
			var data = formatRegex.Split(ReadRawRecord());
			var s = data.Skip(1).Take(data.Length - 2);
			return s.Select(it => it.Trim()).ToArray();
		}

		/// <summary>
		/// Reads one column into accumulator with its terminating separator stripped; inside quoted
		/// text, separators are kept as ordinary characters.
		/// </summary>
		private bool ReadColumn(List<char> accumulator)
		{
			string[] qualifier = { settings.TextQualifier };
			bool inTextQual = false;
			int curCh = sequenceReader.ReadChar();

			while (curCh >= 0)
			{
				accumulator.Add((char)curCh);

				if (!inTextQual)
				{
					// With JoinRowsSeparators, further copies of a just-matched row separator are
					// consumed, so a run of them ends the line only once.
					if (settings.JoinRowsSeparators)
					{
						var match = settings.RowSeparators.FirstOrDefault(s => StringIsSeparator(accumulator, s));
						if (!String.IsNullOrEmpty(match))
						{
							while (IsRestOfSeparatorEqual(match)) ;
						}
					}
					if (RemoveSeparatorString(accumulator, settings.RowSeparators))
					{
						// Setting curCh to -1 makes the method return true, marking the end of the
						// row as well as the column.
						curCh = -1;
						break;
					}
					// With JoinColumnsSeparators, consecutive column separators collapse into one,
					// so no empty columns appear between them.
					if (settings.JoinColumnsSeparators)
					{
						var match = settings.ColumnSeparators.FirstOrDefault(s => StringIsSeparator(accumulator, s));
						if (!String.IsNullOrEmpty(match))
						{
							while (IsRestOfSeparatorEqual(match)) ;
						}
					}

					if (RemoveSeparatorString(accumulator, settings.ColumnSeparators))
					{
						break;
					}
					// Quoted mode starts only when the qualifier is the very first text of the
					// column; a qualifier later in the column stays ordinary text.
					inTextQual = (accumulator.Count == settings.TextQualifier.Length && qualifier.FirstOrDefault(s => StringIsSeparator(accumulator, s)) != null);
				}
				else if (curCh == settings.EscapeCharacter)
				{
					// The escape character is dropped and the next character is kept as is, even a
					// qualifier; end of input right after it ends the column.
					accumulator.RemoveRange(accumulator.Count - 1, 1);
					curCh = sequenceReader.ReadChar();
					if (curCh == -1)
					{
						break;
					}
					accumulator.Add((char)curCh);
				}
				else if (qualifier.FirstOrDefault(s => StringIsSeparator(accumulator, s)) != null && !IsRestOfSeparatorEqual(settings.TextQualifier))
				{
					// Reached when the column ends with the qualifier and the next characters do
					// not repeat it; a doubled qualifier is instead consumed as one literal, so
					// "a""b", leaves "a"b" here and a"b after RemoveQualifier.
					inTextQual = false;
				}

				curCh = sequenceReader.ReadChar();
			}
			// True when the row or the input ended, false when a column separator ended the
			// column.
			return curCh < 0;
		}

		/// <summary>
		/// Compares from the end backwards, telling whether the buffer currently ends with
		/// toSearch.
		/// </summary>
		private static bool StringIsSeparator(List<char> buffer, string toSearch)
		{
			if (buffer.Count < toSearch.Length)
			{
				return false;
			}
			int currentCh = buffer.Count - 1;
			int searchCh = toSearch.Length - 1;
			while (searchCh >= 0)
			{
				if (buffer[currentCh] != toSearch[searchCh])
				{
					return false;
				}
				searchCh--;
				currentCh--;
			}
			return true;
		}

		private bool IsRestOfSeparatorEqual(string restOfSeparator)
		{
			var i = 0;
			foreach (var ch in restOfSeparator)
			{
				var cur = sequenceReader.ReadChar();
				++i;
				if (cur != ch)
				{
					// On a mismatch every character read here, the mismatching one included, is
					// pushed back; on a full match the characters stay consumed.
					sequenceReader.Rewind(i);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks a string buffer for the presence of any separator. If found (first found),
		/// removes its size from the string buffer.
		/// </summary>
		/// <param name="bufferToSearch">A buffer to check. The elements from it will be removed.</param>
		/// <param name="separators">The possible separator variants.</param>
		private static bool RemoveSeparatorString(List<char> bufferToSearch, string[] separators)
		{
			// Separators are tried in array order and the first suffix match wins; with {"\n",
			// "\r\n"}, a buffer ending in \r\n loses only the \n.
			for (var i = 0; i < separators.Length; i++)
			{
				var rowSeparator = separators[i];
				if (StringIsSeparator(bufferToSearch, rowSeparator))
				{
					bufferToSearch.RemoveRange(bufferToSearch.Count - rowSeparator.Length, rowSeparator.Length);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Метод закрывает поток чтения csv/txt, освобождает все занятые для чтения ресурсы.
		/// </summary>
		internal void CloseSource()
		{
			// Closes the underlying reader; Dispose disposes it instead.
			sequenceReader.CloseSource();
		}

		/// <summary>
		/// Метод закрывает поток чтения csv/txt, освобождает все занятые для чтения ресурсы.
		/// </summary>
		public void Dispose() 
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				sequenceReader.Dispose();
			}
		}
	}
}
