/*
 * A list of expressions that raises ItemAdded after each insert and ItemRemoved after each
 * removal. Each event carries the position and the item involved. Collection<T> routes Add and
 * Insert through InsertItem, and Remove and RemoveAt through RemoveItem. SetItem and ClearItems
 * are not overridden, so replacing an item through the indexer, or calling Clear, raises no event.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using GrapeCity.ActiveReports.Rdl.Validation;
	using GrapeCity.Enterprise.Data.Expressions;

	[Serializable]
	public sealed class ExpressionInfoCollection : Collection<ExpressionInfo>, IList<ExpressionInfo>
	{
		public ExpressionInfoCollection()
		{
		}

		public bool IsReadOnly { get { return false; } }

		/// <summary>
		/// Adds the items one by one, so each one raises its own ItemAdded event. A null argument
		/// throws when foreach starts.
		/// </summary>
		public void AddRange(IEnumerable<ExpressionInfo> expressions)
		{
			foreach (var e in expressions)
			{
				Add(e);
			}
		}

		protected override void InsertItem(int index, ExpressionInfo item)
		{
			base.InsertItem(index, item);
			OnItemAdded(index, item);
		}

		protected override void RemoveItem(int index)
		{
			// The item is read before removal, because afterward that index no longer refers to
			// it.
			var removed = this[index];
			base.RemoveItem(index);
			OnItemRemoved(index, removed);
		}

		public event ExpressionInfoCollectionEventHandler ItemAdded;

		public event ExpressionInfoCollectionEventHandler ItemRemoved;

		private void OnItemAdded(int index, ExpressionInfo value)
		{
			ItemAdded?.Invoke(this, new ExpressionInfoCollectionEventArgs(index, value));
		}

		private void OnItemRemoved(int index, ExpressionInfo value)
		{
			ItemRemoved?.Invoke(this, new ExpressionInfoCollectionEventArgs(index, value));
		}
	}

	/// <summary>
	/// Event data that carries the position and the expression that was added or removed.
	/// </summary>
	public sealed class ExpressionInfoCollectionEventArgs : EventArgs
	{
		private readonly ExpressionInfo _value;
		private readonly int _index;

		public ExpressionInfoCollectionEventArgs(int index, ExpressionInfo value)
		{
			_value = value;
			_index = index;
		}

		public ExpressionInfo Value
		{
			get { return _value; }
		}

		public int Index
		{
			get { return _index; }
		}
	}
}
