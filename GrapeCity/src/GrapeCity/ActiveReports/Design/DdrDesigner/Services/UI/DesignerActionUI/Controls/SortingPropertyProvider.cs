/*
 * Holds the owner, the property descriptor and the SortByCollection that SortingEditor writes back
 * into, plus two optional callbacks. SynchronizeSorting replaces the contents of Sorting with the
 * given items, then passes that collection to the action supplied to the constructor. Update runs
 * UpdateAction. Either callback is skipped when null, and Sorting must be set before
 * SynchronizeSorting runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	using Action = System.Action;
	/// <summary>
	///  	 Wrapper for property value to hold updated collection during property changing
	/// </summary>
	internal sealed class SortingPropertyProvider
	{
		public PropertyDescriptor PropertyDescriptor { get; set; }
		public Action UpdateAction;
		public Component Owner { get; set; }
		public SortByCollection Sorting { get; set; }

		public SortingPropertyProvider()
		{
		}

		public SortingPropertyProvider(Action<SortByCollection> sortingListUpdateAction)
		{
			this._synchronizeSorting = sortingListUpdateAction;
		}

		private readonly Action<PageReportModel.SortByCollection> _synchronizeSorting;
		public void SynchronizeSorting(IEnumerable<SortBy> currentValue)
		{
			this.Sorting.Clear();
			foreach (var val in currentValue)
			{
				this.Sorting.Add(val);
			}
			if (this._synchronizeSorting != null)
				this._synchronizeSorting(this.Sorting);
		}

		public void Update()
		{
			if (this.UpdateAction != null)
				this.UpdateAction();
		}
	}
}
