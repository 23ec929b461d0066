/*
 * Keeps a list of paragraph entries, each holding a character position, a style index and an
 * optional SprmBuffer of paragraph property changes. InsertParagraph places each new entry so
 * positions stay in ascending order, which the binary searches in GetPap and GetPapIndex rely on.
 * SetFormat, MergeFormat and SetTabChange use those searches to find the entries a range touches
 * and write into their buffers. InsertData and DeleteData shift or drop entries when characters
 * are inserted or removed, and Clone copies every entry into a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class ParagraphPropertyList : ICloneable
	{
		/// <summary>
		/// Entries are in ascending CharPosition order. Equal positions can occur, because
		/// InsertParagraph places an equal position ahead of the existing entry.
		/// </summary>
		private readonly List<ParagraphEntry> _list;
		public ParagraphPropertyList()
		{
			_list = new List<ParagraphEntry>();
		}

		ParagraphPropertyList(List<ParagraphEntry> list)
		{
			_list = list;
		}

		int Count
		{
			get {return _list.Count;}
		}

		public void Cleanup()
		{
			_list.Clear();
		}

		/// <summary>
		/// Binary search that stops on an entry whose CharPosition equals aChpIndex, or else on the
		/// first entry past it. It gives the last entry when aChpIndex lies beyond all of them, and
		/// null only for an empty list. With positions 0, 10, 20, index 5 gives the entry at 10,
		/// index 10 gives 10, and index 25 gives 20.
		/// </summary>
		public ParagraphEntry GetPap(int aChpIndex)
		{
			ParagraphEntry e;
			int ucur = this.Count;

			if(ucur == 0)
			{
				return null;
			}

			int ulo = 0;
			int uhi = ucur - 1;
			int uiptr;

			while(true)
			{
				uiptr = (ulo + uhi) >> 1;
				e = _list[uiptr];

				if(ulo == uhi)
				{
					break;
				}

				if(aChpIndex > e.CharPosition)
				{
					if(uiptr != ucur - 1)
					{
						ulo = uiptr + 1;
					}
					else
					{
						ulo = uiptr;
					}
				}
				else if(aChpIndex == e.CharPosition)
				{
					break;
				}
				else
				{
					uhi = uiptr;
				}
			}

			return e;

		}

		/// <summary>
		/// Runs the same search as GetPap but returns the slot index. An empty list gives 0, which
		/// is also the slot InsertParagraph then inserts at.
		/// </summary>
		public int GetPapIndex(int aChpIndex)
		{
			ParagraphEntry e;
			int ucur = this.Count;

			if(ucur == 0)
			{
				return 0;
			}

			int ulo = 0;
			int uhi = ucur - 1;
			int uiptr;

			while(true)
			{
				uiptr = (ulo + uhi) >> 1;
				e = _list[uiptr];

				if(ulo == uhi)
				{
					break;
				}

				if(aChpIndex > e.CharPosition)
				{
					if(uiptr != ucur - 1)
					{
						ulo = uiptr + 1;
					}
					else
					{
						ulo = uiptr;
					}
				}
				else if(aChpIndex == e.CharPosition)
				{
					break;
				}
				else
				{
					uhi = uiptr;
				}
			}

			return uiptr;
		}
		
		/// <summary>
		/// Scans linearly to the first entry at or after aChpIndex, then merges aPap into each
		/// entry up to and including the first one positioned past aChpIndex + aChpLength. It
		/// returns without change when every entry lies before aChpIndex.
		/// </summary>
		private void Format(int aChpIndex, int aChpLength, SprmBuffer aPap)
		{
			int ucur, uiptr;
			ParagraphEntry aChunk;
			int oldCp;

			ucur = Count;

			for(uiptr=0; uiptr<ucur; uiptr++)
			{
				aChunk = _list[uiptr];

				if(aChpIndex <= aChunk.CharPosition)
				{
					break;
				}
			}

			if(uiptr == ucur) return;

			while(uiptr < ucur)
			{
				aChunk = _list[uiptr];

				aChunk.m_papmod.Merge(aPap);

				oldCp = aChunk.CharPosition;

				if(aChpIndex + aChpLength < oldCp) break;

				uiptr++;
			}
		}




		/// <summary>
		/// Replaces each touched entry's buffer contents with aPapMod, creating a buffer where none
		/// exists. With entries at 0, 10, 20, 30, SetFormat(5, 8, p) starts at the entry at 10 and
		/// copies into it. It then copies into the entry at 20 and stops there, because 5 + 8 = 13
		/// is less than 20.
		/// </summary>
		public void SetFormat(int aChpIndex, int aChpLength, SprmBuffer aPapMod)
		{
			int ucur;
			int uiptr;

			ParagraphEntry aChunk;
			int oldCp;

			ucur = Count;
			uiptr = GetPapIndex(aChpIndex);

			while(uiptr<ucur)
			{
				aChunk = _list[uiptr];

				if(aChunk.m_papmod == null)
				{
					aChunk.m_papmod = new SprmBuffer();
				}
				
				aChunk.m_papmod.CopyFrom(aPapMod);

				oldCp = aChunk.CharPosition;

				// The check comes after the copy, so the first entry past the range end still
				// receives the change.
				if(aChpIndex + aChpLength < oldCp) break;

				uiptr++;
			}
		}

		/// <summary>
		/// Walks the same entries as SetFormat, but merges aPapMod into an existing buffer and
		/// copies it only where an entry had no buffer.
		/// </summary>
		public void MergeFormat(int aChpIndex, int aChpLength, SprmBuffer aPapMod)
		{
			int uiptr = GetPapIndex(aChpIndex);

			while(uiptr<Count)
			{
				ParagraphEntry aChunk = _list[uiptr];

				if(aChunk.m_papmod == null)
				{
					aChunk.m_papmod = new SprmBuffer();
					aChunk.m_papmod.CopyFrom(aPapMod);
				}
				else
				{
					aChunk.m_papmod.Merge(aPapMod);
				}

				int oldCp = aChunk.CharPosition;				

				if(aChpIndex + aChpLength < oldCp)
				{
					break;
				}

				uiptr++;
			}
		}
		

		/// <summary>
		/// The insert goes at the searched index, or after the last entry when cp lies past them
		/// all, so the entry there and all later ones move up by one slot.
		/// </summary>
		public void InsertParagraph(int cp, int styleIndex, SprmBuffer pap)
		{
			ParagraphEntry newEntry = new ParagraphEntry(cp, styleIndex, pap);

			int index = GetPapIndex(cp);
			// GetPapIndex returns the last slot when cp exceeds every position, so this step
			// appends instead of inserting before that entry. An equal position is inserted ahead
			// of the existing one.
			if (index < Count && _list[index].CharPosition < cp)
			{
				index++;
			}
			_list.Insert(index, newEntry);
		}

		/// <summary>
		/// Removes only the first entry whose position equals cp exactly, and changes nothing if no
		/// entry does.
		/// </summary>
		public void DeleteParagraph(int cp)
		{
			int i = 0;
			for(i = 0; i < Count; i++)
			{
				if(cp == GetItem(i).CharPosition)
				{
					_list.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Walks back from the end to find the first entry at or after cp, then adds count to it
		/// and to every later entry. Positions 0, 10, 20 with InsertData(10, 5) become 0, 15, 25.
		/// </summary>
		public void InsertData(int cp, int count)
		{
			int ucur, uiptr;
			ParagraphEntry aChunk;
			
			ucur = Count;
			uiptr = ucur-1;

			while(uiptr >= 0)
			{
				aChunk = GetItem(uiptr);
				if(cp > aChunk.CharPosition) 
				{
					break;
				}
				uiptr--;
			}
			uiptr++;

			while(uiptr<ucur)
			{
				aChunk = GetItem(uiptr);
				aChunk.CharPosition = aChunk.CharPosition + count;
				uiptr++;
			}
		}

		/// <summary>
		/// Removes entries positioned in [cp, cp + count) and moves later ones down by count.
		/// Positions 0, 10, 20, 30 with DeleteData(5, 16) drop 10 and 20 and turn 30 into 14.
		/// </summary>
		public void DeleteData(int cp, int count)
		{
			int ucur, uiptr;
			ParagraphEntry aChunk;

			ucur = Count;
			uiptr = 0;
			while(uiptr<ucur)
			{
				aChunk = GetItem(uiptr);

				if(cp <= aChunk.CharPosition)
				{
					while(uiptr<ucur)
					{
						aChunk = GetItem(uiptr);

						if (aChunk.CharPosition >= cp + count)
						{
							break;
						}

						_list.RemoveAt(uiptr);
						// The decrement and increment cancel, so after RemoveAt the index stays on
						// the entry that slid into the removed slot.
						uiptr--;
						ucur--;
						uiptr++;
					}
					
					while(uiptr<ucur)
					{
						aChunk = GetItem(uiptr);
						aChunk.CharPosition = aChunk.CharPosition - count;
						uiptr++;
					}
					break;
				}
				uiptr++;
			}
		}

		/// <summary>
		/// Compares the stops in oldPrl (dxTab with tabDesc) against tabs with tabDescriptors,
		/// matching on position and descriptor together. Stops found only in oldPrl are collected
		/// as added and stops found only in tabs as deleted, each into 64-slot arrays. The result
		/// is packed into bytes and stored in the buffer of the entry GetPap finds for cp.
		/// </summary>
		public void SetTabChange(ParagraphProperties oldPrl, int cp, IList<int> tabs, IList<byte> tabDescriptors)
		{
			ParagraphEntry aEntry = GetPap(cp);

			int i, k;
			byte newTabCounter = 0;
			short[] newTabs = new short[64];
			short[] newTabsTlp = new short[64];
			byte deletedTabCounter = 0;
			short[] deletedTabs = new short[64];
			byte[] deletedTabDescriptors = new byte[64];

			bool isDup;
			int oldCount = tabs == null ? 0 : tabs.Count;
			int newCount = oldPrl.dxTab == null ? 0 : oldPrl.dxTab.Count; 
			// check that new tabs aren't mistakenly on old tabs list
			for(i = 0; i < newCount; i++)
			{
				isDup = false;
				for(k = 0; k < oldCount; k++)
				{
					// found in both old and new lists
					if((short)tabs[k] == (short)oldPrl.dxTab[i])
					{
						if (tabDescriptors[k] == oldPrl.tabDesc[i])
						{
							isDup = true;
							break;
						}
					}
				}
								
				if(!isDup)
				{
					if(Array.IndexOf(newTabs, (short)oldPrl.dxTab[i]) == -1)
					{
						newTabs[newTabCounter] = (short)((short)oldPrl.dxTab[i] & 0xffff);
						newTabsTlp[newTabCounter] = 0;
						newTabCounter++;
					}
				}
			}

			// check that removed tabs aren't mistakenly in new tabs list
			for(i = 0; i < oldCount; i++)
			{
				isDup = false;
				for(k = 0; k < newCount; k++)
				{
					// found in both old and new lists
					if((short)tabs[i] == (short)oldPrl.dxTab[k])
					{
						if (tabDescriptors[i] == oldPrl.tabDesc[k])
						{
							isDup = true;
							break;
						}
					}
				}
								
				if(!isDup)
				{
					if(Array.IndexOf(deletedTabs, (short)((short)tabs[i] & 0xffff)) == -1)
					{
						deletedTabs[deletedTabCounter] = (short)((short)tabs[i] & 0xffff);
						deletedTabDescriptors[deletedTabCounter] = (byte)((short)tabDescriptors[i] & 0xffff);
						deletedTabCounter++;
					}
				}
			}

			if (deletedTabCounter == 0 && newTabCounter == 0)
			{
				return;// no tab changes
			}

			// The layout is a length byte, an add count, n positions, n zero values (2 bytes
			// each), a delete count, d positions (2 bytes each) and d descriptor bytes. With one
			// added and one deleted stop, the length is 6 + 3 + 1 = 10 and byte 0 holds 9.
			int grpprlBufferLength = (2 + newTabCounter * 4) + (1 + deletedTabCounter * 2) + deletedTabCounter;

			byte[] obyte = new byte[grpprlBufferLength];

			// prl length
			if(grpprlBufferLength > 256) 
			{
				obyte[0] = 0xff;
			}
			else
			{
				obyte[0] = (byte)(grpprlBufferLength-1);
			}
			// tabs add count
			obyte[1] = newTabCounter;
			if(newTabCounter != 0)
			{
				for(int m=0; m<newTabCounter; m++)
				{
					// BitConverter writes each short in the machine's byte order.
					BitConverter.GetBytes(newTabs[m]).CopyTo(obyte, 2 + m*2);
				}
		
				for(int m=0; m<newTabCounter; m++)
				{
					BitConverter.GetBytes(newTabsTlp[m]).CopyTo(obyte, 2 + newTabCounter*2 + m*2);
				}
			}

			// tabs delete count
			int delCountIndex = (2 + newTabCounter*4);
			
			obyte[delCountIndex] = deletedTabCounter;
			if(deletedTabCounter != 0)
			{
				for(int m=0; m<deletedTabCounter; m++)
				{
					BitConverter.GetBytes(deletedTabs[m]).CopyTo(obyte, 
						delCountIndex + m*2 + 1);
				}
				Array.Copy(deletedTabDescriptors, 0, obyte, delCountIndex + 1 + deletedTabCounter * 2, deletedTabCounter);
			}
			// With an empty list GetPap returned null, so the built bytes are dropped.
			if (aEntry == null)
			{
				return;
			}
			if (aEntry.m_papmod == null)
			{
				aEntry.m_papmod = new SprmBuffer();
			}
			aEntry.m_papmod.SetTabChanges(obyte);
		}

		public int GetParaCount()
		{
			return _list.Count;
		}

		public ParagraphEntry GetParagraphEntry(int i)
		{
			return _list[i];
		}


		ParagraphEntry GetItem(int i)
		{
			return _list[i];
		}

		#region ICloneable Members

		/// <summary>
		/// Builds a new list of cloned entries, so changes to the copy's list or positions leave
		/// this one unchanged.
		/// </summary>
		public object Clone()
		{
			List<ParagraphEntry> list = new List<ParagraphEntry>();
			foreach (ParagraphEntry g in _list)
			{
				list.Add((ParagraphEntry)g.Clone());
			}
			return new ParagraphPropertyList(list);
		}

		#endregion


		internal sealed class ParagraphEntry : ICloneable
		{
			public int CharPosition;
			public SprmBuffer m_papmod;
			public int m_styleIndex;

			/// <summary>
			/// Stores the result of papmod.Clone() rather than the passed buffer. A null papmod
			/// leaves m_papmod null until SetFormat, MergeFormat or SetTabChange creates one.
			/// </summary>
			internal ParagraphEntry(int start, int styleIndex, SprmBuffer papmod)
			{
				CharPosition = start;
				m_styleIndex = styleIndex;

				if (papmod != null)
				{
					m_papmod = (SprmBuffer)papmod.Clone();
				}
			}

			#region ICloneable Members

			/// <summary>
			/// Going through the constructor also clones m_papmod.
			/// </summary>
			public object Clone()
			{
				return new ParagraphEntry(this.CharPosition, this.m_styleIndex, this.m_papmod);
			}

			#endregion
		}
	}

}
