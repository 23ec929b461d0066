/*
 * Wraps a string into lines no longer than a given size, measured with a render engine along the
 * width, or along the height when the engine's writing mode is vertical. buildWrappedStrings
 * splits the text into words that end at separators. It collects words until an average-character
 * estimate is reached, then measures the candidate line and removes words that overflow. A single
 * word too long for any line is either placed alone, when the caller supplies separators, or cut
 * into pieces by BreakWord when the default separators are in use. The result holds the lines and
 * a flag that turns false when a word was cut or left overflowing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultWordWrapPolicy : global::GrapeCity.DataVisualization.Chart.IStringWrapPolicy, global::GrapeCity.DataVisualization.Chart.IQueryInterface, global::GrapeCity.DataVisualization.Chart.IStringWrapPolicyBuilder
	{
		/// <summary>
		/// Creates the shared instance and the default separators, a space and a hyphen, which are
		/// used when a caller passes no separator list.
		/// </summary>
		static _DefaultWordWrapPolicy()
		{
			_defaultWordWrapPolicy = new _DefaultWordWrapPolicy();
			_DefaultWordWrapPolicy.defaultSeparators = new global::System.Collections.Generic.List<string>(new string[]{" ", "-"});
		}
		
		public static readonly global::GrapeCity.DataVisualization.Chart._DefaultWordWrapPolicy _defaultWordWrapPolicy;
		
		private static readonly global::System.Collections.Generic.List<string> defaultSeparators;
		
		private ISize Measure(IRenderEngine renderEngine, string text)
		{
			return renderEngine.measureString(text);
		}
		
		/// <summary>
		/// Splits text into parts that each end with a separator, keeping the separator in the
		/// part; a run of the same separator breaks only after its last character. For example "a
		/// b-c" gives "a ", "b-", "c", and "a  b" gives "a  ", "b". Empty text gives an empty list.
		/// </summary>
		private global::System.Collections.Generic.List<string> SplitBySeparators(string text, global::System.Collections.Generic.List<string> separators)
		{
			global::System.Collections.Generic.List<string> parts = new global::System.Collections.Generic.List<string>();
			double partIndex = 0d;
			int charIndex = 0;
			while (charIndex < text.Length)
			{
				// A new empty part is opened for the first character and for the character after
				// each break, so a break on the final character leaves no empty trailing part.
				if (parts.Count == partIndex)
				{
					ArrayExtension.push<string>(parts, new string[]{""});
				}
				string current = StringExtension.charAt(text, charIndex);
				string next = "";
				if (charIndex + 1 < text.Length)
				{
					next = StringExtension.charAt(text, charIndex + 1);
				}
				bool isBreak = false;
				for (int separatorIndex = 0; separatorIndex < separators.Count; separatorIndex++)
				{
					string separator = ArrayExtension.get<string>(separators, separatorIndex);
					if (current == separator && next != separator)
					{
						isBreak = true;
						break;
					}
				}
				if (isBreak)
				{
					ArrayExtension.set<string>(parts, partIndex, ArrayExtension.get<string>(parts, partIndex) + current);
					partIndex++;
				}
				else
				{
					ArrayExtension.set<string>(parts, partIndex, ArrayExtension.get<string>(parts, partIndex) + current);
				}
				charIndex++;
			}
			return parts;
		}
		
		/// <summary>
		/// Removes only trailing " " characters; text that does not end in one is returned
		/// unchanged.
		/// </summary>
		private string TrimTrailingSpaces(string text)
		{
			double end = text.Length - 1;
			while (StringExtension.charAt(text, end) == " ")
			{
				end--;
			}
			if (end == text.Length - 1)
			{
				return text;
			}
			text = StringExtension.substring(text, 0d, end + 1d);
			return text;
		}
		
		/// <summary>
		/// Cuts a word longer than maxLength into pieces by guessing a character count from the
		/// word's average character length, then growing or shrinking that count while measuring
		/// each candidate. Example: a 10-character word measuring 100 with maxLength 30 gives
		/// charLength 10 and a starting count of 3; if those 3 characters measure exactly 30 they
		/// become a piece and the loop continues on the other 7.
		/// </summary>
		private global::System.Collections.Generic.List<string> BreakWord(string text, double maxLength, IRenderEngine renderEngine, bool isVertical)
		{
			global::System.Collections.Generic.List<string> pieces = new global::System.Collections.Generic.List<string>();
			ISize textSize = this.Measure(renderEngine, text);
			bool vertical = isVertical;
			double remainingLength = vertical ? textSize.height : textSize.width;
			double charLength = remainingLength / text.Length;
			double estimatedCount = Math.ceil(new double?(maxLength / charLength));
			while (remainingLength > maxLength && text != null && text != "")
			{
				bool shrunk = false;
				double count = estimatedCount;
				while (true)
				{
					if (text.Length < count)
					{
						ArrayExtension.push<string>(pieces, new string[]{text});
						text = "";
						break;
					}
					string piece = StringExtension.substring(text, 0d, count);
					ISize pieceSize = this.Measure(renderEngine, piece);
					double pieceLength = vertical ? pieceSize.height : pieceSize.width;
					// In horizontal mode a trailing hyphen is not counted, so a piece ending in
					// "-" may extend past maxLength by the hyphen's width.
					if (!vertical && StringExtension.charAt(piece, piece.Length - 1) == "-")
					{
						pieceLength -= this.Measure(renderEngine, "-").width;
					}
					// A piece is accepted on an exact fit or, after at least one shrink, on the
					// first count that fits; until then a fitting piece keeps growing to find the
					// longest one.
					if (pieceLength == maxLength || (shrunk && pieceLength < maxLength))
					{
						ArrayExtension.push<string>(pieces, new string[]{piece});
						text = StringExtension.substring(text, count);
						remainingLength -= pieceLength;
						break;
					}
					if (pieceLength > maxLength)
					{
						// When even a single character is too long it becomes a piece by itself,
						// unless the rest of the text is blank, in which case the whole remaining
						// text becomes the last piece.
						if (piece.Length != 1)
						{
							count--;
							shrunk = true;
							continue;
						}
						string rest = StringExtension.trim(StringExtension.substring(text, (double)piece.Length));
						if (rest == null || rest == "")
						{
							ArrayExtension.push<string>(pieces, new string[]{text});
							text = "";
						}
						else
						{
							ArrayExtension.push<string>(pieces, new string[]{piece});
							text = StringExtension.substring(text, count);
							remainingLength -= pieceLength;
						}
						break;
					}
					// The count grows by the estimated number of characters still free, but by at
					// least one, so each try moves toward the limit.
					double step = (maxLength - pieceLength) / charLength;
					step = step >= 1d ? step : 1d;
					count += step;
				}
			}
			// Text left over once it fits within maxLength becomes the last piece, unless it is
			// only spaces.
			if (text != null && text != "" && StringExtension.search(text, new RegExp("^[ ]*$", "")) == -1)
			{
				ArrayExtension.push<string>(pieces, new string[]{text});
			}
			return pieces;
		}
		
		/// <summary>
		/// A null engine, a size of zero or less, or an empty string returns the string unchanged
		/// as a single line marked as fitting.
		/// </summary>
		public IStringWrapResult buildWrappedStrings(IRenderEngine renderEngine, string s, double size, global::System.Collections.Generic.List<string> separators)
		{
			if (renderEngine == null || size <= 0d || !(s.Length > 0))
			{
				return new _StringWrapResult(new global::System.Collections.Generic.List<string>(new string[]{s}), true);
			}
			global::System.Collections.Generic.List<string> lines = new global::System.Collections.Generic.List<string>();
			// Overlong words are cut only when the default separators are in use; with a caller's
			// list such a word stays whole on its own line.
			bool useDefaultSeparators = separators == null;
			separators = separators != null ? separators : defaultSeparators;
			global::System.Collections.Generic.List<string> words = this.SplitBySeparators(s, separators);
			TextWritingMode? writingMode = renderEngine.textWritingMode;
			bool isVertical = writingMode == TextWritingMode.Vertical;
			ISize textSize = this.Measure(renderEngine, s);
			double textLength = isVertical ? textSize.height : textSize.width;
			double charLength = textLength / s.Length;
			// maxChars is only a rough limit: words are added without measuring until their
			// characters reach it. For example, size 50 and a 20-character string measuring 200
			// give charLength 10 and maxChars 5.
			double maxChars = Math.floor(new double?(size / charLength));
			double lineIndex = 0d;
			double charCount = 0d;
			double previousCharCount = 0d;
			double wordIndex = 0d;
			global::System.Collections.Generic.List<string> lineWords = new global::System.Collections.Generic.List<string>();
			bool retry = false;
			bool fits = true;
			while (wordIndex < words.Count)
			{
				if (!retry)
				{
					string word = ArrayExtension.get<string>(words, wordIndex);
					ArrayExtension.push<string>(lineWords, new string[]{word});
					charCount += word.Length;
					// Below the estimate, and with words still left, the next word is added
					// without measuring.
					if (charCount < maxChars && wordIndex < words.Count - 1)
					{
						wordIndex++;
						continue;
					}
					previousCharCount = charCount;
					charCount = 0d;
				}
				string line = ArrayExtension.join<string>(lineWords, "");
				ISize lineSize = this.Measure(renderEngine, this.TrimTrailingSpaces(line));
				double lineLength = isVertical ? lineSize.height : lineSize.width;
				if (!isVertical && StringExtension.charAt(line, line.Length - 1) == "-")
				{
					lineLength -= this.Measure(renderEngine, "-").width;
				}
				// On overflow the last word is removed. If other words remain, retry measures the
				// shorter line, and wordIndex steps back so the removed word starts the next line
				// once this one is committed.
				if (lineLength > size)
				{
					string lastWord = ArrayExtension.pop<string>(lineWords);
					if (lineWords.Count != 0)
					{
						retry = true;
						wordIndex--;
						continue;
					}
					if (!useDefaultSeparators)
					{
						ArrayExtension.push<string>(lines, new string[]{lastWord});
						fits = false;
						wordIndex++;
						continue;
					}
					// A lone overlong word is cut. All pieces but the last become lines, and when
					// there are several pieces the last one replaces the word, so it is wrapped
					// again together with the following words.
					global::System.Collections.Generic.List<string> pieces = this.BreakWord(lastWord, size, renderEngine, isVertical);
					bool singlePiece = pieces.Count == 1;
					if (!singlePiece)
					{
						fits = false;
					}
					for (int pieceIndex = 0; pieceIndex < pieces.Count - 1; pieceIndex++)
					{
						_Utility._assignValueToArray<string>(lines, lineIndex, ArrayExtension.get<string>(pieces, pieceIndex), null);
						lineIndex++;
					}
					if (pieces.Count == 1)
					{
						_Utility._assignValueToArray<string>(lines, lineIndex, ArrayExtension.get<string>(pieces, 0), null);
						lineIndex++;
					}
					if (pieces.Count < 2)
					{
						wordIndex++;
					}
					else
					{
						_Utility._assignValueToArray<string>(words, wordIndex, ArrayExtension.get<string>(pieces, pieces.Count - 1), null);
					}
					retry = false;
					continue;
				}
				// A line is committed when it fits exactly, or when it fits after words were
				// removed on retry.
				if ((lineLength < size && retry) || lineLength == size)
				{
					retry = false;
					_Utility._assignValueToArray<string>(lines, lineIndex, this.TrimTrailingSpaces(line), null);
					lineIndex++;
					lineWords = new global::System.Collections.Generic.List<string>();
					wordIndex++;
					continue;
				}
				// A line that fits below size on its first measure stays open: charCount goes back
				// to its earlier total, so the next word triggers a new measurement at once.
				if (lineLength < size)
				{
					wordIndex++;
					charCount = previousCharCount;
				}
			}
			// Words still collected when the loop ends form the last line.
			if (lineWords.Count != 0)
			{
				_Utility._assignValueToArray<string>(lines, lineIndex, this.TrimTrailingSpaces(ArrayExtension.join<string>(lineWords, "")), null);
			}
			return new _StringWrapResult(lines, fits);
		}
		
		public IStringWrapPolicy buildStringWrapPolicy()
		{
			return this;
		}
		
		/// <summary>
		/// Returns this object for the two interface names it implements and null for any other
		/// name.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IStringWrapPolicy")
			{
				return this;
			}
			if (name == "IStringWrapPolicyBuilder")
			{
				return this;
			}
			return null;
		}
	}
}
