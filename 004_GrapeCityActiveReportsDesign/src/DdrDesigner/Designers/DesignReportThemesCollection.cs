/*
 * Keeps an editable list of theme names in step with a report's ExpressionInfoCollection, so a
 * collection editor or binding can change report themes. Each change is made to both lists at the
 * same index, inside a ComponentUpdate scope for the report and its property descriptor. Where the
 * site offers an ITheme service, added, inserted or replaced names are passed to it first. The
 * CollectionBase hooks at the end raise ListChanged after each set, insert and remove. On a merged
 * report, adding replaces the whole list with one entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	// wrapper for ExpressionInfoCollection. Allows Collection Editor to update collection 
	// via Add, AddRange, Insert, Replace, Remove methods
	internal sealed class DesignReportThemesCollection : CollectionBase, IBindingList
	{
		private readonly ExpressionInfoCollection _realCollection;
		private readonly Report _report;
		private readonly PropertyDescriptor _descriptor;

		public Report Report { get { return _report; } }

		internal PropertyDescriptor PropertyDescriptor { get { return _descriptor; } }

		public event ListChangedEventHandler ListChanged;

		public DesignReportThemesCollection(Report report, PropertyDescriptor descriptor, ExpressionInfoCollection reportThemes)
		{
			if (report == null)
				throw new ArgumentNullException("report");
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			_descriptor = descriptor;
			_report = report;
			_realCollection = reportThemes;

			// Each theme expression is stored as its string form, so the two lists start with the
			// same order and indexes.
			if (reportThemes != null)
			{
				foreach (ExpressionInfo theme in reportThemes)
				{
					var itemValue = (string)theme;
					List.Add(itemValue);
				}
			}
		}

		/// <summary>
		/// Rebuilds the report collection from this list in order, for moves that change InnerList
		/// directly and skip the insert hooks.
		/// </summary>
		private void UpdateRealCollection()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();

				for (int i = 0; i < List.Count; i++)
				{
					_realCollection.Add(this[i]);
				}
			}
		}

		public void Add(string theme)
		{
			// On a merged report with entries, the new name replaces the list instead of adding to
			// it.
			if (TryReplaceOnMergedReport(theme))
				return;

			var themeService = _report.Site == null ? null : (ITheme)_report.Site.GetService(typeof(ITheme));

			using (new ComponentUpdate(_report, _descriptor))
			{
				if (themeService != null)
				{
					themeService.CreateTheme(theme);
				}
				_realCollection.Add(theme);

				List.Add(theme);
			}
		}

		/// <summary>
		/// Example: list [A, B, C] on a merged report: C and B are removed through RemoveAt, which
		/// also removes them from the report collection, then A is replaced, giving [theme]; an
		/// empty list or unmerged report returns false.
		/// </summary>
		private bool TryReplaceOnMergedReport(string theme)
		{
			if (!_report.IsMerged || List.Count == 0)
				return false;

			while (List.Count > 1)
				RemoveAt(List.Count - 1);

			Replace(0, theme);
			return true;
		}


		/// <summary>
		/// Unlike Add, this has no merged-report check and appends every name, all in one
		/// ComponentUpdate scope.
		/// </summary>
		public void AddRange(IEnumerable<String> themes)
		{
			var themeService = _report.Site == null ? null : (ITheme)_report.Site.GetService(typeof(ITheme));

			using (new ComponentUpdate(_report, _descriptor))
			{
				foreach (var theme in themes)
				{
					if (themeService != null)
					{
						themeService.CreateTheme(theme);
					}
					_realCollection.Add(theme);
					List.Add(theme);
				}
			}
		}

		public void Insert(int index, string value)
		{
			var themeService = _report.Site == null ? null : (ITheme)_report.Site.GetService(typeof(ITheme));

			using (new ComponentUpdate(_report, _descriptor))
			{
				if (themeService != null)
				{
					themeService.CreateTheme(value);
				}
				_realCollection.Insert(index, value);

				List.Insert(index, value);
			}
		}

		public void Replace(int index, string value)
		{
			var themeService = _report.Site == null ? null : (ITheme)_report.Site.GetService(typeof(ITheme));

			using (new ComponentUpdate(_report, _descriptor))
			{
				if (themeService != null)
				{
					themeService.CreateTheme(value);
				}
				_realCollection[index] = value;

				// Setting through List runs OnSetComplete, which raises an ItemChanged notice for
				// this index.
				List[index] = (object)value;
			}
		}

		public bool Contains(string theme)
		{
			// Checks the report collection, not this list.
			return _realCollection.Contains(theme);
		}

		public void Remove(string theme)
		{
			// List.Remove goes through OnRemove, which also removes the matching index from the
			// report collection.
			List.Remove(theme);
		}


		public void MoveUp(int index)
		{
			// Valid indexes are 1 to Count - 1, since the first item cannot move up.
			if (index <= 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");

			object item = InnerList[index];

			if (item == null)
				return;

			RemoveAt(index);

			// Example: [A, B, C] with index 2 removes C and inserts it at 1, giving [A, C, B]; the
			// RemoveAt also raised ItemDeleted, and ItemMoved follows.
			InnerList.Insert(index - 1, item);
			UpdateRealCollection();
			ListChangedEventHandler handler = ListChanged;
			if (handler != null)
				handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		public void MoveDown(int index)
		{
			// Valid indexes are 0 to Count - 2, since the last item cannot move down.
			if (index < 0 || index >= (Count - 1))
				throw new ArgumentOutOfRangeException("index");

			object item = InnerList[index];

			if (item == null)
				return;

			RemoveAt(index);

			// Example: [A, B, C] with index 0 removes A, leaving [B, C], then inserts it at 1,
			// giving [B, A, C].
			InnerList.Insert(index + 1, item);
			UpdateRealCollection();
			ListChangedEventHandler handler = ListChanged;
			if (handler != null)
				handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}


		/// <summary>
		/// Returns null for an entry that is not a string.
		/// </summary>
		public String this[int index] => List[index] as String;

		protected override void OnClear()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();
			}
			base.OnClear();
		}

		protected override void OnRemove(int index, object value)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				// Removes by index, so this depends on both lists keeping the same order.
				_realCollection.RemoveAt(index);
			}
			base.OnRemove(index, value);
		}

		private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
		{
			if (this.ListChanged != null)
			{
				ListChanged(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
			}
		}

		#region IBindingList members
		/// <summary>
		/// Sorting, indexing and searching members do nothing and report no support.
		/// </summary>
		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		bool IBindingList.AllowNew => true;

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		PropertyDescriptor IBindingList.SortProperty => null;

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return 0;
		}

		bool IBindingList.SupportsSorting => false;

		bool IBindingList.IsSorted => false;

		bool IBindingList.AllowRemove => true;

		bool IBindingList.SupportsSearching => false;

		ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;

		bool IBindingList.SupportsChangeNotification => true;

		void IBindingList.RemoveSort()
		{
		}

		object IBindingList.AddNew()
		{
			return AddNew();
		}

		/// <summary>
		/// Adds an empty name without calling the theme service; on a merged report it replaces the
		/// list instead.
		/// </summary>
		public string AddNew()
		{
			var theme = string.Empty;
			if (TryReplaceOnMergedReport(theme))
				return theme;
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add(theme);
			}
			// Added outside the ComponentUpdate scope; OnInsertComplete then raises ItemAdded.
			List.Add(theme);
			return theme;
		}

		bool IBindingList.AllowEdit => true;

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			// The hook notices pass -1 as the old index.
			this.OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			this.OnListChanged(ListChangedType.ItemAdded, index, -1);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			this.OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}

		#endregion
	}
}
