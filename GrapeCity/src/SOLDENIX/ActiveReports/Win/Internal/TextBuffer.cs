/*
 * Growable character store: a char array whose capacity runs ahead of the logical length held in
 * _dataSize. Inserts call Grow first, and inserts and deletes shift the tail with Array.Copy,
 * which copes with the overlapping source and target. SetChars overwrites in place without
 * changing the length. The FindNext overloads search for a character or a string, with optional
 * case folding, reverse direction and whole-word checks. Clear drops the array, so reads and
 * searches throw until an insert allocates again.
 */
using System;
using static GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class TextBuffer : ICloneable
	{
		private const int GrowthFactor = 4096;

		private long _dataSize;

		private char[] _buffer;

		public char GetChar(long index)
		{
			return _buffer[index];
		}

		public int FindNext(char c, int startpos)
		{
			return Array.IndexOf(_buffer, c, startpos);
		}

		/// <summary>
		/// str must be non-empty because str[0] is read. Case folding uses char.ToUpper with the
		/// current culture. A candidate that reaches the end of the array before all of str is
		/// compared is rejected.
		/// </summary>
		public int FindNext(string str, int startPos, FindOptions flags)
		{
			bool matchCase = (flags & FindOptions.MatchCase) != 0;
			bool reverse = (flags & FindOptions.Reverse) != 0;
			bool wholeWord = (flags & FindOptions.WholeWord) != 0;
			int pos = startPos;
			int bufferLength = _buffer.Length;
			if (!reverse)
			{
				while (pos < bufferLength)
				{
					int found = matchCase ? Array.IndexOf(_buffer, str[0], pos, bufferLength - pos) : Array.FindIndex(_buffer, pos, bufferLength - pos, ch => char.ToUpper(ch) == char.ToUpper(str[0]));
					if (found == -1)
					{
						break;
					}
					pos = found;
					int i;
					for (i = 1; i < str.Length && i + pos < bufferLength; i++)
					{
						if (matchCase)
						{
							if (str[i] != _buffer[pos + i])
							{
								break;
							}
						}
						else if (char.ToUpper(str[i]) != char.ToUpper(_buffer[pos + i]))
						{
							break;
						}
					}
					if (i == str.Length)
					{
						if (wholeWord)
						{
							// Whole word: the match must be followed by punctuation, a separator,
							// a symbol or a control character. When it is not, the scan moves one
							// position on and retries.
							if (i + pos + 1 < bufferLength && !char.IsPunctuation(_buffer[i + pos]) && !char.IsSeparator(_buffer[i + pos]) && !char.IsSymbol(_buffer[i + pos]) && !char.IsControl(_buffer[i + pos]))
							{
								pos++;
								continue;
							}
							// The character before the match must also be punctuation, a
							// separator, a symbol or a control character; matches starting at
							// position 0 or 1 skip this test.
							if (pos <= 1 || char.IsPunctuation(_buffer[pos - 1]) || char.IsSeparator(_buffer[pos - 1]) || char.IsSymbol(_buffer[pos - 1]) || char.IsControl(_buffer[pos - 1]))
							{
								return pos;
							}
							pos++;
							continue;
						}
						return pos;
					}
					pos++;
				}
			}
			else
			{
				do
				{
					// Reverse direction: LastIndexOf and FindLastIndex look backward from pos, and
					// each rejected candidate steps pos back by one until it drops below 0.
					int found = matchCase ? Array.LastIndexOf(_buffer, str[0], pos) : Array.FindLastIndex(_buffer, pos, ch => char.ToUpper(ch) == char.ToUpper(str[0]));
					if (found == -1)
					{
						break;
					}
					pos = found;
					int i;
					for (i = 1; i < str.Length && i + pos < bufferLength; i++)
					{
						if (matchCase)
						{
							if (str[i] != _buffer[pos + i])
							{
								break;
							}
						}
						else if (char.ToUpper(str[i]) != char.ToUpper(_buffer[pos + i]))
						{
							break;
						}
					}
					if (i == str.Length)
					{
						if (wholeWord)
						{
							if (i + pos + 1 < bufferLength && !char.IsPunctuation(_buffer[i + pos]) && !char.IsSeparator(_buffer[i + pos]) && !char.IsSymbol(_buffer[i + pos]) && !char.IsControl(_buffer[i + pos]))
							{
								pos--;
							}
							else
							{
								if (pos <= 1 || char.IsPunctuation(_buffer[pos - 1]) || char.IsSeparator(_buffer[pos - 1]) || char.IsSymbol(_buffer[pos - 1]) || char.IsControl(_buffer[pos - 1]))
								{
									return pos;
								}
								pos--;
							}
							continue;
						}
						return pos;
					}
					pos--;
				}
				while (pos >= 0);
			}
			return -1;
		}

		public int FindNext(string str, int startPos)
		{
			int i = startPos;
			int bufferLength = _buffer.Length;
			int length = str.Length;
			for (; i < bufferLength; i++)
			{
				// Case-sensitive forward search only; after a mismatch, the loop's i++ resumes one
				// past the candidate.
				int found = Array.IndexOf(_buffer, str[0], i, bufferLength - i);
				if (found == -1)
				{
					break;
				}
				i = found;
				int j;
				for (j = 1; j < length && j + i < bufferLength; j++)
				{
					if (str[j] != _buffer[i + j])
					{
						break;
					}
				}
				if (j == length)
				{
					return i;
				}
			}
			return -1;
		}

		public string GetChars(long index, int len)
		{
			return new string(_buffer, (int)index, len);
		}

		/// <summary>
		/// Shifts the tail right by one to open a slot at index; an index equal to _dataSize
		/// appends.
		/// </summary>
		public void InsChar(long index, char c)
		{
			Grow(1);
			if (_dataSize - index > 0)
			{
				Array.Copy(_buffer, (int)index, _buffer, (int)(index + 1), (int)(_dataSize - index));
			}
			_buffer[index] = c;
			_dataSize++;
		}

		public void AppendChar(char c)
		{
			InsChar(_dataSize, c);
		}

		public void InsString(long index, string str)
		{
			InsString(index, str, str.Length);
		}

		public void InsString(long index, string str, int insertLen)
		{
			Grow(insertLen);
			if (_dataSize - index > 0)
			{
				Array.Copy(_buffer, (int)index, _buffer, (int)(index + insertLen), (int)(_dataSize - index));
			}
			// insertLen below str.Length inserts only a prefix of str; a larger value makes the
			// copy throw.
			Array.Copy(str.ToCharArray(), 0, _buffer, (int)index, insertLen);
			_dataSize += insertLen;
		}

		public void SetChars(long index, string str)
		{
			Array.Copy(str.ToCharArray(), 0, _buffer, (int)index, str.Length);
		}

		public void DelChar(long index)
		{
			// An index at or past _dataSize changes nothing. The copy reads one slot past the
			// tail, which stays in range because Grow always leaves at least one spare slot.
			if (_dataSize - index > 0)
			{
				Array.Copy(_buffer, (int)(index + 1), _buffer, (int)index, (int)(_dataSize - index));
				_dataSize--;
			}
		}

		public void Grow(int growLen)
		{
			if (_buffer == null)
			{
				// First allocation is 4096 slots, or growLen plus 4096 when growLen is at least
				// 4096: Grow(10) gives 4096 and Grow(5000) gives 9096.
				_buffer = new char[(growLen >= 4096) ? (growLen + 4096) : 4096];
			}
			// Using >= keeps at least one free slot after growth. The new size adds a quarter of
			// the current length, never less than 4096: with 20000 chars and growLen 1, the array
			// becomes 25001.
			if (_dataSize + growLen >= _buffer.Length)
			{
				long extra = _dataSize >> 2;
				if (extra < 4096)
				{
					extra = 4096L;
				}
				char[] array = new char[_dataSize + growLen + extra];
				_buffer.CopyTo(array, 0);
				_buffer = array;
			}
		}

		public void Clear()
		{
			_dataSize = 0L;
			_buffer = null;
		}

		public long Length => _dataSize;

		public object Clone()
		{
			TextBuffer copy = new TextBuffer();
			copy._dataSize = _dataSize;
			if (_buffer != null)
			{
				// The clone gets its own array, so edits to one buffer do not show in the other.
				copy._buffer = (char[])_buffer.Clone();
			}
			return copy;
		}
	}
}
