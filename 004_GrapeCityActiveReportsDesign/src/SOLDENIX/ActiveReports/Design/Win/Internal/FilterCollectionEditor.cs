/*
 * Collection editor that keeps a custom report item's filter list in step with the items it
 * creates and removes.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Editor to manage the list of filters
	/// </summary>
	internal sealed class FilterCollectionEditor : CollectionEditor
	{
		public FilterCollectionEditor(Type type) : base(type)
		{
		}

		protected override object CreateInstance(Type itemType)
		{
			// Each new filter goes into CustomData.Filters at once, and the editor works with the
			// FilterItem wrapper.
			var filter = new Filter();
			((CustomReportItem)Context.Instance).CustomData.Filters.Add(filter);
			return new FilterItem(filter);
		}

		protected override void DestroyInstance(object instance)
		{
			// The removed item must be a FilterItem; its wrapped Filter is taken out of the report
			// item.
			var filterItem = ((FilterItem)instance);
			((CustomReportItem)Context.Instance).CustomData.Filters.Remove(filterItem.Filter);
			base.DestroyInstance(instance);
		}
	}
}
