/*
 * Keeps an editable, bindable list of theme names for a report designer and mirrors every change
 * into the report's own StringCollection. Add, AddRange, Insert and Replace ask the report site's
 * ITheme service to create each theme, then write both lists inside a ComponentUpdate scope for
 * the report and property descriptor. Removals and clears go through CollectionBase, whose
 * OnRemove and OnClear hooks update the real list, and the *Complete hooks raise ListChanged.
 * Moves rebuild the real list from this one, so the two are expected to stay the same length and
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignReportThemesCollection : CollectionBase, IBindingList
	{
		/// <summary>
		/// The report's own theme list; OnRemove deletes from it by position, so it must match this
		/// list index for index.
		/// </summary>
		private readonly StringCollection _realCollection;

		private readonly Report _report;

		private readonly PropertyDescriptor _descriptor;

		public Report Report
		{
			get
			{
				return _report;
			}
		}

		internal PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return _descriptor;
			}
		}

		/// <summary>
		/// The items are copied into the inner list here without calling CreateTheme; each List.Add
		/// still raises ItemAdded, but nothing can have subscribed to ListChanged yet.
		/// </summary>
		public DesignReportThemesCollection(Report report, PropertyDescriptor descriptor, StringCollection collection)
		{
			if (report == null)
			{
				throw new ArgumentNullException("report");
			}
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}
			_descriptor = descriptor;
			_report = report;
			_realCollection = collection;
			if (collection != null)
			{
				foreach (string item in collection)
				{
					List.Add(item);
				}
			}
		}

		private void UpdateRealCollection()
		{
			// Clears the real list and refills it in this list's order inside one update scope;
			// the move methods use it after an InnerList.Insert that skips the CollectionBase
			// hooks.
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();
				for (int i = 0; i < List.Count; i++)
				{
					_realCollection.Add(this[i]);
				}
			}
		}

		public void Add(string value)
		{
			// ITheme is null when the report has no site or the service is missing, and then only
			// the name is stored. The real list is written before List.Add; OnInsert is not
			// overridden, so the name is added to it once.
			ITheme theme = ((_report.Site != null) ? ((ITheme)_report.Site.GetService(typeof(ITheme))) : null);
			using (new ComponentUpdate(_report, _descriptor))
			{
				theme?.CreateTheme(value);
				_realCollection.Add(value);
				List.Add(value);
			}
		}

		public void AddRange(IEnumerable<string> values)
		{
			ITheme theme = ((_report.Site != null) ? ((ITheme)_report.Site.GetService(typeof(ITheme))) : null);
			using (new ComponentUpdate(_report, _descriptor))
			{
				// All values share one update scope, and a CreateTheme call is made for each value
				// in turn.
				foreach (string value in values)
				{
					theme?.CreateTheme(value);
					_realCollection.Add(value);
					List.Add(value);
				}
			}
		}

		public void Insert(int index, string value)
		{
			ITheme theme = ((_report.Site != null) ? ((ITheme)_report.Site.GetService(typeof(ITheme))) : null);
			using (new ComponentUpdate(_report, _descriptor))
			{
				theme?.CreateTheme(value);
				_realCollection.Insert(index, value);
				List.Insert(index, value);
			}
		}

		public void Replace(int index, string value)
		{
			ITheme theme = ((_report.Site != null) ? ((ITheme)_report.Site.GetService(typeof(ITheme))) : null);
			using (new ComponentUpdate(_report, _descriptor))
			{
				theme?.CreateTheme(value);
				_realCollection[index] = value;
				List[index] = value;
			}
		}

		public bool Contains(string value)
		{
			// Checks the mirrored real list rather than the inner list.
			return _realCollection.Contains(value);
		}

		public void Remove(string value)
		{
			// Goes through CollectionBase, so OnRemove drops the same index from the real list and
			// OnRemoveComplete raises ItemDeleted.
			base.List.Remove(value);
		}

		public void MoveUp(int index)
		{
			// Valid range is 1 to Count - 1, so the item can move up one place. Example: index 2
			// in [a, b, c] becomes [a, c, b].
			if (index <= 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			object obj = base.InnerList[index];
			if (obj != null)
			{
				// RemoveAt runs OnRemove, which shortens the real list and raises ItemDeleted,
				// before the item is put back.
				RemoveAt(index);
				base.InnerList.Insert(index - 1, obj);
				UpdateRealCollection();
				// ListChangedEventArgs takes the new index first, so this reports a move from
				// index to index - 1.
				this.ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
			}
		}

		public void MoveDown(int index)
		{
			// Valid range is 0 to Count - 2, so there is a next slot to move into.
			if (index < 0 || index >= Count - 1)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			object obj = base.InnerList[index];
			if (obj != null)
			{
				RemoveAt(index);
				base.InnerList.Insert(index + 1, obj);
				UpdateRealCollection();
				this.ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
			}
		}

		public string this[int index]
		{
			get
			{
				// Returns null when the stored object is not a string.
				return List[index] as string;
			}
		}

		protected override void OnClear()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				// The real list is cleared inside the update scope before base.OnClear runs.
				_realCollection.Clear();
			}
			base.OnClear();
		}

		protected override void OnRemove(int index, object value)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.RemoveAt(index);
			}
			base.OnRemove(index, value);
		}

		private void OnListChanged(ListChangedType type, int oldIndex, int newIndex)
		{
			this.ListChanged?.Invoke(this, new ListChangedEventArgs(type, oldIndex, newIndex));
		}

		/// <summary>
		/// Indexing, sorting and searching are not supported; these members are empty or return
		/// fixed values.
		/// </summary>
		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		bool IBindingList.AllowNew
		{
			get
			{
				return true;
			}
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get
			{
				return null;
			}
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			// Always returns 0, whatever the key.
			return 0;
		}

		bool IBindingList.SupportsSorting
		{
			get
			{
				return false;
			}
		}

		bool IBindingList.IsSorted
		{
			get
			{
				return false;
			}
		}

		bool IBindingList.AllowRemove
		{
			get
			{
				return true;
			}
		}

		bool IBindingList.SupportsSearching
		{
			get
			{
				return false;
			}
		}

		ListSortDirection IBindingList.SortDirection
		{
			get
			{
				return ListSortDirection.Ascending;
			}
		}

		public event ListChangedEventHandler ListChanged;

		bool IBindingList.SupportsChangeNotification
		{
			get
			{
				return true;
			}
		}

		void IBindingList.RemoveSort()
		{
		}

		object IBindingList.AddNew()
		{
			return AddNew();
		}

		public string AddNew()
		{
			// Adds an empty name without calling CreateTheme. Only the real list write is inside
			// the update scope; List.Add then raises ItemAdded.
			string text = string.Empty;
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add(text);
			}
			List.Add(text);
			return text;
		}

		bool IBindingList.AllowEdit
		{
			get
			{
				return true;
			}
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			// The index goes in the ListChangedEventArgs new-index slot and -1 in the old-index
			// slot.
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			OnListChanged(ListChangedType.ItemAdded, index, -1);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}
	}
}
