/*
 * Contracts for undo history. Each entry records an undo operation, the update reason, an update
 * count, flags, a data object and a point. The stack is a list of entries that also supports the
 * update interface and reports an UndoCount.
 */
using System.Drawing;
using VelneNo.Common;
using VelneNo.Editor.TextSource;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IUndoEntry
	{
		VelneNo.Editor.TextSource.UndoOperation Operation { get; set; }
		VelneNo.Editor.TextSource.UpdateReason Reason { get; set; }
		int UpdateCount { get; set; }
		VelneNo.Editor.TextSource.UndoFlags UndoFlag { get; set; }
		object Data { get; set; }
		Point Position { get; set; }
	}

	internal interface IUndoStack2 : System.Collections.Generic.IList<IUndoEntry>, System.Collections.Generic.ICollection<IUndoEntry>, System.Collections.Generic.IEnumerable<IUndoEntry>, System.Collections.IEnumerable, VelneNo.Common.IUpdate
	{
		/// <summary>
		/// Clear, Add and RemoveAt repeat signatures already declared by IList and ICollection, so
		/// one public method in the implementing class satisfies both declarations.
		/// </summary>
		void Clear();
		void Add(IUndoEntry operation);
		void RemoveAt(int index);
		int UndoCount { get; }
	}
}
