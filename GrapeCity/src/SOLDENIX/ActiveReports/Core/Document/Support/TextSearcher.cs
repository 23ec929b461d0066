/*
 * Finds a search string in source text while stepping over newline characters in the source, and
 * checks whether a found match is a whole word. ForwardSearch scans from sourceOffset toward the
 * end, and BackwardSearch toward the start. On a hit, each returns true and moves sourceOffset
 * just beyond the match, so a repeat call continues from there. The whole-word checks take those
 * offsets and treat space, comma, colon, semicolon or either end of the text as a boundary.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class TextSearcher
	{
		public static bool ForwardSearch(string strSearch, string strSource, ref int sourceBeginningOffset, ref int sourceOffset)
		{
			int searchLength = strSearch.Length;
			int sourceLength = strSource.Length;
			for (int start = sourceOffset; start < sourceLength; start++)
			{
				int m_nKeyOffset = 0;
				int m_nSourceOffset = start;
				sourceBeginningOffset = -1;
				for (; (m_nKeyOffset < searchLength) && (m_nSourceOffset < sourceLength); m_nKeyOffset++)
				{
					try
					{
						char m_cSource = strSource[m_nSourceOffset];
						char m_cKey = strSearch[m_nKeyOffset];
						// A newline is skipped without using up a key character: the key index
						// drops by one and the loop's ++ restores it. Example: "ab" in "a\nb"
						// matches from 0, giving sourceBeginningOffset 0 and sourceOffset 3.
						if (m_cSource == '\n')
						{
							m_nSourceOffset++;
							m_nKeyOffset--;
							continue;
						}
						if (m_cSource != m_cKey)
						{
							break;
						}
						if (-1 == sourceBeginningOffset)
						{
							sourceBeginningOffset = m_nSourceOffset;
						}
						m_nSourceOffset++;
					}
					catch (System.ArgumentOutOfRangeException)
					{
					}
				}
				// A hit needs every key character matched; running out of source first fails this
				// start. An empty search string hits at once, with sourceBeginningOffset left at
				// -1.
				if (m_nKeyOffset == searchLength)
				{
					sourceOffset = m_nSourceOffset;
					return true;
				}
			}
			return false;
		}

		public static bool BackwardSearch(string strSearch, string strSource, ref int sourceBeginningOffset, ref int sourceOffset)
		{
			int searchLength = strSearch.Length;
			for (int start = sourceOffset; start >= 0; start--)
			{
				// Compares from the last key character downward, so sourceBeginningOffset becomes
				// the highest matched index. Example: "ab" in "xa\nb" from 3 matches b, skips the
				// newline, then matches a, giving sourceBeginningOffset 3 and sourceOffset 0.
				int m_nKeyOffset = searchLength - 1;
				int m_nSourceOffset = start;
				sourceBeginningOffset = -1;
				for (; (m_nKeyOffset >= 0) && (-1 != m_nSourceOffset); m_nKeyOffset--)
				{
					try
					{
						char m_cSource = strSource[m_nSourceOffset];
						char m_cKey = strSearch[m_nKeyOffset];
						if (m_cSource == '\n')
						{
							m_nSourceOffset--;
							m_nKeyOffset++;
							continue;
						}
						if (m_cSource != m_cKey)
						{
							break;
						}
						if (-1 == sourceBeginningOffset)
						{
							sourceBeginningOffset = m_nSourceOffset;
						}
						m_nSourceOffset--;
					}
					catch (System.ArgumentOutOfRangeException)
					{
					}
				}
				if (-1 == m_nKeyOffset)
				{
					sourceOffset = m_nSourceOffset;
					return true;
				}
			}
			return false;
		}

		public static bool ForwardMatchWholeWord(string strSearch, string strSource, int searchOffset)
		{
			int m_nSearchOffset = searchOffset;
			// searchOffset is the index just after the match, as ForwardSearch leaves it, so this
			// is the character just before the match. Example: "cat" in "a cat;" with offset 5
			// checks ';' at 5 and ' ' at 1.
			int m_nSourceFront = searchOffset - strSearch.Length - 1;
			bool bBackMatch = false;
			if (m_nSearchOffset < strSource.Length)
			{
				bBackMatch = (' ' == strSource[m_nSearchOffset]) || (',' == strSource[m_nSearchOffset]) || (':' == strSource[m_nSearchOffset]) || (';' == strSource[m_nSearchOffset]);
			}
			else if (m_nSearchOffset == strSource.Length)
			{
				bBackMatch = true;
			}
			bool bFrontMatch = false;
			if (m_nSourceFront >= 0)
			{
				bFrontMatch = (' ' == strSource[m_nSourceFront]) || (',' == strSource[m_nSourceFront]) || (':' == strSource[m_nSourceFront]) || (';' == strSource[m_nSourceFront]);
			}
			else if (m_nSourceFront < 0)
			{
				bFrontMatch = true;
			}
			if (bBackMatch && bFrontMatch)
			{
				return true;
			}
			return false;
		}

		public static bool BackwardMatchWholeWord(string strSearch, string strSource, int searchOffset)
		{
			bool bBackMatch = false;
			// searchOffset is the index just before the match, as BackwardSearch leaves it, so
			// this is the character just after the match. For "cat" in "a cat;" with offset 1, it
			// is 5.
			int m_nSourceBack = searchOffset + strSearch.Length + 1;
			bool bFrontMatch = false;
			int m_nSearchOffset = searchOffset;
			if (m_nSearchOffset < 0)
			{
				bFrontMatch = true;
			}
			else
			{
				bFrontMatch = (' ' == strSource[m_nSearchOffset]) || (',' == strSource[m_nSearchOffset]) || (':' == strSource[m_nSearchOffset]) || (';' == strSource[m_nSearchOffset]);
			}
			if (m_nSourceBack >= strSource.Length)
			{
				bBackMatch = true;
			}
			else
			{
				bBackMatch = (' ' == strSource[m_nSourceBack]) || (',' == strSource[m_nSourceBack]) || (':' == strSource[m_nSourceBack]) || (';' == strSource[m_nSourceBack]);
			}
			if (bBackMatch && bFrontMatch)
			{
				return true;
			}
			return false;
		}
	}
}
