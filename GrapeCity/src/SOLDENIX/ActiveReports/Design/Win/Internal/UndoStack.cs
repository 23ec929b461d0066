/*
 * A list of undo entries that keeps a running count of every entry except Navigate entries with
 * null Data. Add, RemoveAt and Clear adjust that count, and Update rebuilds it. Nested
 * BeginUpdate/EndUpdate pairs trigger a recount when the last EndUpdate brings the counter to
 * zero.
 */
using VelneNo.Common;
using VelneNo.Editor.TextSource;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class UndoStack : List<IUndoEntry>, IUndoStack2, IList<IUndoEntry>, ICollection<IUndoEntry>, IEnumerable<IUndoEntry>, System.Collections.IEnumerable, IUpdate
	{
		private int updateCount;

		private int undoCount;

		public virtual int UpdateCount
		{
			get
			{
				return updateCount;
			}
		}

		public virtual int BeginUpdate()
		{
			updateCount++;
			return updateCount;
		}

		public virtual int EndUpdate()
		{
			updateCount--;
			if (updateCount == 0)
			{
				Update();
			}
			return updateCount;
		}

		public virtual int DisableUpdate()
		{
			updateCount++;
			return updateCount;
		}

		/// <summary>
		/// Unlike EndUpdate, this decrements without recounting, even when the counter reaches
		/// zero.
		/// </summary>
		public virtual int EnableUpdate()
		{
			updateCount--;
			return updateCount;
		}

		public void Update()
		{
			undoCount = 0;
			// For a non-Navigate entry, a Navigate with null Data and a Navigate with Data, the
			// count ends at 2.
			foreach (IUndoEntry item in this)
			{
				if (item.Operation != UndoOperation.Navigate || item.Data != null)
				{
					undoCount++;
				}
			}
		}

		public new void Clear()
		{
			base.Clear();
			undoCount = 0;
		}

		public new void Add(IUndoEntry item)
		{
			base.Add(item);
			if (item.Operation != UndoOperation.Navigate || item.Data != null)
			{
				undoCount++;
			}
		}

		public new void RemoveAt(int index)
		{
			// Reading the entry first lets an out-of-range index throw before the count changes.
			IUndoEntry entry = base[index];
			if (entry.Operation != UndoOperation.Navigate || entry.Data != null)
			{
				undoCount--;
			}
			base.RemoveAt(index);
		}

		public int UndoCount
		{
			get
			{
				return undoCount;
			}
		}
	}
}
