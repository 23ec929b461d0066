/*
 * A plain data holder for one undo record, exposing each value through a virtual property backed
 * by its own field.
 */
using VelneNo.Editor.TextSource;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class UndoEntry : IUndoEntry
	{
		private UndoOperation operation;

		private UpdateReason reason;

		private int updateCount;

		private UndoFlags undoFlag;

		/// <summary>
		/// UndoStack counts a Navigate entry only when this value is not null.
		/// </summary>
		private object data;

		private Point position;

		public virtual UndoOperation Operation
		{
			get
			{
				return operation;
			}
			set
			{
				operation = value;
			}
		}

		public virtual UpdateReason Reason
		{
			get
			{
				return reason;
			}
			set
			{
				reason = value;
			}
		}

		public virtual int UpdateCount
		{
			get
			{
				return updateCount;
			}
			set
			{
				updateCount = value;
			}
		}

		public virtual UndoFlags UndoFlag
		{
			get
			{
				return undoFlag;
			}
			set
			{
				undoFlag = value;
			}
		}

		public virtual object Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		public virtual Point Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		/// <summary>
		/// Reason starts as UpdateReason.Other. UpdateCount, UndoFlag and Position keep their type
		/// defaults until set, so Position starts as a Point at 0,0.
		/// </summary>
		public UndoEntry(UndoOperation operation, object data)
		{
			Operation = operation;
			Data = data;
			Reason = UpdateReason.Other;
		}
	}
}
