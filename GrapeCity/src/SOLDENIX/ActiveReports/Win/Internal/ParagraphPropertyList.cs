/*
 * Keeps paragraph-property entries in a list ordered by character position, one entry per
 * paragraph mark, each with a style index and an optional buffer of property modifiers. GetPap and
 * GetPapIndex binary-search this list for the entry at or after a position. SetFormat, MergeFormat
 * and SetTabChange use those searches to write modifiers into the entries that cover a character
 * range. InsertData and DeleteData shift or drop entries as text changes, while InsertParagraph
 * and DeleteParagraph add or remove marks; the searches depend on the list staying sorted.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class ParagraphPropertyList : System.ICloneable
	{
		/// <summary>
		/// Sorted ascending by CharPosition: InsertParagraph picks its slot to keep that order, and
		/// InsertData and DeleteData move positions without reordering entries.
		/// </summary>
		private readonly System.Collections.Generic.List<ParagraphEntry> _list;
		public ParagraphPropertyList()
		{
			_list = new System.Collections.Generic.List<ParagraphEntry>();
		}
		/// <summary>
		/// Takes the given list as its storage without copying it; Clone passes in a freshly built
		/// list.
		/// </summary>
		private ParagraphPropertyList(System.Collections.Generic.List<ParagraphEntry> entries)
		{
			_list = entries;
		}
		private int Count
		{
			get
			{
				return _list.Count;
			}
		}
		/// <summary>
		/// After clearing, GetPap returns null and GetPapIndex returns 0.
		/// </summary>
		public void Cleanup()
		{
			_list.Clear();
		}
		public GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry GetPap(int position)
		{
			GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry;
			int count = Count;
			if (count == 0)
			{
				return null;
			}
			int low = 0;
			int high = count - 1;
			while (true)
			{
				// Parses as (low + high) >> 1, since + binds tighter than >>. The loop stops on an
				// exact match or when low meets high, giving the first entry at or after position,
				// or the last entry if position is past them all. With marks at 0, 10 and 20,
				// position 15 gives middle 1 (10 < 15, so low = 2), then low == high at 2, giving
				// the mark at 20.
				int middle = low + high >> 1;
				entry = _list[middle];
				if (low == high)
				{
					break;
				}
				if (position > entry.CharPosition)
				{
					if (middle != count - 1)
					{
						low = middle + 1;
					}
					else
					{
						low = middle;
					}
				}
				else
				{
					if (position == entry.CharPosition)
					{
						break;
					}
					high = middle;
				}
			}
			return entry;
		}
		/// <summary>
		/// Runs the same search as GetPap but returns the index; on an empty list it returns 0,
		/// which InsertParagraph uses as the insert slot.
		/// </summary>
		public int GetPapIndex(int position)
		{
			GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry;
			int count = Count;
			if (count == 0)
			{
				return 0;
			}
			int low = 0;
			int high = count - 1;
			int middle;
			while (true)
			{
				middle = low + high >> 1;
				entry = _list[middle];
				if (low == high)
				{
					break;
				}
				if (position > entry.CharPosition)
				{
					if (middle != count - 1)
					{
						low = middle + 1;
					}
					else
					{
						low = middle;
					}
				}
				else
				{
					if (position == entry.CharPosition)
					{
						break;
					}
					high = middle;
				}
			}
			return middle;
		}
		private void Format(int position, int length, GrapeCity.ActiveReports.Win.Internal.SprmBuffer sprms)
		{
			int index;
			GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry;
			int count = Count;
			for (index = 0; index < count; index++)
			{
				entry = _list[index];
				if (position <= entry.CharPosition)
				{
					break;
				}
			}
			while (index < count)
			{
				entry = _list[index];
				entry.m_papmod.Merge(sprms);
				if (position + length < entry.CharPosition)
				{
					break;
				}
				index++;
			}
		}
		/// <summary>
		/// Replaces each buffer's contents through CopyFrom. It starts at the entry found for
		/// position and goes up to and including the first entry whose CharPosition exceeds
		/// position + length. With marks 0, 10 and 20, position 5 and length 10 give an end of 15,
		/// so the entries at 10 and 20 change and the loop stops after 20.
		/// </summary>
		public void SetFormat(int position, int length, GrapeCity.ActiveReports.Win.Internal.SprmBuffer sprms)
		{
			GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry;
			int count = Count;
			int index = GetPapIndex(position);
			while (index < count)
			{
				entry = _list[index];
				if (entry.m_papmod == null)
				{
					entry.m_papmod = new GrapeCity.ActiveReports.Win.Internal.SprmBuffer();
				}
				entry.m_papmod.CopyFrom(sprms);
				if (position + length < entry.CharPosition)
				{
					break;
				}
				index++;
			}
		}
		/// <summary>
		/// Works like SetFormat, except that an existing buffer has sprms merged into it; only an
		/// entry without a buffer gets a fresh copy.
		/// </summary>
		public void MergeFormat(int position, int length, GrapeCity.ActiveReports.Win.Internal.SprmBuffer sprms)
		{
			int index = GetPapIndex(position);
			while (index < Count)
			{
				GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry = _list[index];
				if (entry.m_papmod == null)
				{
					entry.m_papmod = new GrapeCity.ActiveReports.Win.Internal.SprmBuffer();
					entry.m_papmod.CopyFrom(sprms);
				}
				else
				{
					entry.m_papmod.Merge(sprms);
				}
				// The first entry past the range end is still changed before the loop stops.
				if (position + length >= entry.CharPosition)
				{
					index++;
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// The new entry keeps the result of sprms.Clone() rather than the caller's buffer itself.
		/// </summary>
		public void InsertParagraph(int position, int styleIndex, GrapeCity.ActiveReports.Win.Internal.SprmBuffer sprms)
		{
			GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry = new GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry(position, styleIndex, sprms);
			int index = GetPapIndex(position);
			// GetPapIndex returns the last index when position is past every entry, so the index
			// moves on by one to append. Otherwise the new entry goes before the first mark at or
			// after position, which puts an equal position ahead of the existing mark.
			if (index < Count && _list[index].CharPosition < position)
			{
				index++;
			}
			_list.Insert(index, entry);
		}
		/// <summary>
		/// Removes only the first entry whose CharPosition equals position; if nothing matches, the
		/// list is left as it is.
		/// </summary>
		public void DeleteParagraph(int position)
		{
			int index = 0;
			while (index < Count)
			{
				if (position == GetItem(index).CharPosition)
				{
					_list.RemoveAt(index);
					break;
				}
				index++;
			}
		}
		/// <summary>
		/// Scans back to the last entry before position, then shifts every later entry by length,
		/// so a mark exactly at position moves with the inserted text. With marks 0, 10 and 20,
		/// inserting 5 at 10 gives 0, 15 and 25. If no entry lies before position, index ends at
		/// -1, becomes 0, and every entry shifts.
		/// </summary>
		public void InsertData(int position, int length)
		{
			int index;
			int count = Count;
			for (index = count - 1; index >= 0; index--)
			{
				if (position > GetItem(index).CharPosition)
				{
					break;
				}
			}
			index++;
			while (index < count)
			{
				GetItem(index).CharPosition += length;
				index++;
			}
		}
		/// <summary>
		/// Drops the marks inside [position, position + length) and moves later marks back by
		/// length. With marks 0, 10 and 20, deleting 5 at 8 removes the mark at 10 and turns 20
		/// into 15.
		/// </summary>
		public void DeleteData(int position, int length)
		{
			int index;
			int count = Count;
			for (index = 0; index < count; index++)
			{
				if (position <= GetItem(index).CharPosition)
				{
					break;
				}
			}
			while (index < count && GetItem(index).CharPosition < position + length)
			{
				_list.RemoveAt(index);
				// Keeps count equal to the shrinking list so the shifting loop stays in bounds.
				count--;
			}
			while (index < count)
			{
				GetItem(index).CharPosition -= length;
				index++;
			}
		}
		public void SetTabChange(GrapeCity.ActiveReports.Win.Internal.ParagraphProperties props, int position, System.Collections.Generic.IList<int> tabPositions, System.Collections.Generic.IList<byte> tabTypes)
		{
			// GetPap returns null on an empty list, and then nothing is changed; an entry without a
			// modifier buffer gets one before the final SetTabChanges call.
			GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry = GetPap(position);
			int i;
			int j;
			byte deleteCount = 0;
			short[] deletePositions = new short[64];
			short[] deleteTolerances = new short[64];
			byte addCount = 0;
			short[] addPositions = new short[64];
			byte[] addTypes = new byte[64];
			bool found;
			// An old tab (props.dxTab with props.tabDesc) goes on the delete list when no new tab
			// has the same position and type. A new tab goes on the add list when no old pair
			// matches it. Positions are compared as shorts.
			int newCount = tabPositions == null ? 0 : tabPositions.Count;
			int oldCount = props.dxTab == null ? 0 : props.dxTab.Count;
			for (i = 0; i < oldCount; i++)
			{
				found = false;
				for (j = 0; j < newCount; j++)
				{
					if ((short)tabPositions[j] == (short)props.dxTab[i] && tabTypes[j] == props.tabDesc[i])
					{
						found = true;
						break;
					}
				}
				// A position already on the delete list is not recorded twice.
				if (!found && System.Array.IndexOf<short>(deletePositions, (short)props.dxTab[i]) == -1)
				{
					deletePositions[deleteCount] = (short)props.dxTab[i];
					deleteTolerances[deleteCount] = 0;
					deleteCount++;
				}
			}
			for (i = 0; i < newCount; i++)
			{
				found = false;
				for (j = 0; j < oldCount; j++)
				{
					if ((short)tabPositions[i] == (short)props.dxTab[j] && tabTypes[i] == props.tabDesc[j])
					{
						found = true;
						break;
					}
				}
				if (!found && System.Array.IndexOf<short>(addPositions, (short)((short)tabPositions[i] & 65535)) == -1)
				{
					addPositions[addCount] = (short)((short)tabPositions[i] & 65535);
					addTypes[addCount] = (byte)(tabTypes[i] & 65535);
					addCount++;
				}
			}
			// When the old and new tab sets are equal, the entry is left untouched.
			if (addCount == 0 && deleteCount == 0)
			{
				return;
			}
			// The layout is a length byte, the delete count, deleteCount positions and then
			// deleteCount tolerances as 2-byte values, the add count, addCount positions, and then
			// addCount one-byte types. One delete and two adds give 2 + 4 + 1 + 6 = 13 bytes, with
			// the add count at offset 6, positions at 7 to 10 and types at 11 and 12.
			int size = 2 + deleteCount * 4 + 1 + addCount * 3;
			byte[] data = new byte[size];
			// The first byte holds how many bytes follow it, capped at 255 when that number does
			// not fit in a byte.
			if (size > 256)
			{
				data[0] = 255;
			}
			else
			{
				data[0] = (byte)(size - 1);
			}
			data[1] = deleteCount;
			if (deleteCount != 0)
			{
				for (int k = 0; k < deleteCount; k++)
				{
					// BitConverter writes each short in the platform's byte order.
					System.BitConverter.GetBytes(deletePositions[k]).CopyTo(data, 2 + k * 2);
				}
				for (int k = 0; k < deleteCount; k++)
				{
					// Each tolerance written here is 0, as set when its delete was recorded.
					System.BitConverter.GetBytes(deleteTolerances[k]).CopyTo(data, 2 + deleteCount * 2 + k * 2);
				}
			}
			int addOffset = 2 + deleteCount * 4;
			data[addOffset] = addCount;
			if (addCount != 0)
			{
				for (int k = 0; k < addCount; k++)
				{
					System.BitConverter.GetBytes(addPositions[k]).CopyTo(data, addOffset + 1 + k * 2);
				}
				System.Array.Copy(addTypes, 0, data, addOffset + 1 + addCount * 2, addCount);
			}
			if (entry == null)
			{
				return;
			}
			if (entry.m_papmod == null)
			{
				entry.m_papmod = new GrapeCity.ActiveReports.Win.Internal.SprmBuffer();
			}
			entry.m_papmod.SetTabChanges(data);
		}
		/// <summary>
		/// Returns the same value as the private Count, for callers that walk the list with
		/// GetParagraphEntry.
		/// </summary>
		public int GetParaCount()
		{
			return _list.Count;
		}
		public GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry GetParagraphEntry(int index)
		{
			return _list[index];
		}
		private GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry GetItem(int index)
		{
			return _list[index];
		}
		/// <summary>
		/// Fills a new list with cloned entries, so the copy and the original share no
		/// ParagraphEntry objects.
		/// </summary>
		public object Clone()
		{
			System.Collections.Generic.List<ParagraphEntry> entries = new System.Collections.Generic.List<ParagraphEntry>();
			foreach (GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry entry in _list)
			{
				entries.Add((GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry)entry.Clone());
			}
			return new GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList(entries);
		}
		/// <summary>
		/// Represents one paragraph mark. Its m_papmod stays null until a sprms buffer is passed in
		/// or a format call creates one.
		/// </summary>
		internal sealed class ParagraphEntry : System.ICloneable
		{
			public int CharPosition;
			public GrapeCity.ActiveReports.Win.Internal.SprmBuffer m_papmod;
			public int m_styleIndex;
			internal ParagraphEntry(int position, int styleIndex, GrapeCity.ActiveReports.Win.Internal.SprmBuffer sprms)
			{
				CharPosition = position;
				m_styleIndex = styleIndex;
				if (sprms != null)
				{
					m_papmod = (GrapeCity.ActiveReports.Win.Internal.SprmBuffer)sprms.Clone();
				}
			}
			public object Clone()
			{
				// Goes through the constructor, so m_papmod is replaced by the result of its
				// Clone, and a null buffer stays null.
				return new GrapeCity.ActiveReports.Win.Internal.ParagraphPropertyList.ParagraphEntry(CharPosition, m_styleIndex, m_papmod);
			}
		}
	}
}
