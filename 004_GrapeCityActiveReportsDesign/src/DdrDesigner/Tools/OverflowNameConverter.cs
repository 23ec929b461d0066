/*
 * Lists the names of overflow placeholders that the selected overflow item can point to, as the
 * drop-down values for a string property. It finds the FixedPage that encloses the selected item
 * and searches every one of its pages recursively for OverflowPlaceHolder items. The selected
 * item's own name is then taken out of the list. When the context, the selection service or a
 * suitable selection is missing, or no FixedPage encloses the item, the list is empty.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class OverflowNameConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StringCollection stringCollection = new StringCollection();
			// Each early exit returns an empty, non-null collection, so the drop-down shows no
			// entries instead of failing.
			if (context == null || context.Instance == null)
			{
				return new StandardValuesCollection(stringCollection);
			}
			if (!(DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) is ISelectionService selectionService))
			{
				return new StandardValuesCollection(stringCollection);
			}
			if (!(selectionService.PrimarySelection is PageReportModel.ReportItem reportItem) || !DesignerUtilities.IsOverflowItem(reportItem))
			{
				return new StandardValuesCollection(stringCollection);
			}
			PageReportModel.IReportComponentContainer reportComponentContainer = reportItem.Parent;
			// Climbs the parent chain to the nearest FixedPage; if the chain ends first, the
			// container is null and the list stays empty.
			while (reportComponentContainer != null && !(reportComponentContainer is PageReportModel.FixedPage))
			{
				reportComponentContainer = reportComponentContainer.Parent;
			}
			PageReportModel.FixedPage fixedPage = reportComponentContainer as PageReportModel.FixedPage;
			if (fixedPage == null)
			{
				return new StandardValuesCollection(stringCollection);
			}
			foreach (PageReportModel.Page page in fixedPage.Pages)
			{
				AddChildOverflowPlaceHolders(page, stringCollection);
			}
			// Removes the selected item's own name so it is not offered. StringCollection.Remove
			// drops only the first match, and does nothing if the name is absent.
			stringCollection.Remove(reportItem.Name);
			return new StandardValuesCollection(stringCollection);
		}

		private static void AddChildOverflowPlaceHolders(PageReportModel.IRdlContainer container, StringCollection stringCollection)
		{
			if (container == null)
			{
				return;
			}
			foreach (PageReportModel.ReportItem reportItem in container.ReportItems)
			{
				// A data region is skipped together with all of its descendants, so placeholders
				// nested inside it are never listed.
				if (DesignerUtilities.IsDataRegionEx(reportItem))
				{
					continue;
				}
				if (reportItem is PageReportModel.OverflowPlaceHolder)
				{
					stringCollection.Add(reportItem.Name);
				}
				else
				{
					// Items that are not IRdlContainer become null through the cast, and the null
					// check at the top of the method ends that branch.
					AddChildOverflowPlaceHolders(reportItem as PageReportModel.IRdlContainer, stringCollection);
				}
			}
		}
	}
}
