/*
 * Offers the names of overflow placeholders that the primary selected report item can flow into.
 * The converter finds the selection through the designer's ISelectionService and climbs the item's
 * parents to the enclosing FixedPage. It then searches every page of that FixedPage recursively,
 * collecting OverflowPlaceHolder names, and drops the selected item's own name. If any step finds
 * nothing, the drop-down is empty.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converter for overflow name.
    /// </summary>
    [Browsable(false)]
    public sealed class OverflowNameConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StringCollection list = new StringCollection();

            // Without a context instance no designer services can be reached, so the list stays
            // empty.
            if (context == null || context.Instance == null)
                return new StandardValuesCollection(list);

            ISelectionService iSelectionService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
            if (iSelectionService == null)
                return new StandardValuesCollection(list);
            object selectedObject = iSelectionService.PrimarySelection;
            var selectedReportItem = selectedObject as ReportItem;
            if (selectedReportItem == null || !selectedReportItem.IsOverflowItem())
                return new StandardValuesCollection(list);

            IReportComponentContainer parent = selectedReportItem.Parent;
            // This stops at the first FixedPage or at the top of the chain; a null result means
            // the item is not on a fixed page.
            while (parent != null && !(parent is FixedPage))
            {
                parent = parent.Parent;
            }

            FixedPage fixedPage = parent as FixedPage;
            if (fixedPage == null)
                return new StandardValuesCollection(list);

            foreach (var page in fixedPage.Pages)
            {
                AddChildOverflowPlaceHolders((Page)page, list);
            }

            // Only the first matching entry is removed, and nothing happens if the name is absent.
            list.Remove(selectedReportItem.Name);

            return new StandardValuesCollection(list);
        }

        private static void AddChildOverflowPlaceHolders(IRdlContainer item, StringCollection list)
        {
            if (item == null)
                return;

            foreach (var child in item.ReportItems)
            {
                // Data regions are neither listed nor searched, so placeholders nested inside them
                // never appear.
                if (child.IsDataRegionEx())
                    continue;

                if (child is OverflowPlaceHolder)
                {
                    list.Add(child.Name);
                }
                else
                {
                    // A child that is not an IRdlContainer becomes null here, and the guard at the
                    // top of the method skips it.
                    AddChildOverflowPlaceHolders(child as IRdlContainer, list);
                }
            }


        }

    }
}
