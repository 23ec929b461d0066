/*
 * Presents a report's parameters to Windows Forms data binding as DesignReportParameter wrappers
 * held in the same order as the report's ReportParameterCollection. New rows get a generated name
 * that no existing parameter uses, with the prompt set to the same text. Adds write the report
 * collection before the wrapper list. Removals and clears go through the CollectionBase hooks,
 * which drop the report entry at the same index. Moves rebuild the report collection from wrapper
 * order. Each report change is wrapped in a ComponentUpdate for the report and descriptor, and
 * ListChanged tells bound controls what changed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignReportParameterCollection : CollectionBase, IBindingList
	{
		/// <summary>
		/// Kept in the same order as InnerList, since OnRemove removes by index.
		/// </summary>
		public ReportParameterCollection _realCollection;
		private readonly Report _report;
		private readonly PropertyDescriptor _descriptor;

		public Report Report
		{
			get { return _report; }
		}

		internal PropertyDescriptor PropertyDescriptor
		{
			get { return _descriptor; }
		}

		public DesignReportParameterCollection(Report report, PropertyDescriptor descriptor, ReportParameterCollection realCollection, IMasterContentService masterContentService)
		{
			if (report == null)
				throw new ArgumentNullException("report");
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");
			if (masterContentService == null)
				throw new ArgumentNullException("masterContentService");

			_descriptor = descriptor;
			_report = report;
			_realCollection = realCollection;

			if (realCollection != null)
			{
				foreach (ReportParameter reportParameter in realCollection)
				{
					// A parameter is read-only only when the master owns it and the report being
					// edited is not the master.
					bool ownedByMaster = masterContentService.GetOwner(reportParameter) == ItemOwners.Master && !masterContentService.IsMaster;
					InnerList.Add(CreateDesignWrapper(report, reportParameter, ownedByMaster));
				}
			}
		}

		private void UpdateRealCollection()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();
				for (int i = 0; i < List.Count; i++)
				{
					_realCollection.Add((ReportParameter) this[i]);
				}
			}
		}

		private DesignReportParameter CreateDesignWrapper(Report report, ReportParameter realReportParameter, bool readOnly)
		{
			// Unlike the image wrapper, the parameter wrapper also receives the report.
			return new DesignReportParameter(report, this, realReportParameter, readOnly);
		}

		public int Add(DesignReportParameter designReportParameter)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add((ReportParameter) designReportParameter);
			}

			// The report already holds the parameter; List.Add then raises ItemAdded at the new
			// index.
			return List.Add(designReportParameter);
		}

		public void Remove(DesignReportParameter designReportParameter)
		{
			// Runs OnRemove, which also drops the report's parameter at the same index.
			List.Remove(designReportParameter);
		}

		public void MoveUp(int index)
		{
			// Allowed indexes are 1 to Count - 1.
			if (index <= 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");

			object item = InnerList[index];
			if (item == null)
				return;

			// The item is taken out of the wrapper list and inserted one slot earlier, bypassing
			// the CollectionBase hooks. For index 2 it now sits at 1.
			InnerList.RemoveAt(index);
			InnerList.Insert(index - 1, item);
			// The report's collection is rebuilt from the new wrapper order.
			UpdateRealCollection();

			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		public void MoveDown(int index)
		{
			// Allowed indexes are 0 to Count - 2; with three parameters, index 1 moves to 2.
			if (index < 0 || index >= Count - 1)
				throw new ArgumentOutOfRangeException("index");

			object item = InnerList[index];
			if (item == null)
				return;

			RemoveAt(index);
			InnerList.Insert(index + 1, item);
			// The report collection is cleared and refilled from InnerList, so it ends in the
			// moved order.
			UpdateRealCollection();

			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}

		public DesignReportParameter this[int index]
		{
			get
			{
				// Yields null for an entry that is not a DesignReportParameter.
				return List[index] as DesignReportParameter;
			}
		}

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
				// Positional removal relies on the report collection matching the wrapper order.
				_realCollection.RemoveAt(index);
			}
			base.OnRemove(index, value);
		}

		private ReportParameter CreateDefaultReportParameter()
		{
			ReportParameter result = new ReportParameter();
			// Names are tried from counter 1 upward until none in the report collection uses one;
			// if the names for 1 and 2 are taken, the name for 3 is used.
			int counter = 1;
			string paramName = GetDefaultName(counter);
			while (!IsUniqueName(paramName))
				paramName = GetDefaultName(++counter);
			result.Name = paramName;
			// The prompt starts as the same text as the name.
			result.Prompt = (ExpressionInfo) paramName;
			return result;
		}

		private bool IsUniqueName(string name)
		{
			// Only the report collection is checked, with an exact string comparison.
			foreach (ReportParameter item in _realCollection)
			{
				if (item.Name == name)
					return false;
			}
			return true;
		}

		private static string GetDefaultName(int counter)
		{
			// The name comes from a resource pattern formatted with the counter.
			return string.Format(CommonResources.DefaultReportParameterName, counter);
		}

		internal void NotifyListItemChanged(DesignReportParameter item)
		{
			int index = InnerList.IndexOf(item);
			// A wrapper no longer in the list raises nothing.
			if (index < 0)
				return;

			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		private void OnListChanged(ListChangedType changedType, int index, int oldIndex)
		{
			if (ListChanged != null)
			{
				ListChanged(this, new ListChangedEventArgs(changedType, index, oldIndex));
			}
		}


		/// <summary>
		/// Unlike the image collection, the unsupported sort, index and search members here do
		/// nothing or return fixed values (Find 0, SortProperty null, SortDirection Ascending)
		/// instead of throwing.
		/// </summary>
		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		bool IBindingList.AllowNew
		{
			get { return true; }
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return null; }
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return 0;
		}

		bool IBindingList.SupportsSorting
		{
			get { return false; }
		}

		bool IBindingList.IsSorted
		{
			get { return false; }
		}

		bool IBindingList.AllowRemove
		{
			get { return true; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return false; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return ListSortDirection.Ascending; }
		}

		public event ListChangedEventHandler ListChanged;

		bool IBindingList.SupportsChangeNotification
		{
			get { return true; }
		}

		void IBindingList.RemoveSort()
		{
		}

		object IBindingList.AddNew()
		{
			return AddNew();
		}

		public DesignReportParameter AddNew()
		{
			// Unlike a new embedded image, the new parameter starts with a generated unique name
			// and a matching prompt.
			DesignReportParameter designReportParameter = CreateDesignWrapper(_report, CreateDefaultReportParameter(), false);
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add((ReportParameter) designReportParameter);
			}
			List.Add(designReportParameter);
			return designReportParameter;
		}

		bool IBindingList.AllowEdit
		{
			get { return true; }
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Each completed CollectionBase change is forwarded to ListChanged with the affected
			// index.
			base.OnSetComplete(index, oldValue, newValue);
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
