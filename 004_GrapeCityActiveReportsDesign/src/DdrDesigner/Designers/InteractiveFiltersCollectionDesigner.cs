/*
 * Holds a report item's interactive filters as a design collection that pairs each
 * InteractiveFilter with an InteractiveFilterDesigner. The owner-based constructors load the
 * owner's filter list and set Site to that owner's InteractiveFilters property.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class InteractiveFiltersCollectionDesigner : DesignCollection<InteractiveFilter, InteractiveFilterDesigner>
	{
		/// <summary>
		/// Sets no Site, so the collection is not tied to a report item.
		/// </summary>
		public InteractiveFiltersCollectionDesigner(IList<InteractiveFilter> filters)
		{
			Initialize(filters);
		}

		public InteractiveFiltersCollectionDesigner(DataRegion reportItem)
		{
			Initialize(reportItem.InteractiveFilters);
			Site = new ItemSite(reportItem, reportItem, System.ComponentModel.TypeDescriptor.GetProperties(typeof(DataRegion))[nameof(DataRegion.InteractiveFilters)]);
		}

		public InteractiveFiltersCollectionDesigner(CustomReportItem reportItem)
		{
			Initialize(reportItem.CustomData.InteractiveFilters);
			// Here the filters live on CustomData, so the descriptor comes from that type while
			// the report item is still the owner.
			Site = new ItemSite(reportItem, reportItem, System.ComponentModel.TypeDescriptor.GetProperties(typeof(CustomData))[nameof(CustomData.InteractiveFilters)]);
		}

		protected override InteractiveFilter CreateItem(Type type)
		{
			// The type argument is ignored, and every new item is a plain InteractiveFilter.
			return new InteractiveFilter();
		}

		public override InteractiveFilterDesigner CreateDesigner(InteractiveFilter item)
		{
			return new InteractiveFilterDesigner(item);
		}
	}
}
