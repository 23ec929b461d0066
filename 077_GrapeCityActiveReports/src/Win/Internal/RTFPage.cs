/*
 * Holds the formatting data for rich text: a list of text runs that are split, merged and shifted
 * as formatting is applied and characters are inserted or deleted; a style sheet of fonts and
 * style definitions; and a list of tables keyed by character position. TextRunList.Format changes
 * the runs in place, and when it returns false a caller can place a new run with FormatEx at the
 * index it reports. TableList lays tables out, re-lays them after VerifyTableWidths marks the ones
 * that are too wide, renders the table found at a given position, and moves table and cell
 * positions when text changes. Each Clone copies the runs, styles and tables element by element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// An ordered list of TextRun2 objects. The searches and the position shifts below expect the
	/// runs to be sorted by Start and not to overlap.
	/// </summary>
	internal sealed class TextRunList : ICloneable
	{
		private List<TextRun2> _list;
		/// <summary>
		/// A single scratch CharacterProperties reused by every GetCachedChp call, so the returned
		/// object is overwritten by the next call.
		/// </summary>
		private readonly CharacterProperties m_cache = new CharacterProperties();
		public TextRunList()
		{
			this._list = new List<TextRun2>();
		}
		/// <summary>
		/// After this the list is null, so any later member that touches _list throws
		/// NullReferenceException.
		/// </summary>
		public void CleanupItems()
		{
			_list.Clear();
			_list = null;
		}
		/// <summary>
		/// Copies the base properties into the shared cache and then applies the run's own
		/// modifications on top; without mods the result equals chp. Callers must read the result
		/// before calling again.
		/// </summary>
		public CharacterProperties GetCachedChp( CharacterProperties chp, TextRun2 run )
		{
			chp.CopyTo( this.m_cache );
			if( run.m_mods != null )
			{
				run.m_mods.ApplyCharFormat( this.m_cache );
			}
			return this.m_cache;
		}
		/// <summary>
		/// Binary search for the run whose [Start, Start+Len) holds position, or null. Example with
		/// runs [0,5),[5,3),[8,4) and position 9: middle 1 holds [5,8), 9 is past it so low becomes
		/// 2; middle 2 gives low == high, and the final check finds 9 in [8,12).
		/// </summary>
		public TextRun2 FindTextRun( int position )
		{
			TextRun2 run;
			int count = this._list.Count;
			int low = 0;
			int high = count - 1;
			while( true )
			{
				// The + binds tighter than >>, so this is (low + high) / 2.
				int middle = low + high >> 1;
				// With an empty list high is -1, and (0 + -1) >> 1 gives -1, so the search stops
				// here with null.
				if( middle == -1 )
				{
					return null;
				}
				run = this._list[ middle ];
				if( low == high )
				{
					break;
				}
				if( position >= run.Start )
				{
					if( position < ( run.Start + run.Len ) )
					{
						return run;
					}
					// At the last index low is held in place rather than moved past the end of the
					// list.
					if( middle != ( count - 1 ) )
					{
						low = middle + 1;
					}
					else
					{
						low = middle;
					}
				}
				else if( middle == 0 )
				{
					high = 0;
				}
				else
				{
					high = middle - 1;
				}
			}
			// The loop stops when one candidate is left without testing it, so the range test is
			// done here.
			if( ( position >= run.Start ) && ( position < ( run.Start + run.Len ) ) )
			{
				return run;
			}
			return null;
		}
		/// <summary>
		/// Scans from the end for the last run whose Start is at or before position. It returns
		/// null when that run is the final one or the list is empty; when position comes before
		/// every run, the first run is returned.
		/// </summary>
		public TextRun2 FindNextRun( int position )
		{
			int index;
			TextRun2 run = null;
			int count = this._list.Count;
			index = count - 1;
			while( index >= 0 )
			{
				run = this._list[ index ];
				if( position >= run.Start )
				{
					break;
				}
				index--;
			}
			index++;
			if( index == count )
			{
				return null;
			}
			return run;
		}
		/// <summary>
		/// Applies modList to the character range [curTextPos, curTextPos+txtLength), splitting
		/// runs at the range edges and merging modList into the covered parts. Runs already in that
		/// format are left alone. Returns true once the whole range has been handled; otherwise
		/// returns false with indexInRunList set to where a new run would go. Example with one run
		/// [0,10) and range [3,7): the run is cut to [0,3), a run [3,4) carrying modList is added,
		/// and the tail [7,3) keeps the old mods.
		/// </summary>
		public bool Format( int curTextPos, int txtLength, SprmBuffer modList, out int indexInRunList )
		{
			indexInRunList = -1;
			int index = 0;
			TextRun2 ex = null;
			int count = this._list.Count;
			// Finds the first run that ends after curTextPos; if no run does, index equals count
			// and the method falls through to return false.
			for( index = 0; index < count; ++index )
			{
				ex = this._list[ index ];
				if( curTextPos < ( ex.Start + ex.Len ) )
				{
					break;
				}
			}
			if( index != count )
			{
				if( curTextPos >= ex.Start )
				{
					if( curTextPos == ex.Start )
					{
						// Range starts at this run's start and ends inside it.
						if( ( curTextPos + txtLength ) <= ( ex.Start + ex.Len ) )
						{
							if( ex.IsSameFormat( modList ) )
							{
								return true;
							}
							// Range covers the run exactly, so the run itself takes the new format
							// and no split is needed.
							if( ( curTextPos + txtLength ) == ( ex.Start + ex.Len ) )
							{
								if( ex.m_mods == null )
								{
									ex.m_mods = new SprmBuffer();
								}
								ex.m_mods.Merge( modList );
								return true;
							}
							// The range is a head part of the run: the existing run keeps the
							// tail, and a new run for the head gets the old mods plus modList.
							ex.Len -= txtLength;
							ex.Start = curTextPos + txtLength;
							TextRun2 run = new TextRun2( curTextPos, txtLength );
							if( ex.m_mods != null )
							{
								run.m_mods = new SprmBuffer();
								run.m_mods.CopyFrom( ex.m_mods );
							}
							if( run.m_mods == null )
							{
								run.m_mods = new SprmBuffer();
							}
							run.m_mods.Merge( modList );
							this._list.Insert( index, run );
							return true;
						}
						// The range runs past this run, so the whole run is reformatted, and the
						// remaining length carries on from the run's end into the loop below.
						if( !ex.IsSameFormat( modList ) )
						{
							if( ex.m_mods == null )
							{
								ex.m_mods = new SprmBuffer();
							}
							ex.m_mods.Merge( modList );
						}
						txtLength -= ex.Len;
						curTextPos = ex.Start + ex.Len;
						index++;
					}
					else
					{
						// Range lies strictly inside the run, which is cut into three runs: head
						// (ex), formatted middle, and a tail that keeps ex's mods.
						if( ( curTextPos + txtLength ) < ( ex.Start + ex.Len ) )
						{
							if( ex.IsSameFormat( modList ) )
							{
								return true;
							}
							TextRun2 run2 = new TextRun2( curTextPos, txtLength );
							if( ex.m_mods != null )
							{
								run2.m_mods = new SprmBuffer();
								run2.m_mods.CopyFrom( ex.m_mods );
							}
							if( run2.m_mods == null )
							{
								run2.m_mods = new SprmBuffer();
								run2.m_mods.CopyFrom( modList );
							}
							else
							{
								run2.m_mods.Merge( modList );
							}
							this._list.Insert( index + 1, run2 );
							run2 = new TextRun2( curTextPos + txtLength, ( ex.Start + ex.Len ) - ( curTextPos + txtLength ) );
							if( ex.m_mods != null )
							{
								run2.m_mods = new SprmBuffer();
								run2.m_mods.CopyFrom( ex.m_mods );
							}
							this._list.Insert( index + 2, run2 );
							ex.Len = curTextPos - ex.Start;
							return true;
						}
						// Range ends exactly at the run's end: two runs, with the formatted tail
						// inserted after ex.
						if( ( curTextPos + txtLength ) == ( ex.Start + ex.Len ) )
						{
							if( ex.IsSameFormat( modList ) )
							{
								return true;
							}
							TextRun2 run3 = new TextRun2( curTextPos, txtLength );
							if( ex.m_mods != null )
							{
								run3.m_mods = new SprmBuffer();
								run3.m_mods.CopyFrom( ex.m_mods );
							}
							if( run3.m_mods == null )
							{
								run3.m_mods = new SprmBuffer();
								run3.m_mods.CopyFrom( modList );
							}
							else
							{
								run3.m_mods.Merge( modList );
							}
							this._list.Insert( index + 1, run3 );
							ex.Len = curTextPos - ex.Start;
							return true;
						}
						// Range starts inside the run and goes past its end. A run already in this
						// format is skipped over; otherwise its tail from curTextPos is split off
						// and formatted.
						if( ex.IsSameFormat( modList ) )
						{
							txtLength = ( ( curTextPos + txtLength ) - ( ex.Start + ex.Len ) );
							curTextPos = ex.Start + ex.Len;
							index++;
						}
						else
						{
							TextRun2 run4 = new TextRun2( curTextPos, ( ex.Start + ex.Len ) - curTextPos );
							if( ex.m_mods != null )
							{
								run4.m_mods = new SprmBuffer();
								run4.m_mods.CopyFrom( ex.m_mods );
							}
							if( run4.m_mods == null )
							{
								run4.m_mods = new SprmBuffer();
								run4.m_mods.CopyFrom( modList );
							}
							else
							{
								run4.m_mods.Merge( modList );
							}
							this._list.Insert( index + 1, run4 );
							// index is advanced twice: once past the inserted run4 and once to the
							// run after it.
							index++;
							ex.Len = curTextPos - ex.Start;
							txtLength -= run4.Len;
							curTextPos = run4.Start + run4.Len;
							index++;
						}
					}
				}
				// Walks the following runs while part of the range is left, filling gaps between
				// runs and splitting the run where the range ends.
				count = this._list.Count;
				while( index < count )
				{
					ex = this.GetAt( index );
					// The next run starts beyond the range's end, so the rest of the range becomes
					// one new run placed before it.
					if( ex.Start > ( curTextPos + txtLength ) )
					{
						TextRun2 run5 = new TextRun2( curTextPos, txtLength );
						if( ex.m_mods != null )
						{
							run5.m_mods = new SprmBuffer();
							run5.m_mods.CopyFrom( modList );
						}
						this._list.Insert( index, run5 );
						return true;
					}
					bool bIsSameFormat = ex.IsSameFormat( modList );
					// There is a gap between curTextPos and this run: a run in the same format is
					// stretched back over the gap, otherwise a new run fills it.
					if( ex.Start > curTextPos )
					{
						if( bIsSameFormat )
						{
							ex.Len += ex.Start - curTextPos;
							ex.Start = curTextPos;
						}
						else
						{
							TextRun2 run6 = new TextRun2( curTextPos, ex.Start - curTextPos );
							if( modList != null )
							{
								run6.m_mods = new SprmBuffer();
								run6.m_mods.CopyFrom( modList );
							}
							this._list.Insert( index, run6 );
							txtLength -= ( ex.Start - run6.Start );
							curTextPos = ex.Start;
							count++;
							index++;
							if( txtLength == 0 )
							{
								return true;
							}
						}
					}
					// The range covers this run to its end, so the run is reformatted whole and
					// the position moves to its end.
					if( ( curTextPos + txtLength ) >= ( ex.Start + ex.Len ) )
					{
						if( bIsSameFormat )
						{
							txtLength -= ex.Len;
						}
						else
						{
							if( ex.m_mods == null )
							{
								ex.m_mods = new SprmBuffer();
							}
							ex.m_mods.Merge( modList );
							txtLength -= ex.Len;
						}
						curTextPos = ex.Start + ex.Len;
						// Since curTextPos is now the run's end, this holds only when txtLength
						// has reached 0.
						if( ( curTextPos + txtLength ) == ( ex.Start + ex.Len ) )
						{
							return true;
						}
					}
					else
					{
						// The range ends inside this run: the head becomes a new formatted run,
						// and ex keeps the rest from the range's end.
						if( bIsSameFormat )
						{
							return true;
						}
						TextRun2 run7 = new TextRun2( curTextPos, txtLength );
						if( ex.m_mods != null )
						{
							run7.m_mods = new SprmBuffer();
							run7.m_mods.CopyFrom( ex.m_mods );
						}
						if( run7.m_mods == null )
						{
							run7.m_mods = new SprmBuffer();
							run7.m_mods.CopyFrom( modList );
						}
						else
						{
							run7.m_mods.Merge( modList );
						}
						this._list.Insert( index, run7 );
						ex.Len -= txtLength;
						ex.Start = curTextPos + txtLength;
						return true;
					}
					index++;
				}
			}
			// Reached when no run is left to absorb the range; the caller gets the index at the
			// end of the walk.
			indexInRunList = index;
			return false;
		}
		/// <summary>
		/// Inserts one run with its own copy of modList at insertPos. It does not check Start
		/// order, so insertPos should be the index reported by Format.
		/// </summary>
		public void FormatEx( int start, int txtLength, SprmBuffer modList, int insertPos )
		{
			TextRun2 run = new TextRun2( start, txtLength );
			run.m_mods = new SprmBuffer();
			run.m_mods.CopyFrom( modList );
			this._list.Insert( insertPos, run );
		}
		/// <summary>
		/// Grows the run that contains charPos by byteCount and moves the Start of every later run
		/// forward by byteCount. If no run contains charPos (for example charPos at the end of the
		/// last run), nothing changes. Example with runs [0,5),[5,5) and InsertData(2,3): the first
		/// run becomes length 8 and the second starts at 8.
		/// </summary>
		public void InsertData( long charPos, int byteCount )
		{
			int curRun;
			TextRun2 item;
			// On an empty list the inserted text becomes a single run starting at 0.
			if( _list.Count == 0 )
			{
				item = new TextRun2( 0, byteCount );
				_list.Add( item );
				return;
			}
			int num = this._list.Count;
			int firstIndex = 0;
			int lastIndex = num - 1;
			do
			{
				curRun = firstIndex + lastIndex >> 1;
				item = _list[ curRun ];
				if( charPos >= item.Start )
				{
					if( charPos < ( item.Start + item.Len ) )
					{
						break;
					}
					if( curRun != ( num - 1 ) )
					{
						firstIndex = curRun + 1;
					}
					else
					{
						firstIndex = curRun;
					}
				}
				else if( curRun != 0 )
				{
					lastIndex = curRun - 1;
				}
				else
				{
					lastIndex = curRun;
				}
			}
			while( firstIndex != lastIndex );
			// The loop can end with one candidate it has not tested, so containment is checked
			// again here; -1 marks that no run holds charPos.
			if( firstIndex == lastIndex )
			{
				curRun = -1;
				item = _list[ firstIndex ];
				if( ( charPos >= item.Start ) && ( charPos < ( item.Start + item.Len ) ) )
				{
					curRun = firstIndex;
				}
			}
			if( curRun != -1 )
			{
				if( item.Start > charPos )
				{
					item.Start += byteCount;
				}
				else
				{
					item.Len += byteCount;
				}
				// Every run after the grown one is shifted by the inserted count.
				curRun++;
				while( curRun < num )
				{
					item = GetAt( curRun );
					item.Start += byteCount;
					curRun++;
				}
			}
		}
		/// <summary>
		/// Lengthens the last run by exactly one whatever byteCount is; the list must not be empty.
		/// </summary>
		public void AppendData( int byteCount )
		{
			this._list[ _list.Count - 1 ].Len++;
		}
		/// <summary>
		/// Removes the character range [charPos, charPos+byteCount): trims the first run it
		/// touches, drops runs lying wholly inside it, trims the head of the run where it ends, and
		/// moves later runs back by byteCount. Example with runs [0,4),[4,4),[8,4) and
		/// DeleteData(2,8): the first run becomes [0,2), the second is removed, and the third
		/// becomes [2,2).
		/// </summary>
		public void DeleteData( int charPos, int byteCount )
		{
			int num;
			TextRun2 item = null;
			if( byteCount == 0 )
			{
				return;
			}
			int count = this._list.Count;
			// Finds the first run whose last character is at or after charPos; with none, nothing
			// is deleted.
			for( num = 0; num < count; num++ )
			{
				item = this.GetAt( num );
				if( charPos <= ( ( item.Start + item.Len ) - 1 ) )
				{
					break;
				}
			}
			if( num == count )
			{
				return;
			}
			// The deletion reaches into this run. If it starts inside the run, the run keeps only
			// its head, or loses byteCount characters when the deletion ends inside it. A run left
			// with length 0 is removed.
			if( ( ( charPos + byteCount ) - 1 ) >= item.Start )
			{
				if( charPos >= item.Start )
				{
					if( ( charPos + byteCount ) > ( item.Start + item.Len ) )
					{
						item.Len = charPos - item.Start;
					}
					else
					{
						item.Len -= byteCount;
					}
					if( item.Len == 0 )
					{
						_list.RemoveAt( num );
						count -= 1;
					}
					else
					{
						num++;
					}
				}
				else if( ( charPos + byteCount ) > item.Start )
				{
					// The deletion starts before this run and ends inside it, so the run loses its
					// head and now starts at charPos.
					item.Len -= ( ( charPos + byteCount ) - item.Start );
					item.Start = charPos;
					if( item.Len <= 0 )
					{
						_list.RemoveAt( num );
						count -= 1;
					}
					else
					{
						num++;
					}
				}
			}
			// Runs that end before the deletion's end lie wholly inside it and are dropped; num
			// does not move because RemoveAt shifts the next run into place.
			while( num < count )
			{
				item = this.GetAt( num );
				if( ( item.Start + item.Len ) >= ( charPos + byteCount ) )
				{
					break;
				}
				_list.RemoveAt( num );
				count -= 1;
			}
			// The run holding the deletion's last character keeps the part after it and starts at
			// charPos.
			if( ( ( num < count ) && ( ( ( charPos + byteCount ) - 1 ) >= item.Start ) ) && ( ( ( charPos + byteCount ) - 1 ) <= ( ( item.Start + item.Len ) - 1 ) ) )
			{
				item.Len = ( item.Start + item.Len ) - ( charPos + byteCount );
				item.Start = charPos;
				num++;
			}
			// The remaining runs come after the deleted range, so their Start moves back by the
			// deleted count.
			while( num < count )
			{
				item = this.GetAt( num );
				item.Start -= byteCount;
				num++;
			}
		}
		private TextRun2 GetAt( int i )
		{
			return this._list[ i ];
		}
		public int Count
		{
			get { return _list.Count; }
		}
		public TextRun2 this[int index]
		{
			get { return _list[index]; }
		}
		/// <summary>
		/// Each run is cloned, so the copy can be formatted without touching this list; the copy
		/// gets its own cache.
		/// </summary>
		public object Clone()
		{
			List<TextRun2> list = new List<TextRun2>();
			foreach( TextRun2 run in this._list )
			{
				list.Add( (TextRun2)run.Clone() );
			}
			return new TextRunList { _list = list };
		}
	} 
	/// <summary>
	/// Describes one style: its number, name, base and next style numbers, kind, and a paragraph
	/// format that also carries character properties. The sti constants are style numbers used for
	/// these fields; stiNil is the base value HasParent treats as having no parent.
	/// </summary>
	internal sealed class StyleDefinition : ICloneable
	{
		internal const int stiAtnRef = 0x27;
		internal const int stiAtnText = 30;
		internal const int stiBlockQuote = 0x54;
		internal const int stiBodyText = 0x42;
		internal const int stiBodyText1I = 0x4d;
		internal const int stiBodyText1I2 = 0x4e;
		internal const int stiBodyText2 = 0x43;
		internal const int stiBodyText2b = 80;
		internal const int stiBodyText3 = 0x51;
		internal const int stiBodyTextInd2 = 0x52;
		internal const int stiBodyTextInd3 = 0x53;
		internal const int stiCaption = 0x22;
		internal const int stiClosing = 0x3f;
		internal const int stiDate = 0x4c;
		internal const int stiEdnRef = 0x2a;
		internal const int stiEdnText = 0x2b;
		internal const int stiEmphasis = 0x58;
		internal const int stiEnvAddr = 0x24;
		internal const int stiEnvRet = 0x25;
		internal const int stiFooter = 0x20;
		internal const int stiFtnRef = 0x26;
		internal const int stiFtnText = 0x1d;
		internal const int stiHeader = 0x1f;
		internal const int stiHyperlink = 0x55;
		internal const int stiHyperlinkFollowed = 0x56;
		internal const int stiIndex1 = 10;
		internal const int stiIndex2 = 11;
		internal const int stiIndex3 = 12;
		internal const int stiIndex4 = 13;
		internal const int stiIndex5 = 14;
		internal const int stiIndex6 = 15;
		internal const int stiIndex7 = 0x10;
		internal const int stiIndex8 = 0x11;
		internal const int stiIndex9 = 0x12;
		internal const int stiIndexFirst = 10;
		internal const int stiIndexHeading = 0x21;
		internal const int stiIndexLast = 0x12;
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
		internal const int stiList = 0x2f;
		internal const int stiList2 = 50;
		internal const int stiList3 = 0x33;
		internal const int stiList4 = 0x34;
		internal const int stiList5 = 0x35;
		internal const int stiListBullet = 0x30;
		internal const int stiListBullet2 = 0x36;
		internal const int stiListBullet3 = 0x37;
		internal const int stiListBullet4 = 0x38;
		internal const int stiListBullet5 = 0x39;
		internal const int stiListCont = 0x44;
		internal const int stiListCont2 = 0x45;
		internal const int stiListCont3 = 70;
		internal const int stiListCont4 = 0x47;
		internal const int stiListCont5 = 0x48;
		internal const int stiListNumber = 0x31;
		internal const int stiListNumber2 = 0x3a;
		internal const int stiListNumber3 = 0x3b;
		internal const int stiListNumber4 = 60;
		internal const int stiListNumber5 = 0x3d;
		internal const int stiLnn = 40;
		internal const int stiMacro = 0x2d;
		internal const int stiMax = 0x5b;
		internal const int stiMsgHeader = 0x49;
		internal const int stiNavPane = 0x59;
		internal const int stiNil = 0xfff;
		internal const int stiNormal = 0;
		internal const int stiNormalChar = 0x41;
		internal const int stiNormIndent = 0x1c;
		internal const int stiNoteHeading = 0x4f;
		internal const int stiPgn = 0x29;
		internal const int stiPlainText = 90;
		internal const int stiSalutation = 0x4b;
		internal const int stiSignature = 0x40;
		internal const int stiStrong = 0x57;
		internal const int stiSubtitle = 0x4a;
		internal const int stiTitle = 0x3e;
		internal const int stiToa = 0x2c;
		internal const int stiToaHeading = 0x2e;
		internal const int stiToc1 = 0x13;
		internal const int stiToc2 = 20;
		internal const int stiToc3 = 0x15;
		internal const int stiToc4 = 0x16;
		internal const int stiToc5 = 0x17;
		internal const int stiToc6 = 0x18;
		internal const int stiToc7 = 0x19;
		internal const int stiToc8 = 0x1a;
		internal const int stiToc9 = 0x1b;
		internal const int stiToCaption = 0x23;
		internal const int stiTocFirst = 0x13;
		internal const int stiTocLast = 0x1b;
		internal const int stiUser = 0xffe;
		public int m_baseID;
		public int m_id;
		public string m_name;
		public int m_nextStyleID;
		public ParagraphProperties m_pap;
		// The writer's names for the style number and its paragraph format.
		internal int Id { get { return m_id; } }
		internal ParagraphProperties ParagraphFormat { get { return m_pap; } }
		public StyleKind m_type;

		public StyleDefinition()
		{
			this.m_pap = new ParagraphProperties();
		}

		/// <summary>
		/// A base number equal to stiNil or 0xde means the style has no parent.
		/// </summary>
		public bool HasParent()
		{
			return ((this.m_baseID != stiNil) && (this.m_baseID != 0xde));
		}

		/// <summary>
		/// The paragraph format is copied into the new object's own ParagraphProperties, so the
		/// clone does not share it.
		/// </summary>
		public object Clone()
		{
			StyleDefinition o = new StyleDefinition();
			o.m_baseID = this.m_baseID;
			o.m_id = this.m_id;
			o.m_name = this.m_name;
			o.m_nextStyleID = this.m_nextStyleID;
			this.m_pap.CopyTo(o.m_pap);
			o.m_type = this.m_type;
			return o;
		}

		public enum StyleKind
		{
			CharStyle,
			ParaStyle
		}
	} 
	/// <summary>
	/// Keeps a font table and an ordered list of styles. The index of a style in the list is what
	/// CreateStyle returns, what FindStyle returns, and what GetParentStyle reads from m_baseID.
	/// </summary>
	internal sealed class StyleSheet2 : ICloneable
	{
		private IList<FontEntry> _fontTable;
		private IList<StyleDefinition> _styles;

		public StyleSheet2()
		{
			this._fontTable = new List<FontEntry>();
			this._styles = new List<StyleDefinition>();
		}

		private StyleSheet2( IList<FontEntry> fontTable, IList<StyleDefinition> styles )
		{
			this._fontTable = fontTable;
			this._styles = styles;
		}

		public int Count
		{
			get { return this._styles.Count; }
		}
		public StyleDefinition this[int index]
		{
			get
			{
				return _styles[index];
			}
		}

		/// <summary>
		/// FontEntry is a struct, so copying the font list copies its entries; each style is
		/// cloned.
		/// </summary>
		public object Clone()
		{
			var list = new List<FontEntry>( this._fontTable );
			var list2 = new List<StyleDefinition>( this._styles.Count );
			foreach( StyleDefinition item in this._styles )
			{
				list2.Add( (StyleDefinition)item.Clone() );
			}
			return new StyleSheet2( list, list2 );
		}

		/// <summary>
		/// Builds style number 0, named Normal, as a paragraph style with no base, zero indents and
		/// spacing, single line spacing and plain character settings.
		/// </summary>
		private static StyleDefinition CreateDefaultStyleObject()
		{
			StyleDefinition a = new StyleDefinition
			{
				m_id = 0,
				m_baseID = StyleDefinition.stiNil,
				m_nextStyleID = 0,
				m_name = "Normal",
				m_type = StyleDefinition.StyleKind.ParaStyle,
				m_pap =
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
			a.m_pap.lineSpacing.SetMulti( 1f );
			a.m_pap.CharacterProps.bBold = false;
			a.m_pap.CharacterProps.bItalic = false;
			a.m_pap.CharacterProps.bStrike = false;
			a.m_pap.CharacterProps.bHidden = false;
			a.m_pap.CharacterProps.bRMarkDel = false;
			a.m_pap.CharacterProps.bProtect = false;
			a.m_pap.CharacterProps.underlineStyle = 0;
			a.m_pap.CharacterProps.supersubscript = 0;
			a.m_pap.CharacterProps.bCaps = false;
			a.m_pap.CharacterProps.fontSizeH = 20;
			a.m_pap.CharacterProps.textColor = 0;
			a.m_pap.CharacterProps.backColor = 0;
			a.m_pap.CharacterProps.iFontIndex = 0;
			a.m_pap.CharacterProps.fSpec = 0;
			a.m_pap.CharacterProps.pict = null;
			a.m_pap.CharacterProps.table = null;
			a.m_pap.CharacterProps.vPosition = 0;
			return a;
		}

		/// <summary>
		/// Clears both tables, then adds one font and the default style, so each ends up with a
		/// single entry at index 0.
		/// </summary>
		public void BuildStandardStyleTable()
		{
			this.Clear();
			StyleDefinition definition = CreateDefaultStyleObject();
			this.AddFontItem( "Times New Roman", 10f );
			this._styles.Add( definition );
		}

		public void Clear()
		{
			this._styles.Clear();
			this._fontTable.Clear();
		}

		/// <summary>
		/// Linear search with exact, case-sensitive name match; returns the first match or -1.
		/// </summary>
		public int FindStyle( string name )
		{
			int count = this._styles.Count;
			for( int i = 0; i < count; i++ )
			{
				if( this[i].m_name == name )
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// m_baseID is used as an index into the style list, not matched against m_id; a missing
		/// parent or an out-of-range index gives null.
		/// </summary>
		public StyleDefinition GetParentStyle( StyleDefinition pStyle )
		{
			if( pStyle.HasParent() )
			{
				if( pStyle.m_baseID >= 0 )
				{
					if( pStyle.m_baseID < this._styles.Count )
					{
						return this._styles[ pStyle.m_baseID ];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An id of -1 is replaced by stiUser. The returned value is the new style's index, taken
		/// before Add. m_baseID stays 0, so HasParent is true and GetParentStyle returns the style
		/// at index 0.
		/// </summary>
		public int CreateStyle( string name, int styleID )
		{
			StyleDefinition item = new StyleDefinition();
			item.m_name = name;
			
			if( styleID == -1 )
			{
				styleID = 0xffe;
			}
			item.m_id = styleID;
			int count = this._styles.Count;
			this._styles.Add( item );
			return count;
		}

		public void AddFontItem( string name, float size )
		{
			this._fontTable.Add( new FontEntry( name, size ) );
		}
		/// <summary>
		/// A font name and size pair stored in the font table.
		/// </summary>
		internal struct FontEntry
		{
			public readonly string Name;
			public readonly float Size;
			public FontEntry( string name, float size )
			{
				this.Name = name;
				this.Size = size;
			}
		}
	}
	/// <summary>
	/// Tables in the rich text, each found by ContentPosition, the character position where the
	/// table sits.
	/// </summary>
	internal sealed class TableList : List<ReportTable>, ICloneable
	{
		internal bool IsDesignTime;

		public TableList()
		{

		}

		private TableList( IEnumerable<ReportTable> tables )
			: base( tables )
		{

		}

		/// <summary>
		/// Each table is cloned, so the copy can be laid out on its own.
		/// </summary>
		public object Clone()
		{
			var list = new List<ReportTable>();
			foreach( ReportTable table in this )
			{
				list.Add( (ReportTable)table.Clone() );
			}
			return new TableList( list );
		}
		/// <summary>
		/// Gets the table at a given position.
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		internal ReportTable GetTableAtPos( int position )
		{
			// First table whose ContentPosition equals position exactly, or null.
			int count = this.Count;
			for( int i = 0; i < count; i++ )
			{
				ReportTable r7 = base[ i ];
				if( position == r7.ContentPosition )
				{
					return r7;
				}
			}
			return null;
		}

		/// <summary>
		/// Renders the RTF to the Graphics surface(LI Preview)
		/// </summary>
		/// <param name="gr">Graphics object</param>
		/// <param name="position">the position of the table in the rtf.</param>
		/// <param name="location">the location to render it at.</param>
		/// <param name="currentX">the currentX position on the page</param>
		/// <param name="currentY">the currentY position on the page</param>
		internal void RenderToGraphics( Graphics gr, int position, PointF location, float currentX, float currentY )
		{
			// Nothing is drawn when no table sits at position.
			ReportTable table = this.GetTableAtPos( position );
			if( table == null )
			{
				return;
			}
			GraphicsRenderContext2 context = new GraphicsRenderContext2( gr, location );
			table.Render( context );
		}

		/// <summary>
		/// Renders the table at character position cp into a page segment. Its bounds are the
		/// table's location offset by location, with the given width and height, and the segment
		/// spans from startPos to height.
		/// </summary>
		public void RenderToPage( GrapeCity.ActiveReports.Document.Section.DrawCanvas page, int cp, PointF pageOffset, PointF location, float width, float startPos, float height )
		{
			ReportTable table = this.GetTableAtPos( cp );
			if( table == null )
			{
				return;
			}
			RectangleF bounds = new RectangleF( table.Location.X + location.X, table.Location.Y + location.Y, width, height );
			PageSegment context;
			context.page = page;
			context.pageOffset = location;
			context.startPos = startPos;
			context.endPos = height;
			context.bounds = bounds;
			context.backColor = Color.Transparent;
			context.tag = null;
			table.Render( context );
		}

		/// <summary>
		/// Performs Table Layout
		/// </summary>
		/// <param name="bounds">the width of the section.</param>
		internal void LayoutTables( float bounds )
		{
			// For each table the first visible row sets the width and location, then spans,
			// padding, borders and HTML rows are computed in that order; this runs even for tables
			// with no visible row.
			foreach( ReportTable table in this )
			{
				foreach( ReportTableRow row in table.Rows )
				{
					table.isDesignTime = this.IsDesignTime;
					if( row.Visible )
					{
						table.SetWidthAndLocation( row, bounds );
						break;
					}
				}
				table.ComputeRowColSpans();
				table.ComputePadding();
				table.UpdateBordersForCell();
				table.UpdateRowsForHTMLTables();
			}
		}

		/// <summary>
		/// Relayout tables if the widths of the newly rendered page are smaller.
		/// </summary>
		/// <param name="bounds">The new width of the page.</param>
		internal void ReLayoutTables( float bounds )
		{
			// Only tables with a visible row that VerifyTableWidths marked are changed. They
			// switch to fixed layout, border and cell spacing are taken off the available width
			// before cell widths are computed, and the flag is cleared so a later call skips them.
			foreach( ReportTable table in this )
			{
				foreach( ReportTableRow row in table.Rows )
				{
					if( row.Visible )
					{
						if( !table.NeedsReLayout )
						{
							break;
						}
						table.TableLayout = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.TableLayoutType.FixedLayout;
						bounds -= ( table.BorderWidth.Left + table.BorderWidth.Right );
						bounds -= ( table.CellSpacingLeft + table.CellSpacingRight );
						if( table.IsHTMLTable )
						{
							table.ComputeCellWidthsForHtmlTables( bounds );
						}
						else
						{
							table.ComputeCellWidthsForRTFTables( bounds );
						}
						table.NeedsReLayout = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Determines whether the widths of the newly rendered page
		/// are smaller than the current table widths.
		/// </summary>
		/// <param name="newWidth">The width of the new page.</param>
		/// <returns>True if the table widths are greater.</returns>
		internal bool VerifyTableWidths( float newWidth )
		{
			// Marks each table wider than newWidth for ReLayoutTables and reports whether any was
			// marked.
			bool flag = false;
			foreach( ReportTable table in this )
			{
				if( table.Bounds.Width > newWidth )
				{
					table.NeedsReLayout = true;
					flag = true;
				}
			}
			return flag;
		}

		
		/// <summary>
		/// Updates table positions after the rich text has been modified.
		/// </summary>
		/// <param name="pos">POS where the update begins.</param>
		/// <param name="delta">the difference in characters.</param>
		internal void UpdateTablePositions( long pos, int delta )
		{
			// Shifts positions by delta after text at pos changes. A table that starts before pos
			// and ends after it has only its affected cells adjusted. A table that starts after
			// pos moves as a whole. A table whose ContentPosition equals pos is left unchanged.
			int count = this.Count;
			if( count <= 0 )
			{
				return;
			}
			int index = 0;
			while( index < count )
			{
				ReportTable table = this[ index ];
				int rowCount, rowCellCount;
				if( table.ContentPosition < pos )
				{
					if( ( table.endPos > pos ) )
					{
						rowCount = table.Rows.Count;
						for( int rows = 0; rows < rowCount; rows++ )
						{
							ReportTableRow row = (ReportTableRow)table.Rows[ rows ];
							rowCellCount = row.Cells.Count;
							for( int cells = 0; cells < rowCellCount; cells++ )
							{
								TableCell2 cell = (TableCell2)row.Cells[ cells ];
								int cNewPosStart = cell.CurrentPosition;
								int cEndPos = cell.EndPosition;
								// A cell holding pos only grows at its end; a cell starting after
								// pos moves both its start and end.
								if( ( cNewPosStart > pos ) || ( cEndPos >= pos ) )
								{
									if( ( cNewPosStart <= pos ) && ( cEndPos > pos ) )
									{
										cell.EndPosition += delta;
										table.endPos += delta;
									}
									else if( ( cNewPosStart >= pos ) && ( cEndPos > pos ) )
									{
										cell.CurrentPosition += delta;
										cell.EndPosition += delta;
										table.endPos += delta;
									}
								}
							}
						}
					}
				}
				// The whole table lies after pos, so its start, its end and every cell move by
				// delta.
				if( table.ContentPosition > pos )
				{
					table.ContentPosition += delta;
					rowCount = table.Rows.Count;
					for( int i = 0; i < rowCount; i++ )
					{
						ReportTableRow row = (ReportTableRow)table.Rows[ i ];
						rowCellCount = row.Cells.Count;
						for( int j = 0; j < rowCellCount; j++ )
						{
							TableCell2 cell = (TableCell2)row.Cells[ j ];
							cell.CurrentPosition += delta;
							cell.EndPosition += delta;
						}
					}
					table.endPos += delta;
				}
				index++;
			}
		}

		/// <summary>
		/// Returns the text of the first table only, or an empty string when the list is empty.
		/// </summary>
		public override string ToString()
		{
			foreach( ReportTable table in this )
			{
				return table.ToString();
			}
			return String.Empty;
		}
	}
}
