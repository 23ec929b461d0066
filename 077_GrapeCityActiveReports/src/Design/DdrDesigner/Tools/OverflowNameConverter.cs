/*
 * Supplies the drop-down list of overflow placeholder names for the overflow item currently
 * selected in the designer. GetStandardValues reads the primary selection from the selection
 * service and climbs its parents to the enclosing FixedPage. It then has
 * AddChildOverflowPlaceHolders walk every page of that FixedPage recursively, collecting names
 * into one StringCollection. A missing context, missing service, a selection that is not an
 * overflow item, or the lack of an enclosing FixedPage each yields an empty list rather than an
 * error.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using PageReportModel;

	/// <summary>
	/// Lists the overflow placeholders of the fixed page that holds the selected overflow item
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public sealed class OverflowNameConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StringCollection targets = new StringCollection();
			// Each early exit returns an empty collection, so the property grid shows no choices
			// instead of failing.
			if (context == null || context.Instance == null)
			{
				return new TypeConverter.StandardValuesCollection(targets);
			}

			var selectionService = Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
			if (selectionService == null)
			{
				return new TypeConverter.StandardValuesCollection(targets);
			}

			var reportItem = selectionService.PrimarySelection as ReportItem;
			if (reportItem == null || !Win.Internal.DesignerUtilities.IsOverflowItem(reportItem))
			{
				return new TypeConverter.StandardValuesCollection(targets);
			}

			//need the FixedPage as parent
			IReportComponentContainer parent = reportItem.Parent;
			// The climb stops at the first FixedPage or at the root; outside any FixedPage, parent
			// ends as null.
			while (parent != null && !(parent is FixedPage))
			{
				parent = parent.Parent;
			}
			FixedPage fixedPage = parent as FixedPage;
			if (fixedPage == null)
			{
				return new TypeConverter.StandardValuesCollection(targets);
			}
			foreach (Page page in fixedPage.Pages)
			{
				AddChildOverflowPlaceHolders(page, targets);
			}
			// The selected item's own name is taken out so it is not offered as its own target;
			// StringCollection.Remove drops only the first match.
			targets.Remove(reportItem.Name);
			return new TypeConverter.StandardValuesCollection(targets);
		}

		/// <summary>
		/// Depth-first walk that appends names in item order, page by page, to the shared
		/// collection.
		/// </summary>
		private static void AddChildOverflowPlaceHolders(IRdlContainer container, StringCollection sc)
		{
			if (container == null)
			{
				return;
			}
			foreach (ReportItem item in container.ReportItems)
			{
				// we don't want to include items within a data region, because we don't know the placement
				if (Win.Internal.DesignerUtilities.IsDataRegionEx(item))
				{
					continue;
				}
				// A placeholder's name is added and its children are not searched.
				if (item is OverflowPlaceHolder)
				{
					sc.Add(item.Name);
					continue;
				}
				// An item that is not an IRdlContainer casts to null and stops at the guard at the
				// top, so only containers are searched deeper.
				AddChildOverflowPlaceHolders(item as IRdlContainer, sc);
			}
		}
	}
}
