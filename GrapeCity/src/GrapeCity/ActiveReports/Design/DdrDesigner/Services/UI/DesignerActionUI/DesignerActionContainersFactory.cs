/*
 * Builds the WinForms editor controls that designer action panels use to edit a custom report
 * item's grouping and sorting. Each group editor wraps the grouping together with its owning item
 * and seeds the initial group name from the item's name. The sorting editor gets a property
 * provider that pairs the sort collection with the item. Each call returns a new control and keeps
 * no state.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Globalization;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// DesignerActionContainersFactory
    /// </summary>
    public static class DesignerActionContainersFactory
    {
        public interface IGroupsEditor
        {
            void SetGridHeight(int height);
        }

        public static Control CreateGroupsEditor(
            IServiceProvider serviceProvider,
            Grouping groupping,
            CustomReportItem reportItem)
        {
            var generalGroupsEditor = new GeneralGroupsEditor(
                serviceProvider,
                new GroupingWrapper(groupping, reportItem),
                true,
                true);
            // For an item named Chart1 this yields Chart1_Detail_Group.
            generalGroupsEditor.SetInitialGroupName(string.Format(
                CultureInfo.InvariantCulture, 
                "{0}_Detail_Group",
                reportItem.Name));
            return generalGroupsEditor;
        }

        public static Control CreateGroupsEditor(
            IServiceProvider serviceProvider,
            Grouping groupping, 
            CustomReportItem reportItem,
            string caption)
        {
            // Unlike the first overload, the caption goes where that overload passes true; the
            // rest matches.
            var generalGroupsEditor = new GeneralGroupsEditor(
                serviceProvider,
                new GroupingWrapper(groupping, reportItem),
                caption,
                true);
            generalGroupsEditor.SetInitialGroupName(string.Format(
                CultureInfo.InvariantCulture, 
                "{0}_Detail_Group",
                reportItem.Name));
            return generalGroupsEditor;
        }

        public static Control CreateSortingEditor(IServiceProvider serviceProvider, SortByCollection sortingCollection, CustomReportItem reportItem)
        {
            // The provider's Owner ties the sort collection to the item being edited.
            return new SortingEditor(
                serviceProvider,
                new SortingPropertyProvider { Owner = reportItem, Sorting = sortingCollection });
        }
    }
}
