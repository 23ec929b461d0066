using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	// Manages the changes to the Parameter collection items
	/// <summary>
	/// In case of any change to the collection, the methods report it to the change service.
	/// </summary>
	internal class ParameterCollection : IList
	{
		/// <summary>
		/// Wraps the report's Parameters so every change raises changing and changed events on the
		/// report, giving the designer undo entries and a modified state.
		/// </summary>
		private readonly GrapeCity.ActiveReports.SectionReport _rpt;
		private PropertyDescriptor _pdParameters = null;
		private IComponentChangeService _componentChangeService = null;

		public ParameterCollection(SectionReport rpt)
		{
			_rpt = rpt;
		}

		/// <summary>
		/// The service and the "Parameters" descriptor are looked up together on first use, once
		/// the report has a site; later calls reuse them.
		/// </summary>
		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				if (_componentChangeService == null)
				{
					_pdParameters = TypeDescriptor.GetProperties(_rpt)["Parameters"];
					// Throws when the report has no site yet, so the collection can only be used
					// on a report placed on a design surface.
					_componentChangeService = ((IComponent)_rpt).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				}
				return _componentChangeService;
			}
		}

		/// <summary>
		/// Remove the parameter object from collection with the notification about the change
		/// </summary>
		/// <param name="parameter">Item to be removed from the collection</param>
		public void Remove(GrapeCity.ActiveReports.SectionReportModel.Parameter parameter)
		{
			IComponentChangeService componentChangeService = this.ComponentChangeService;
			// Changing must be raised before the edit and changed after it, so the undo engine can
			// take a snapshot of the parameters before they change.
			if (componentChangeService != null) componentChangeService.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.Remove(parameter);
			// Old and new values are passed as null; listeners get only the member that changed,
			// not its contents.
			if (componentChangeService != null) componentChangeService.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		public bool IsSynchronized => false;

		/// <summary>
		/// Get current count
		/// </summary>
		public int Count => _rpt.Parameters.Count;

		/// <summary>
		/// Copy the items of collection
		/// </summary>
		public void CopyTo(Array array, int index) => ((ICollection)_rpt.Parameters)?.CopyTo(array, index);

		/// <summary>
		/// Returns null, so callers cannot lock on it; together with IsSynchronized being false,
		/// the collection offers no thread synchronization.
		/// </summary>
		public object SyncRoot => null;

		/// <summary>
		/// Get the enumerator
		/// </summary>
		public IEnumerator GetEnumerator() => _rpt.Parameters.GetEnumerator();

		/// <summary>
		/// Get the read-only status
		/// </summary>
		public bool IsReadOnly => false;


		/// <summary>
		/// Get the certain item with directly specified index, no changes in collection, don't bother with report notification
		/// </summary>
		public object this[int index]
		{
			get => _rpt.Parameters[index];
			// Assignment through the indexer is ignored and raises no notification, so items
			// cannot be replaced by index.
			set
			{
			}
		}

		/// <summary>
		/// Remove the item from the collection with the report notification
		/// </summary>
		/// <param name="index">Index of the collection item to be deleted</param>
		public void RemoveAt(int index)
		{
			IComponentChangeService componentChangeService = this.ComponentChangeService;
			if (componentChangeService != null) componentChangeService.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.RemoveAt(index);
			if (componentChangeService != null) componentChangeService.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		/// <summary>
		/// Add at the directly specified position with a notification
		/// </summary>
		/// <param name="index">Insert position</param>
		/// <param name="value">Item to be added</param>
		public void Insert(int index, object value)
		{
			IComponentChangeService componentChangeService = this.ComponentChangeService;
			if (componentChangeService != null) componentChangeService.OnComponentChanging(_rpt, _pdParameters);
			// A value that is not a Parameter is passed on as null.
			_rpt.Parameters.Insert(index, value as GrapeCity.ActiveReports.SectionReportModel.Parameter);
			if (componentChangeService != null) componentChangeService.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		/// <summary>
		/// Remove with the report notification
		/// </summary>
		/// <param name="value">The item to be removed</param>
		public void Remove(object value)
		{
			IComponentChangeService componentChangeService = this.ComponentChangeService;
			if (componentChangeService != null) componentChangeService.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.Remove(value as GrapeCity.ActiveReports.SectionReportModel.Parameter);
			if (componentChangeService != null) componentChangeService.OnComponentChanged(_rpt, _pdParameters, null, null);
		}


		/// <summary>
		/// Membership check; always reports the item as not contained
		/// </summary>
		/// <param name="value">Item to be found</param>
		/// <returns>Always false</returns>
		public bool Contains(object value) => false;

		/// <summary>
		/// Clear the collection with the change report notification
		/// </summary>
		public void Clear()
		{
			IComponentChangeService componentChangeService = this.ComponentChangeService;
			if (componentChangeService != null) componentChangeService.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.Clear();
			if (componentChangeService != null) componentChangeService.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		/// <summary>
		/// Search the item index inside the collection with the report notification.
		/// </summary>
		/// <param name="value">Item which index is to be found</param>
		public int IndexOf(object value)
		{
			// Even this lookup raises changing and changed events, so each call can register as a
			// modification of the report.
			IComponentChangeService componentChangeService = this.ComponentChangeService;
			if (componentChangeService != null) componentChangeService.OnComponentChanging(_rpt, _pdParameters);
			int result = _rpt.Parameters.IndexOf(value as GrapeCity.ActiveReports.SectionReportModel.Parameter);
			if (componentChangeService != null) componentChangeService.OnComponentChanged(_rpt, _pdParameters, null, null);
			return result;
		}

		/// <summary>
		/// Add an item with the notification about the change to the report
		/// </summary>
		/// <param name="value">Item to be added</param>
		public int Add(object value)
		{
			IComponentChangeService componentChangeService = this.ComponentChangeService;
			if (componentChangeService != null) componentChangeService.OnComponentChanging(_rpt, _pdParameters);
			int result = _rpt.Parameters.Add(value as GrapeCity.ActiveReports.SectionReportModel.Parameter);
			if (componentChangeService != null) componentChangeService.OnComponentChanged(_rpt, _pdParameters, null, null);
			return result;
		}

		/// <summary>
		/// Get fixed-size property status
		/// </summary>
		public bool IsFixedSize => false;
	}
}
