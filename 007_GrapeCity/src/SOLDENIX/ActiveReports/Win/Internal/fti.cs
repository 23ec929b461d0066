using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class TextRun2 : ICloneable
	{
		private int _start;
		private int _len;
		public SprmBuffer m_mods;

		public int Start
		{
			get { return _start; }
			set { _start = value; }
		}

		public int Len
		{
			get { return _len; }
			set { _len = value; }
		}

		internal TextRun2(int start, int len)
		{
			if (start < 0)
			{
				throw new ArgumentException("Positive value expected", "start");
			}
			if (len < 0)
			{
				throw new ArgumentException("Positive value expected", "len");
			}
			_start = start;
			_len = len;
		}

		public object Clone()
		{
			TextRun2 run = new TextRun2(_start, _len);
			if (m_mods != null)
			{
				run.m_mods = (SprmBuffer)m_mods.Clone();
			}
			return run;
		}

		public bool IsSameFormat(SprmBuffer modList)
		{
			if (modList == null)
			{
				throw new ArgumentNullException("modList");
			}
			if (m_mods == null || m_mods.Length == 0)
			{
				return modList.Length == 0;
			}
			return object.Equals(modList.GetData(), m_mods.GetData());
		}
	}

	internal sealed class TextRunList : ICloneable
	{
		private List<TextRun2> _list;

		private readonly CharacterProperties m_cache = new CharacterProperties();

		public TextRunList()
		{
			_list = new List<TextRun2>();
		}

		public void CleanupItems()
		{
			_list.Clear();
			_list = null;
		}

		public CharacterProperties GetCachedChp(CharacterProperties baseChp, TextRun2 run)
		{
			baseChp.CopyTo(m_cache);
			if (run.m_mods != null)
			{
				run.m_mods.ApplyCharFormat(m_cache);
			}
			return m_cache;
		}

		public TextRun2 FindTextRun(int position)
		{
			TextRun2 run;
			// The list is kept sorted by Start with non-overlapping runs; the search relies on
			// that ordering. An empty list gives mid = -1 and returns null.
			int count = _list.Count;
			int low = 0;
			int high = count - 1;
			while (true)
			{
				// For two indices, e.g. low 3 and high 4, the midpoint rounds down to 3, so the
				// loop always makes progress when low is advanced past mid.
				int mid = ((low + high) >> 1);
				if (mid == -1)
				{
					return null;
				}
				run = _list[mid];
				if (low == high)
				{
					break;
				}
				if (position >= run.Start)
				{
					if (position < run.Start + run.Len)
					{
						return run;
					}
					// Clamping at the last index keeps low within the list when the position lies
					// past every run; the loop then ends with low == high and the final range
					// check returns null.
					low = ((mid != count - 1) ? (mid + 1) : mid);
				}
				else
				{
					high = ((mid != 0) ? (mid - 1) : 0);
				}
			}
			// The loop exits with a single candidate that has not been range-checked yet, so the
			// containment test must be repeated here.
			if (position >= run.Start && position < run.Start + run.Len)
			{
				return run;
			}
			return null;
		}

		public TextRun2 FindNextRun(int position)
		{
			int index;
			TextRun2 run = null;
			int count = _list.Count;
			// Scans backward for the last run starting at or before the position; the run after it
			// is the one returned.
			for (index = count - 1; index >= 0; index--)
			{
				run = _list[index];
				if (position >= run.Start)
				{
					break;
				}
			}
			// When no run starts at or before the position, index ends at -1 and becomes 0 here,
			// so the first run is returned as the next run.
			index++;
			if (index == count)
			{
				return null;
			}
			return run;
		}

		/// <summary>
		/// Applies mods to the character range [start, start + length) by splitting, extending or
		/// merging runs. Returns false with insertIndex set when the range starts past every
		/// existing run, so the caller can add a run there with FormatEx.
		/// </summary>
		public bool Format(int start, int length, SprmBuffer mods, out int insertIndex)
		{
			insertIndex = -1;
			int index;
			TextRun2 run = null;
			int count = _list.Count;
			for (index = 0; index < count; index++)
			{
				run = _list[index];
				// Finds the first run whose end lies beyond start, meaning the run that contains
				// start or the first run after it.
				if (start < run.Start + run.Len)
				{
					break;
				}
			}
			if (index != count)
			{
				if (start >= run.Start)
				{
					if (start == run.Start)
					{
						if (start + length <= run.Start + run.Len)
						{
							if (run.IsSameFormat(mods))
							{
								return true;
							}
							if (start + length == run.Start + run.Len)
							{
								if (run.m_mods == null)
								{
									run.m_mods = new SprmBuffer();
								}
								run.m_mods.Merge(mods);
								return true;
							}
							// The range covers only the head of the run. For a run at 10 with
							// length 8 and a range of length 3, the run becomes 13 with length 5
							// and a new run at 10 with length 3 is inserted before it.
							run.Len -= length;
							run.Start = start + length;
							TextRun2 headRun = new TextRun2(start, length);
							if (run.m_mods != null)
							{
								headRun.m_mods = new SprmBuffer();
								headRun.m_mods.CopyFrom(run.m_mods);
							}
							if (headRun.m_mods == null)
							{
								headRun.m_mods = new SprmBuffer();
							}
							headRun.m_mods.Merge(mods);
							_list.Insert(index, headRun);
							return true;
						}
						if (!run.IsSameFormat(mods))
						{
							if (run.m_mods == null)
							{
								run.m_mods = new SprmBuffer();
							}
							run.m_mods.Merge(mods);
						}
						// The whole run is covered and more remains, so processing continues from
						// the end of this run with the leftover length.
						length -= run.Len;
						start = run.Start + run.Len;
						index++;
					}
					else
					{
						// Strictly inside the run: it is cut into three runs, the original prefix,
						// a restyled middle, and a tail that keeps the original format.
						if (start + length < run.Start + run.Len)
						{
							if (run.IsSameFormat(mods))
							{
								return true;
							}
							TextRun2 middleRun = new TextRun2(start, length);
							if (run.m_mods != null)
							{
								middleRun.m_mods = new SprmBuffer();
								middleRun.m_mods.CopyFrom(run.m_mods);
							}
							if (middleRun.m_mods == null)
							{
								middleRun.m_mods = new SprmBuffer();
								middleRun.m_mods.CopyFrom(mods);
							}
							else
							{
								middleRun.m_mods.Merge(mods);
							}
							_list.Insert(index + 1, middleRun);
							// The tail keeps the original formatting. For a run at 10 with length
							// 10 and a range at 12 with length 3, the tail starts at 15 with
							// length 5 and the prefix is cut to length 2.
							middleRun = new TextRun2(start + length, run.Start + run.Len - (start + length));
							if (run.m_mods != null)
							{
								middleRun.m_mods = new SprmBuffer();
								middleRun.m_mods.CopyFrom(run.m_mods);
							}
							_list.Insert(index + 2, middleRun);
							// The prefix is shortened last because the tail length above is
							// computed from the run's original end.
							run.Len = start - run.Start;
							return true;
						}
						if (start + length == run.Start + run.Len)
						{
							if (run.IsSameFormat(mods))
							{
								return true;
							}
							TextRun2 tailRun = new TextRun2(start, length);
							if (run.m_mods != null)
							{
								tailRun.m_mods = new SprmBuffer();
								tailRun.m_mods.CopyFrom(run.m_mods);
							}
							if (tailRun.m_mods == null)
							{
								tailRun.m_mods = new SprmBuffer();
								tailRun.m_mods.CopyFrom(mods);
							}
							else
							{
								tailRun.m_mods.Merge(mods);
							}
							_list.Insert(index + 1, tailRun);
							run.Len = start - run.Start;
							return true;
						}
						if (run.IsSameFormat(mods))
						{
							length = start + length - (run.Start + run.Len);
							start = run.Start + run.Len;
							index++;
						}
						else
						{
							// The range starts inside the run and goes past its end, so the piece
							// from start to the run's end is split off and restyled. The leftover
							// length is then carried into the loop below.
							TextRun2 splitRun = new TextRun2(start, run.Start + run.Len - start);
							if (run.m_mods != null)
							{
								splitRun.m_mods = new SprmBuffer();
								splitRun.m_mods.CopyFrom(run.m_mods);
							}
							if (splitRun.m_mods == null)
							{
								splitRun.m_mods = new SprmBuffer();
								splitRun.m_mods.CopyFrom(mods);
							}
							else
							{
								splitRun.m_mods.Merge(mods);
							}
							_list.Insert(index + 1, splitRun);
							// Index is advanced twice, past the original run and past the split
							// piece, so the loop resumes at the next existing run.
							index++;
							run.Len = start - run.Start;
							length -= splitRun.Len;
							start = splitRun.Start + splitRun.Len;
							index++;
						}
					}
				}
				for (count = _list.Count; index < count; index++)
				{
					run = GetAt(index);
					// A gap between the range's end and the next run is filled with one new run
					// holding the remaining length.
					if (run.Start > start + length)
					{
						TextRun2 gapRun = new TextRun2(start, length);
						if (run.m_mods != null)
						{
							gapRun.m_mods = new SprmBuffer();
							gapRun.m_mods.CopyFrom(mods);
						}
						_list.Insert(index, gapRun);
						return true;
					}
					bool sameFormat = run.IsSameFormat(mods);
					if (run.Start > start)
					{
						if (sameFormat)
						{
							// A run with matching format absorbs the uncovered gap in front of it,
							// so no extra run is needed.
							run.Len += run.Start - start;
							run.Start = start;
						}
						else
						{
							TextRun2 fillRun = new TextRun2(start, run.Start - start);
							if (mods != null)
							{
								fillRun.m_mods = new SprmBuffer();
								fillRun.m_mods.CopyFrom(mods);
							}
							_list.Insert(index, fillRun);
							// After the fill run is inserted, count and index both move by one so
							// the loop still points at the same existing run.
							length -= run.Start - fillRun.Start;
							start = run.Start;
							count++;
							index++;
							if (length == 0)
							{
								return true;
							}
						}
					}
					if (start + length >= run.Start + run.Len)
					{
						if (sameFormat)
						{
							length -= run.Len;
							start = run.Start + run.Len;
						}
						else
						{
							if (run.m_mods == null)
							{
								run.m_mods = new SprmBuffer();
							}
							run.m_mods.Merge(mods);
							length -= run.Len;
							start = run.Start + run.Len;
						}
						// This check is true only when the remaining length became zero at exactly
						// this run's end, and then the formatting is complete.
						if (start + length == run.Start + run.Len)
						{
							return true;
						}
						continue;
					}
					if (sameFormat)
					{
						return true;
					}
					// The range ends inside this run, so its head is split off and restyled, and
					// the run keeps the unchanged remainder.
					TextRun2 leadRun = new TextRun2(start, length);
					if (run.m_mods != null)
					{
						leadRun.m_mods = new SprmBuffer();
						leadRun.m_mods.CopyFrom(run.m_mods);
					}
					if (leadRun.m_mods == null)
					{
						leadRun.m_mods = new SprmBuffer();
						leadRun.m_mods.CopyFrom(mods);
					}
					else
					{
						leadRun.m_mods.Merge(mods);
					}
					_list.Insert(index, leadRun);
					run.Len -= length;
					run.Start = start + length;
					return true;
				}
			}
			// Reached only when start lies past the end of every run; index then equals the run
			// count, which is the append position.
			insertIndex = index;
			return false;
		}

		/// <summary>
		/// Inserts a new run at a given index without checking neighbours. The caller must supply
		/// an index and range that keep the list sorted and non-overlapping.
		/// </summary>
		public void FormatEx(int start, int length, SprmBuffer mods, int index)
		{
			TextRun2 run = new TextRun2(start, length);
			run.m_mods = new SprmBuffer();
			run.m_mods.CopyFrom(mods);
			_list.Insert(index, run);
		}

		/// <summary>
		/// Grows the run that contains position by length and shifts every later run. A position
		/// outside all runs leaves the list unchanged, except that the first insert into an empty
		/// list creates a single run starting at 0.
		/// </summary>
		public void InsertData(long position, int length)
		{
			int index;
			TextRun2 run;
			if (_list.Count == 0)
			{
				run = new TextRun2(0, length);
				_list.Add(run);
				return;
			}
			int count = _list.Count;
			int low = 0;
			int high = count - 1;
			do
			{
				index = ((low + high) >> 1);
				run = _list[index];
				if (position >= run.Start)
				{
					if (position < run.Start + run.Len)
					{
						break;
					}
					low = ((index != count - 1) ? (index + 1) : index);
				}
				else
				{
					high = ((index != 0) ? (index - 1) : index);
				}
			}
			while (low != high);
			// The do/while exits with low == high without having tested that candidate, so
			// containment is checked here. A miss sets index to -1.
			if (low == high)
			{
				index = -1;
				run = _list[low];
				if (position >= run.Start && position < run.Start + run.Len)
				{
					index = low;
				}
			}
			if (index == -1)
			{
				return;
			}
			// Only the containing run can reach this point, and its Start is at or before
			// position, so in practice this branch lengthens the run.
			if (run.Start > position)
			{
				run.Start += length;
			}
			else
			{
				run.Len += length;
			}
			// Every run after the one that grew is shifted by length, keeping the runs contiguous.
			index++;
			while (index < count)
			{
				run = GetAt(index);
				run.Start += length;
				index++;
			}
		}

		/// <summary>
		/// The count argument is ignored and the last run always grows by exactly one. This throws
		/// if the list is empty.
		/// </summary>
		public void AppendData(int count)
		{
			_list[_list.Count - 1].Len++;
		}

		/// <summary>
		/// Removes [start, start + length) from the runs: it trims partly covered runs, drops fully
		/// covered ones, and shifts later runs left by length. A zero length, or a start past the
		/// end of the last run, changes nothing.
		/// </summary>
		public void DeleteData(int start, int length)
		{
			int index;
			TextRun2 run = null;
			if (length == 0)
			{
				return;
			}
			int count = _list.Count;
			for (index = 0; index < count; index++)
			{
				run = GetAt(index);
				// Finds the first run whose last character is at or after start.
				if (start <= run.Start + run.Len - 1)
				{
					break;
				}
			}
			if (index == count)
			{
				return;
			}
			if (start + length - 1 >= run.Start)
			{
				if (start >= run.Start)
				{
					if (start + length <= run.Start + run.Len)
					{
						run.Len -= length;
					}
					else
					{
						run.Len = start - run.Start;
					}
					// Runs that drop to zero length are removed so no empty runs stay in the list.
					// Count is decreased to match.
					if (run.Len == 0)
					{
						_list.RemoveAt(index);
						count--;
					}
					else
					{
						index++;
					}
				}
				else if (start + length > run.Start)
				{
					run.Len -= start + length - run.Start;
					run.Start = start;
					if (run.Len <= 0)
					{
						_list.RemoveAt(index);
						count--;
					}
					else
					{
						index++;
					}
				}
			}
			while (index < count)
			{
				run = GetAt(index);
				// Runs that end before the end of the deleted range are removed entirely.
				if (run.Start + run.Len < start + length)
				{
					_list.RemoveAt(index);
					count--;
					continue;
				}
				break;
			}
			// If the deleted range ends inside this run, the run is trimmed and moved to start so
			// it follows the deleted gap. For a run at 20 with length 10 and a deletion from 15
			// with length 8, it becomes a run at 15 with length 7.
			if (index < count && start + length - 1 >= run.Start && start + length - 1 <= run.Start + run.Len - 1)
			{
				run.Len = run.Start + run.Len - (start + length);
				run.Start = start;
				index++;
			}
			// Remaining runs lie wholly after the deleted range, so each moves left by length.
			while (index < count)
			{
				run = GetAt(index);
				run.Start -= length;
				index++;
			}
		}

		private TextRun2 GetAt(int index)
		{
			return _list[index];
		}

		public int Count => _list.Count;

		public TextRun2 this[int index] => _list[index];

		public object Clone()
		{
			List<TextRun2> list = new List<TextRun2>();
			foreach (TextRun2 item in _list)
			{
				list.Add((TextRun2)item.Clone());
			}
			return new TextRunList { _list = list };
		}
	}

	internal sealed class StyleDefinition : ICloneable
	{
		public enum StyleKind
		{
			CharStyle,
			ParaStyle
		}

		internal const int stiAtnRef = 39;

		internal const int stiAtnText = 30;

		internal const int stiBlockQuote = 84;

		internal const int stiBodyText = 66;

		internal const int stiBodyText1I = 77;

		internal const int stiBodyText1I2 = 78;

		internal const int stiBodyText2 = 67;

		internal const int stiBodyText2b = 80;

		internal const int stiBodyText3 = 81;

		internal const int stiBodyTextInd2 = 82;

		internal const int stiBodyTextInd3 = 83;

		internal const int stiCaption = 34;

		internal const int stiClosing = 63;

		internal const int stiDate = 76;

		internal const int stiEdnRef = 42;

		internal const int stiEdnText = 43;

		internal const int stiEmphasis = 88;

		internal const int stiEnvAddr = 36;

		internal const int stiEnvRet = 37;

		internal const int stiFooter = 32;

		internal const int stiFtnRef = 38;

		internal const int stiFtnText = 29;

		internal const int stiHeader = 31;

		internal const int stiHyperlink = 85;

		internal const int stiHyperlinkFollowed = 86;

		internal const int stiIndex1 = 10;

		internal const int stiIndex2 = 11;

		internal const int stiIndex3 = 12;

		internal const int stiIndex4 = 13;

		internal const int stiIndex5 = 14;

		internal const int stiIndex6 = 15;

		internal const int stiIndex7 = 16;

		internal const int stiIndex8 = 17;

		internal const int stiIndex9 = 18;

		internal const int stiIndexFirst = 10;

		internal const int stiIndexHeading = 33;

		internal const int stiIndexLast = 18;

		internal const int stiLev1 = 1;

		internal const int stiLev2 = 2;

		internal const int stiLev3 = 3;

		internal const int stiLev4 = 4;

		internal const int stiLev5 = 5;

		internal const int stiLev6 = 6;

		internal const int stiLev7 = 7;

		internal const int stiLev8 = 8;

		internal const int stiLev9 = 9;

		internal const int stiLevFirst = 1;

		internal const int stiLevLast = 9;

		internal const int stiList = 47;

		internal const int stiList2 = 50;

		internal const int stiList3 = 51;

		internal const int stiList4 = 52;

		internal const int stiList5 = 53;

		internal const int stiListBullet = 48;

		internal const int stiListBullet2 = 54;

		internal const int stiListBullet3 = 55;

		internal const int stiListBullet4 = 56;

		internal const int stiListBullet5 = 57;

		internal const int stiListCont = 68;

		internal const int stiListCont2 = 69;

		internal const int stiListCont3 = 70;

		internal const int stiListCont4 = 71;

		internal const int stiListCont5 = 72;

		internal const int stiListNumber = 49;

		internal const int stiListNumber2 = 58;

		internal const int stiListNumber3 = 59;

		internal const int stiListNumber4 = 60;

		internal const int stiListNumber5 = 61;

		internal const int stiLnn = 40;

		internal const int stiMacro = 45;

		internal const int stiMax = 91;

		internal const int stiMsgHeader = 73;

		internal const int stiNavPane = 89;

		internal const int stiNil = 4095;

		internal const int stiNormal = 0;

		internal const int stiNormalChar = 65;

		internal const int stiNormIndent = 28;

		internal const int stiNoteHeading = 79;

		internal const int stiPgn = 41;

		internal const int stiPlainText = 90;

		internal const int stiSalutation = 75;

		internal const int stiSignature = 64;

		internal const int stiStrong = 87;

		internal const int stiSubtitle = 74;

		internal const int stiTitle = 62;

		internal const int stiToa = 44;

		internal const int stiToaHeading = 46;

		internal const int stiToc1 = 19;

		internal const int stiToc2 = 20;

		internal const int stiToc3 = 21;

		internal const int stiToc4 = 22;

		internal const int stiToc5 = 23;

		internal const int stiToc6 = 24;

		internal const int stiToc7 = 25;

		internal const int stiToc8 = 26;

		internal const int stiToc9 = 27;

		internal const int stiToCaption = 35;

		internal const int stiTocFirst = 19;

		internal const int stiTocLast = 27;

		internal const int stiUser = 4094;

		public int m_baseID;

		public int Id;

		public string m_name;

		public int m_nextStyleID;

		public ParagraphProperties ParagraphFormat;

		public StyleKind m_type;

		public StyleDefinition()
		{
			ParagraphFormat = new ParagraphProperties();
		}

		public bool HasParent()
		{
			// The values 4095 (stiNil) and 222 both mean the style has no parent.
			if (m_baseID != 4095)
			{
				return m_baseID != 222;
			}
			return false;
		}

		public object Clone()
		{
			StyleDefinition style = new StyleDefinition();
			style.m_baseID = m_baseID;
			style.Id = Id;
			style.m_name = m_name;
			style.m_nextStyleID = m_nextStyleID;
			ParagraphFormat.CopyTo(style.ParagraphFormat);
			style.m_type = m_type;
			return style;
		}
	}

	internal sealed class StyleSheet2 : ICloneable
	{
		internal struct FontEntry
		{
			public readonly string Name;

			public readonly float Size;

			public FontEntry(string name, float size)
			{
				Name = name;
				Size = size;
			}
		}

		private readonly IList<FontEntry> _fontTable;

		private readonly IList<StyleDefinition> _styles;

		public StyleSheet2()
		{
			_fontTable = new List<FontEntry>();
			_styles = new List<StyleDefinition>();
		}

		private StyleSheet2(IList<FontEntry> fontTable, IList<StyleDefinition> styles)
		{
			_fontTable = fontTable;
			_styles = styles;
		}

		public int Count => _styles.Count;

		public StyleDefinition this[int index] => _styles[index];

		public object Clone()
		{
			IList<FontEntry> fontTable = new List<FontEntry>(_fontTable);
			IList<StyleDefinition> list = new List<StyleDefinition>(_styles.Count);
			foreach (StyleDefinition style in _styles)
			{
				list.Add((StyleDefinition)style.Clone());
			}
			return new StyleSheet2(fontTable, list);
		}

		private static StyleDefinition CreateDefaultStyleObject()
		{
			StyleDefinition style = new StyleDefinition
			{
				Id = 0,
				m_baseID = 4095,
				m_nextStyleID = 0,
				m_name = "Normal",
				m_type = StyleDefinition.StyleKind.ParaStyle,
				ParagraphFormat = 
				{
					dxaRight = 0,
					dxaLeft = 0,
					dxaFirst = 0,
					dyaBefore = 0,
					dyaAfter = 0,
					Justification = 0,
					nowordbreak = false,
					nowordwrap = false,
					overflowpunc = false,
					dxTab = null,
					tabDesc = null
				}
			};
			style.ParagraphFormat.lineSpacing.SetMulti(1f);
			style.ParagraphFormat.CharacterProps.bBold = false;
			style.ParagraphFormat.CharacterProps.bItalic = false;
			style.ParagraphFormat.CharacterProps.bStrike = false;
			style.ParagraphFormat.CharacterProps.bHidden = false;
			style.ParagraphFormat.CharacterProps.bRMarkDel = false;
			style.ParagraphFormat.CharacterProps.bProtect = false;
			style.ParagraphFormat.CharacterProps.underlineStyle = 0;
			style.ParagraphFormat.CharacterProps.supersubscript = 0;
			style.ParagraphFormat.CharacterProps.bCaps = false;
			// fontSizeH is 20 here, while the font table entry added with this style is 10 points.
			// This matches a unit of half points.
			style.ParagraphFormat.CharacterProps.fontSizeH = 20;
			style.ParagraphFormat.CharacterProps.textColor = 0;
			style.ParagraphFormat.CharacterProps.backColor = 0;
			style.ParagraphFormat.CharacterProps.iFontIndex = 0;
			style.ParagraphFormat.CharacterProps.fSpec = 0;
			style.ParagraphFormat.CharacterProps.pict = null;
			style.ParagraphFormat.CharacterProps.table = null;
			style.ParagraphFormat.CharacterProps.vPosition = 0;
			return style;
		}

		public void BuildStandardStyleTable()
		{
			Clear();
			StyleDefinition item = CreateDefaultStyleObject();
			// The default style uses iFontIndex 0, so this font must be the first entry. Clear
			// runs first to ensure that.
			AddFontItem("Times New Roman", 10f);
			_styles.Add(item);
		}

		public void Clear()
		{
			_styles.Clear();
			_fontTable.Clear();
		}

		public int FindStyle(string name)
		{
			int count = _styles.Count;
			for (int i = 0; i < count; i++)
			{
				if (this[i].m_name == name)
				{
					return i;
				}
			}
			return -1;
		}

		public StyleDefinition GetParentStyle(StyleDefinition style)
		{
			if (style.HasParent())
			{
				// The base ID is used directly as an index into the style list, so styles must be
				// stored at the position equal to their base ID. Out-of-range IDs return null.
				if (style.m_baseID >= 0)
				{
					if (style.m_baseID < _styles.Count)
					{
						return _styles[style.m_baseID];
					}
					return null;
				}
				return null;
			}
			return null;
		}

		public int CreateStyle(string name, int id)
		{
			StyleDefinition style = new StyleDefinition();
			style.m_name = name;
			// An id of -1 maps to stiUser, the user-defined style ID. The return value is the list
			// index of the new style, not its ID.
			if (id == -1)
			{
				id = 4094;
			}
			style.Id = id;
			int count = _styles.Count;
			_styles.Add(style);
			return count;
		}

		public void AddFontItem(string name, float size)
		{
			FontEntry item = new FontEntry(name, size);
			_fontTable.Add(item);
		}
	}

	internal sealed class TableList : List<ReportTable>, ICloneable
	{
		internal bool IsDesignTime;

		public TableList()
		{
		}

		private TableList(IEnumerable<ReportTable> tables)
			: base(tables)
		{
		}

		public object Clone()
		{
			IList<ReportTable> list = new List<ReportTable>();
			foreach (ReportTable item in this)
			{
				list.Add((ReportTable)item.Clone());
			}
			return new TableList(list);
		}

		internal ReportTable GetTableAtPos(int position)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				ReportTable table = this[i];
				// Tables are matched by exact content position, and the first match wins.
				if (position == table.ContentPosition)
				{
					return table;
				}
			}
			return null;
		}

		internal void RenderToGraphics(System.Drawing.Graphics graphics, int position, PointF location, float width, float height)
		{
			ReportTable tableAtPos = GetTableAtPos(position);
			if (tableAtPos != null)
			{
				GraphicsRenderContext2 rc = new GraphicsRenderContext2(graphics, location);
				tableAtPos.Render(rc);
			}
		}

		public void RenderToPage(GrapeCity.ActiveReports.Document.Section.DrawCanvas page, int position, System.Drawing.PointF location, System.Drawing.PointF offset, float width, float startPos, float endPos)
		{
			ReportTable tableAtPos = GetTableAtPos(position);
			if (tableAtPos != null)
			{
				RectangleF bounds = new RectangleF(tableAtPos.Location.X + offset.X, tableAtPos.Location.Y + offset.Y, width, endPos);
				PageSegment rc;
				rc.page = page;
				rc.pageOffset = offset;
				rc.startPos = startPos;
				rc.endPos = endPos;
				rc.bounds = bounds;
				rc.backColor = System.Drawing.Color.Transparent;
				rc.tag = null;
				tableAtPos.Render(rc);
			}
		}

		internal void LayoutTables(float width)
		{
			foreach (ReportTable item in this)
			{
				foreach (ReportTableRow row in item.Rows)
				{
					// This flag is set only on tables that reach this inner loop. A table with no
					// rows keeps its previous value.
					item.isDesignTime = IsDesignTime;
					if (row.Visible)
					{
						// Width and location are set once per table, from its first visible row.
						item.SetWidthAndLocation(row, width);
						break;
					}
				}
				item.ComputeRowColSpans();
				item.ComputePadding();
				item.UpdateBordersForCell();
				item.UpdateRowsForHTMLTables();
			}
		}

		internal void ReLayoutTables(float width)
		{
			foreach (ReportTable item in this)
			{
				foreach (ReportTableRow row in item.Rows)
				{
					if (row.Visible)
					{
						if (!item.NeedsReLayout)
						{
							break;
						}
						item.TableLayout = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.TableLayoutType.FixedLayout;
						// The width left for cells excludes the left and right borders and the
						// cell spacing. For example, a width of 500 with borders of 1 and 1 and
						// spacing of 2 and 2 leaves 494.
						float availableWidth = width - (item.BorderWidth.Left + item.BorderWidth.Right);
						availableWidth -= item.CellSpacingLeft + item.CellSpacingRight;
						if (item.IsHTMLTable)
						{
							item.ComputeCellWidthsForHtmlTables(availableWidth);
						}
						else
						{
							item.ComputeCellWidthsForRTFTables(availableWidth);
						}
						// Clearing the flag stops later calls from laying out the same table again
						// until VerifyTableWidths marks it once more.
						item.NeedsReLayout = false;
						break;
					}
				}
			}
		}

		internal bool VerifyTableWidths(float maxWidth)
		{
			bool result = false;
			foreach (ReportTable item in this)
			{
				if (item.Bounds.Width > maxWidth)
				{
					item.NeedsReLayout = true;
					result = true;
				}
			}
			return result;
		}

		internal void UpdateTablePositions(long position, int delta)
		{
			int count = Count;
			if (count <= 0)
			{
				return;
			}
			int index = 0;
			while (index < count)
			{
				ReportTable table = this[index];
				// If the edit position falls inside a table, only the cells at or after it move,
				// and the table's end grows by delta for each affected cell.
				if (table.ContentPosition < position && table.endPos > position)
				{
					int rowCount = table.Rows.Count;
					for (int i = 0; i < rowCount; i++)
					{
						ReportTableRow row = (ReportTableRow)table.Rows[i];
						int cellCount = row.Cells.Count;
						for (int j = 0; j < cellCount; j++)
						{
							TableCell2 cell = (TableCell2)row.Cells[j];
							int currentPosition = cell.CurrentPosition;
							int endPosition = cell.EndPosition;
							// Cells that end before the edit position are left unchanged.
							if (currentPosition <= position && endPosition < position)
							{
								continue;
							}
							if (currentPosition <= position && endPosition > position)
							{
								cell.EndPosition = endPosition + delta;
								table.endPos += delta;
							}
							else if (currentPosition >= position && endPosition > position)
							{
								cell.CurrentPosition = currentPosition + delta;
								cell.EndPosition = endPosition + delta;
								table.endPos += delta;
							}
						}
					}
				}
				else if (table.ContentPosition > position)
				{
					table.ContentPosition += delta;
					int rowCount2 = table.Rows.Count;
					for (int k = 0; k < rowCount2; k++)
					{
						ReportTableRow row2 = (ReportTableRow)table.Rows[k];
						int cellCount2 = row2.Cells.Count;
						for (int l = 0; l < cellCount2; l++)
						{
							TableCell2 cell2 = (TableCell2)row2.Cells[l];
							cell2.CurrentPosition += delta;
							cell2.EndPosition += delta;
						}
					}
					table.endPos += delta;
				}
				index++;
			}
		}

		public override string ToString()
		{
			// Returns the text of the first table only, or an empty string when the list is empty.
			foreach (ReportTable item in this)
			{
				return item.ToString();
			}
			return string.Empty;
		}
	}
}
