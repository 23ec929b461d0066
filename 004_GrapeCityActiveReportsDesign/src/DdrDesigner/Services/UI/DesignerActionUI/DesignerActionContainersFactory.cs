/*
 * Builds the editor controls shown for a custom report item. Each factory method wraps the report
 * item's grouping or sorting model in an adapter object and hands that adapter to a new editor
 * control.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using GrapeCity.ActiveReports.PageReportModel;
	using Controls;
	using Tools;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class DesignerActionContainersFactory
	{
		public interface IGroupsEditor
		{
			void SetGridHeight(int height);
		}

		public static Control CreateGroupsEditor(IServiceProvider serviceProvider, Grouping groupping, CustomReportItem reportItem)
		{
			var ctl = new GeneralGroupsEditor(serviceProvider, new GroupingWrapper(groupping, reportItem), true, true);
			// The default group name comes from the item name under invariant culture, so an item
			// named "Table1" gives "Table1_Detail_Group".
			ctl.SetInitialGroupName(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_Detail_Group", reportItem.Name));
			return ctl;
		}

		public static Control CreateGroupsEditor(IServiceProvider serviceProvider, Grouping groupping, CustomReportItem reportItem, string caption)
		{
			// This overload passes one fewer boolean to the GeneralGroupsEditor constructor than
			// the overload above.
			var ctl = new GeneralGroupsEditor(serviceProvider, new GroupingWrapper(groupping, reportItem), true);
			ctl.SetInitialGroupName(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_Detail_Group", reportItem.Name));
			return ctl;
		}

		public static Control CreateSortingEditor(IServiceProvider serviceProvider, SortByCollection sortingCollection, CustomReportItem reportItem)
		{
			// The provider ties the sort collection to its owning report item for the editor.
			var ctl = new SortingEditor(serviceProvider, new SortingPropertyProvider()
			{
				Owner = reportItem,
				Sorting = sortingCollection
			});
			return ctl;
		}
	}
}
