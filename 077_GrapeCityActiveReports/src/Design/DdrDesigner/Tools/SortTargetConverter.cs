/*
 * Builds the drop-down list of sort targets for a text box selected in the report designer: data
 * set names, data region names and group names whose scope encloses the text box.
 * GetStandardValues chooses a path by where the text box sits. Outside any data region it lists
 * every data set; inside an ordinary data region it starts GetTargetsFromStartingDataRegion, which
 * climbs through enclosing regions; directly inside a data-region custom report item it starts
 * GetTargetsFromCRI. For each region, GetTargetsFromParentDataRegion adds names and dispatches to
 * list, matrix, table or tablix helpers that add the groups enclosing the text box.
 * AvailableDataSetInfo carries the report's data set names so that a sole data set can stand in
 * for an unbound region.
 */
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using Win.Internal;

	#region converters
	internal sealed class SortTargetConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override TypeConverter.StandardValuesCollection GetStandardValues(
			ITypeDescriptorContext context)
		{
			StringCollection targets = new StringCollection();
			// Every early exit returns an empty collection, so the grid shows no choices rather
			// than failing.
			if (context == null || context.Instance == null)
			{
				return new TypeConverter.StandardValuesCollection(targets);
			}

			ISelectionService selectionService = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
			if (selectionService == null)
			{
				return new TypeConverter.StandardValuesCollection(targets);
			}

			IReportComponent component = selectionService.PrimarySelection as IReportComponent;
			// Only a text box gets sort targets; any other selection, null included, gets an empty
			// list.
			if (!(component is TextBox))
			{
				return new TypeConverter.StandardValuesCollection(targets);
			}

			PageReportModel.Report report = DesignerHelpers.GetReportFromServiceProvider(DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost);

			// Names are copied in collection order so AvailableDataSetInfo can tell whether
			// exactly one data set exists.
			string[] dataSetNames = new string[report.DataSets.Count];
			for (int i = 0; i < report.DataSets.Count; i++)
			{
				dataSetNames.SetValue(report.DataSets[i].Name, i);
			}
			AvailableDataSetInfo availableDataSets = new AvailableDataSetInfo(dataSetNames);

			TextBox tb = (TextBox)component;
			IReportComponentContainer parent = tb.Parent;
			bool inCustomReportItemDataRegion = false;
			// Only the direct parent is checked, so a text box nested deeper inside a custom
			// report item does not set this flag.
			if (parent is CustomReportItem)
			{
				inCustomReportItemDataRegion = (parent as CustomReportItem).IsDataRegion;
			}
			DataRegion region = DesignerHelpers.GetParentDataRegion(tb);

			// Outside any data region every data set is offered; a report with data sets A and B
			// gives A, B.
			if (region == null && !inCustomReportItemDataRegion)
			{
				foreach (string name in availableDataSets.DataSetNames)
				{
					targets.Add(name);
				}
				return new TypeConverter.StandardValuesCollection(targets);
			}

			// A text box directly in a data-region custom report item takes the custom report item
			// path even when GetParentDataRegion also found a region.
			if (!inCustomReportItemDataRegion)
			{
				GetTargetsFromStartingDataRegion(region, availableDataSets, tb, targets);
				return new TypeConverter.StandardValuesCollection(targets);
			}

			if (inCustomReportItemDataRegion)
			{
				GetTargetsFromCRI(parent as CustomReportItem, availableDataSets, tb, targets);
				return new TypeConverter.StandardValuesCollection(targets);
			}

			return new TypeConverter.StandardValuesCollection(targets);
		}

		/// <summary>
		/// Adds the starting region's targets, then climbs to each enclosing data region, reached
		/// directly or through GetParentDataRegion, and adds its targets too, so targets accumulate
		/// innermost first.
		/// </summary>
		private static void GetTargetsFromStartingDataRegion(DataRegion region, AvailableDataSetInfo availableDataSetInfo, TextBox selectedTextBox, StringCollection targets)
		{
			if (region == null)
			{
				return;
			}

			// get targets from the starting region
			GetTargetsFromParentDataRegion(region, availableDataSetInfo, selectedTextBox, targets);
			// crawl up by checking parents
			ReportItem parentReportItem = region.Parent as ReportItem;
			if (parentReportItem == null)
			{
				return;
			}
			DataRegion parentDataRegion = null;
			CustomReportItem parentCustomReportItem = null;

			if (!(parentReportItem is DataRegion))
			{
                // get the parent data region, and if not found; the parent CRI
                parentDataRegion = DesignerHelpers.GetParentDataRegion(parentReportItem);
                if (parentDataRegion == null)
				{
					// use this data to get the parent cri if there is one
					parentCustomReportItem = GetParentCRIDataRegion(parentReportItem);
				}
			}
			else
			{
				parentDataRegion = parentReportItem as DataRegion;
			}

			// No parent data region. if there is a parent cri, send to that. Otherwise this will return an empty collection.
			if (parentDataRegion == null)
			{
				// The region's name goes in again here, after GetTargetsFromParentDataRegion added
				// it once, and then an enclosing data-region custom report item, if found, adds
				// its own targets.
				targets.Add(region.Name);
				if (parentCustomReportItem != null)
				{
					GetTargetsFromCRI(parentCustomReportItem, availableDataSetInfo, selectedTextBox, targets);
				}
				return;
			}
			// keep crawling
			while (parentDataRegion != null)
			{
				GetTargetsFromParentDataRegion(parentDataRegion, availableDataSetInfo, selectedTextBox, targets);
				parentReportItem = parentDataRegion.Parent as ReportItem;
				if (parentReportItem == null)
				{
					break;
				}

				if (!(parentReportItem is DataRegion))
				{
					parentDataRegion = DesignerHelpers.GetParentDataRegion(parentReportItem);
				}
				else
				{
					parentDataRegion = parentReportItem as DataRegion;
				}
			}
		}
		/// <summary>
		/// Starts at the item's parent, not the item itself, and climbs ReportItem parents until it
		/// meets a custom report item with IsDataRegion set; returns null once the chain leaves
		/// ReportItem.
		/// </summary>
		private static CustomReportItem GetParentCRIDataRegion(ReportItem reportItem)
		{
			ReportItem item = reportItem;
			do
			{
				item = item.Parent as ReportItem;
			}
			while (item != null && (!(item is CustomReportItem) || !((CustomReportItem)item).IsDataRegion));
			if (item != null)
			{
				return item as CustomReportItem;
			}
			return null;
		}
		/// <summary>
		/// Adds one region's targets in order: its data set when the region sits directly on the
		/// body, its own name, then the names of groups inside it that enclose the text box.
		/// </summary>
		internal static void GetTargetsFromParentDataRegion(
			DataRegion region,
			AvailableDataSetInfo availableDataSetInfo,
			TextBox selectedTextBox,
			StringCollection targets
		)
		{
			if (region == null)
			{
				return;
			}
			if (region.Parent is Body)
			{
				// An unbound region on the body falls back to the report's data set only when
				// exactly one exists; with zero or several data sets, no data set name is added.
				string dataSetName = DesignerHelpers.GetBoundDataSetName(region as IReportComponentContainer);
				if (string.IsNullOrEmpty(dataSetName))
				{
					if (availableDataSetInfo.HasSingleDataSet)
					{
						dataSetName = availableDataSetInfo.DataSetNames[0];
					}
				}

				if (!string.IsNullOrEmpty(dataSetName))
				{
					targets.Add(dataSetName);
				}
			}

			targets.Add(region.Name);
			if (region is List)
			{
				string groupName = ((List)region).Grouping.Name;
				// Here and in the other helpers, a grouping with an empty name adds nothing.
				if (groupName.Length > 0)
				{
					targets.Add(groupName);
				}

			}
			else if (region is Matrix)
			{
				GetTargetsFromMatrix(region as Matrix, selectedTextBox, targets);
			}
			else if (region is Table)
			{
				GetTargetsFromTable(region as Table, selectedTextBox, targets);
			}
			else if (region is Tablix)
			{
				GetTargetsFromTablix(region as Tablix, selectedTextBox, targets);
			}

		}

		/// <summary>
		/// Searches row and column hierarchies in that order; CollectScopes records the member
		/// holding the text box plus its whole ParentScope chain, then only TablixMember scopes
		/// with non-empty names are kept as targets.
		/// </summary>
		private static void GetTargetsFromTablix(Tablix tablix, TextBox selectedTextBox, StringCollection targets)
		{
			TextBox _selectedTextBox = selectedTextBox;
			List<IScopeDefinition> scopes = new List<IScopeDefinition>();
			CollectionHelper.ForEach<TablixMember>(tablix.TablixRowHierarchy.TablixMembers, rowMember =>
			{
				CollectScopes(rowMember, _selectedTextBox, scopes);
			});
			CollectionHelper.ForEach<TablixMember>(tablix.TablixColumnHierarchy.TablixMembers, (colMember) =>
			{
				CollectScopes(colMember, _selectedTextBox, scopes);
			});

			var results = scopes.Where(s => s is TablixMember).Where(s => !string.IsNullOrEmpty(s.ScopeName));
			foreach (var scope in results)
			{
				targets.Add(scope.ScopeName);
			}
		}

		private static void CollectScopes(IScopeDefinition scope, TextBox selectedTextBox, List<IScopeDefinition> scopesResult)
		{
			TextBox textbox = selectedTextBox;

			// Items are compared as objects, so this is a reference match against the selected
			// text box.
			if (scope.ReportItemsInScope.Cast<object>().Any(x => x == textbox))
			{
				// The matching scope is added first and then each ancestor, so names come out
				// innermost first; the children of a match are not searched, but sibling branches
				// still are.
				scopesResult.Add(scope);
				while (scope.ParentScope != null)
				{
					scope = scope.ParentScope;
					scopesResult.Add(scope);
				}
				return;
			}
			foreach (IScopeDefinition childScope in scope.ChildScopes.Cast<IScopeDefinition>())
			{
				CollectScopes(childScope, textbox, scopesResult);
			}
		}

		/// <summary>
		/// Climbs to the nearest Table, TableGroup or Details. Inside a table group, group names
		/// are added outer to inner up to and including that group; from Details every group is
		/// added and then the details grouping, and from the table itself only the details
		/// grouping. With groups G1, G2, G3 and the text box in G2, the result is G1, G2.
		/// </summary>
		private static void GetTargetsFromTable(Table tbl, TextBox selectedTextBox, StringCollection targets)
		{
			if (tbl == null)
			{
				return;
			}
			IReportComponent parent = selectedTextBox;
			while (parent != null && !(parent is Table || parent is TableGroup || parent is Details))
			{
				parent = parent.Parent;
			}
			if (parent == null)
			{
				return;
			}
			string groupName = string.Empty;
			if (parent is TableGroup || parent is Details)
			{
				// table group or details
				foreach (TableGroup g in tbl.TableGroups)
				{
					groupName = g.Grouping.Name;
					if (groupName.Length > 0)
					{
						targets.Add(groupName);
					}
					if (g == parent)
					{
						return;
					}
				}
			}
			if (tbl.Details != null)
			{
				if (parent is Table || parent is Details)
				{
					groupName = ((Details)tbl.Details).Grouping.Name;
					if (groupName.Length > 0)
					{
						targets.Add(groupName);
					}
				}
			}
		}
		
		/// <summary>
		/// Climbs to the nearest Matrix, DynamicColumnsRows or StaticRowColumn; reaching the Matrix
		/// first adds no group names.
		/// </summary>
		private static void GetTargetsFromMatrix(Matrix matrix, TextBox selectedTextBox, StringCollection targets)
		{
			if (matrix == null)
			{
				return;
			}
			IReportComponent parent = selectedTextBox;
			while (parent != null && !(parent is Matrix || parent is DynamicColumnsRows || parent is StaticRowColumn))
			{
				parent = parent.Parent;
			}
			if (parent == null)
			{
				return;
			}
			if (parent is DynamicColumnsRows)
			{
				GetDynamicColumnsRowsTargets(parent as DynamicColumnsRows, matrix, targets);
				return;
			}
			if (parent is StaticRowColumn)
			{
				GetStaticRowColumnTargets(parent as StaticRowColumn, matrix, targets);
				return;
			}
		}

		private static void GetDynamicColumnsRowsTargets(DynamicColumnsRows dyn, Matrix m, StringCollection targets)
		{
			if (dyn == null)
			{
				return;
			}
			// The dynamic grouping is the stop marker, so groupings outside it and the grouping
			// itself are listed but inner ones are not.
			Grouping g = dyn.Grouping;
			if (dyn.Parent is ColumnGrouping)
			{
				GetTargetsFromColumnGroupings(m.ColumnGroupings, g, targets);
				return;
			}
			if (dyn.Parent is RowGrouping)
			{
				GetTargetsFromRowGroupings(m.RowGroupings, g, targets);
				return;
			}
		}

		private static void GetStaticRowColumnTargets(StaticRowColumn sRC, Matrix m, StringCollection targets)
		{
			if (sRC == null)
			{
				return;
			}
			// A static row or column uses the dynamic grouping of its own ColumnGrouping or
			// RowGrouping as the stop.
			if (sRC.Parent is ColumnGrouping)
			{
				Grouping g = (sRC.Parent as ColumnGrouping).DynamicColumns.Grouping;
				GetTargetsFromColumnGroupings(m.ColumnGroupings, g, targets);
				return;
			}
			if (sRC.Parent is RowGrouping)
			{
				Grouping g = (sRC.Parent as RowGrouping).DynamicRows.Grouping;
				GetTargetsFromRowGroupings(m.RowGroupings, g, targets);
				return;
			}
		}

		/// <summary>
		/// Adds names in collection order, outermost first, through the stop grouping, which is
		/// matched by reference; if stop is never met, every name is added.
		/// </summary>
		private static void GetTargetsFromColumnGroupings(ColumnGroupingCollection groupings, Grouping stop, StringCollection targets)
		{
			foreach (ColumnGrouping g in groupings)
			{
				string groupName = g.DynamicColumns.Grouping.Name;
				if (groupName.Length > 0)
				{
					targets.Add(groupName);
				}
				if (stop == g.DynamicColumns.Grouping)
				{
					return;
				}
			}
		}

		private static void GetTargetsFromRowGroupings(RowGroupingCollection groupings, Grouping stop, StringCollection targets)
		{
			foreach (RowGrouping g in groupings)
			{
				string groupName = g.DynamicRows.Grouping.Name;
				if (groupName.Length > 0)
				{
					targets.Add(groupName);
				}
				if (stop == g.DynamicRows.Grouping)
				{
					return;
				}
			}
		}
		
		/// <summary>
		/// Adds, in order, the custom report item's data set when it sits on the body, its name,
		/// the targets of an enclosing data region or data-region custom report item, and then the
		/// data groupings leading to the text box.
		/// </summary>
		internal static void GetTargetsFromCRI(CustomReportItem cri, AvailableDataSetInfo availableDataSetInfo, TextBox selectedTextBox, StringCollection targets)
		{
			if (cri == null)
			{
				return;
			}
			// return if the cri is not data bound		
			if (cri.CustomData == null || (cri.CustomData.DataColumnGroupings == null || cri.CustomData.DataColumnGroupings.Count == 0)
				&& (cri.CustomData.DataRowGroupings == null || cri.CustomData.DataRowGroupings.Count == 0))
			{
				return;
			}

			// a cri placed directly on the body also offers its data set
			if (cri.Parent is Body)
			{
				string dataSetName = cri.CustomData.DataSetName;
				if (string.IsNullOrEmpty(dataSetName) && availableDataSetInfo.HasSingleDataSet)
				{
					dataSetName = availableDataSetInfo.DataSetNames[0];
				}

				if (!string.IsNullOrEmpty(dataSetName))
				{
					targets.Add(dataSetName);
				}
			}
			// add cri name to targets
			targets.Add(cri.Name);
			ReportItem parentReportItem = cri.Parent as ReportItem;
			DataRegion parentDataRegion = null;
			CustomReportItem parentCustomReportItem = null;
			bool parentIsDataRegion = false;
			bool parentIsCri = false;

			// get parent data region
			if (parentReportItem != null)
			{
				parentDataRegion = parentReportItem as DataRegion;

				if (parentDataRegion == null)
				{
					parentDataRegion = DesignerHelpers.GetParentDataRegion(parentReportItem);
				}
				if (parentDataRegion != null)
				{
					parentIsDataRegion = true;
				}
				else
				{
					// With no enclosing data region, a custom report item parent is used as it is;
					// otherwise GetParentCRIDataRegion searches from that parent's parent upward.
					if (parentReportItem is CustomReportItem)
					{
						parentIsCri = true;
						parentCustomReportItem = parentReportItem as CustomReportItem;
					}
					else
					{
						ReportItem tempComponent = parentReportItem;
						tempComponent = GetParentCRIDataRegion(tempComponent);
						if (tempComponent != null)
						{
							parentIsCri = true;
							parentCustomReportItem = tempComponent as CustomReportItem;
						}
					}
				}
			}
			// crawl up the data region hierarchy to make sure any data regions are added to list
			if (parentIsDataRegion)
			{
				GetTargetsFromParentDataRegion(parentDataRegion, availableDataSetInfo, selectedTextBox, targets);
			}

			if (parentIsCri)
			{
				GetTargetsFromCRI(parentCustomReportItem, availableDataSetInfo, selectedTextBox, targets);
			}

			bool breakOut = false;
			// A text box that is one of the item's own report items gets no grouping names.
			foreach (ReportItem reportItem in cri.ReportItems)
			{
				if (reportItem == selectedTextBox)
				{
					breakOut = true;
					break;
				}
			}

			if (!breakOut)
			{
				// Column groupings are searched first and a match skips the row groupings; a
				// failed column search still leaves behind every column grouping name it passed.
				if (GetTargetsForCRIDataGroupingCollection(selectedTextBox, cri.CustomData.DataColumnGroupings, targets))
				{
					return;
				}

				GetTargetsForCRIDataGroupingCollection(selectedTextBox, cri.CustomData.DataRowGroupings, targets);
			}
			return;
		}

		// recursive function to crawl through data grouping collections down to the innermost collection, adds groupings to the sort targets collection. 
		// When selected textbox is found, return true which will flush us back out of the function, adding groupings.
		private static bool GetTargetsForCRIDataGroupingCollection(TextBox selectedTextBox, DataGroupingCollection collection, StringCollection targets)
		{
			// Names are added on the way down before the items are checked, so a match keeps
			// everything visited; siblings C1 and C2 with the text box under C2 yield C1, C1's
			// nested groupings, then C2.
			foreach (DataGrouping dataGrouping in collection)
			{
				if (dataGrouping.Grouping.Name.Length > 0)
				{
					targets.Add(dataGrouping.Grouping.Name);
				}

				foreach (ReportItem reportItem in dataGrouping.ReportItems)
				{
					if (reportItem == selectedTextBox)
					{
						return true;
					}
					if (reportItem is IReportComponentContainer)
					{
						if (ReportComponentContainerContainsTextbox(selectedTextBox, reportItem as IReportComponentContainer))
						{
							return true;
						}
					}
				}

				if (GetTargetsForCRIDataGroupingCollection(selectedTextBox, dataGrouping.DataGroupings, targets))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Recursive reference search through Components; a nested container is searched before the
		/// component itself is compared.
		/// </summary>
		private static bool ReportComponentContainerContainsTextbox(PageReportModel.TextBox tb, IReportComponentContainer container)
		{
			if (tb == null)
			{
				return false;
			}
			if (container == null)
			{
				return false;
			}
			foreach (ReportComponent rc in container.Components)
			{
				if (rc is IReportComponentContainer)
				{
					if (ReportComponentContainerContainsTextbox(tb, rc as IReportComponentContainer))
					{
						return true;
					}
				}
				if (rc is TextBox && rc == tb)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// HasSingleDataSet is false for a null array and for zero or several names; DataSetNames
		/// returns the stored array itself.
		/// </summary>
		internal struct AvailableDataSetInfo
		{
			readonly string[] _dataSetNames;

			public AvailableDataSetInfo(string[] dataSetNames)
			{
				_dataSetNames = dataSetNames;
			}

			public bool HasSingleDataSet
			{
				get
				{
					return _dataSetNames != null && _dataSetNames.Length == 1;
				}
			}

			public string[] DataSetNames
			{
				get
				{
					return _dataSetNames;
				}
			}
		}
	}
	#endregion


}
