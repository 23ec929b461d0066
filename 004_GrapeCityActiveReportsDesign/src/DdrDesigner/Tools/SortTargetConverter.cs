/*
 * Lists sort-target scope names for a selected TextBox as drop-down values: dataset names, data
 * region and custom report item names, and the grouping names that enclose the text box.
 * GetStandardValues chooses a starting point. With no enclosing data region and no data-region
 * custom report item as parent, it offers every dataset in the report. Otherwise it starts at the
 * innermost enclosing region or custom report item and works outward through the enclosing ones.
 * Each step adds a dataset name (top level only), the container's name and the grouping names on
 * the path to the text box. AvailableDataSetInfo carries the report's dataset names, so a
 * top-level container with no bound dataset can fall back to the report's only dataset.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class SortTargetConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StringCollection stringCollection = new StringCollection();
			if (context == null || context.Instance == null)
			{
				return new StandardValuesCollection(stringCollection);
			}
			if (!(DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) is ISelectionService selectionService))
			{
				return new StandardValuesCollection(stringCollection);
			}
			// Only a TextBox selection produces values; any other selection gives an empty list.
			if (!(selectionService.PrimarySelection is IReportComponent primarySelection) || !(primarySelection is TextBox))
			{
				return new StandardValuesCollection(stringCollection);
			}
			Report reportFromServiceProvider = DesignerUtilities.GetReportFromServiceProvider(DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost);
			string[] dataSetNames = new string[reportFromServiceProvider.DataSets.Count];
			for (int i = 0; i < reportFromServiceProvider.DataSets.Count; i++)
			{
				dataSetNames.SetValue(reportFromServiceProvider.DataSets[i].Name, i);
			}
			AvailableDataSetInfo dataSetInfo = new AvailableDataSetInfo(dataSetNames);
			TextBox textBox = (TextBox)primarySelection;
			IReportComponentContainer parent = textBox.Parent;
			bool isDataRegion = false;
			// A parent that is a data-region custom report item wins: the CRI branch below is
			// taken even if GetParentDataRegion also finds a region.
			if (parent is CustomReportItem)
			{
				isDataRegion = ((CustomReportItem)parent).IsDataRegion;
			}
			DataRegion parentDataRegion = DesignerUtilities.GetParentDataRegion(textBox);
			// Outside any data region every dataset is a valid target. For example, datasets Sales
			// and Costs give the list Sales, Costs.
			if (parentDataRegion == null && !isDataRegion)
			{
				foreach (string value in dataSetInfo.DataSetNames)
				{
					stringCollection.Add(value);
				}
				return new StandardValuesCollection(stringCollection);
			}
			if (!isDataRegion)
			{
				GetTargetsFromStartingDataRegion(parentDataRegion, dataSetInfo, textBox, stringCollection);
				return new StandardValuesCollection(stringCollection);
			}
			if (isDataRegion)
			{
				GetTargetsFromCRI(parent as CustomReportItem, dataSetInfo, textBox, stringCollection);
				return new StandardValuesCollection(stringCollection);
			}
			return new StandardValuesCollection(stringCollection);
		}

		/// <summary>
		/// Adds the targets of the starting region, then moves to its parent item. If that parent
		/// is not a region, it looks for the nearest enclosing data region, and failing that for an
		/// enclosing data-region custom report item.
		/// </summary>
		private static void GetTargetsFromStartingDataRegion(DataRegion targetDataRegion, AvailableDataSetInfo dataSetInfo, TextBox selectedTextBox, StringCollection stringCollection)
		{
			if (targetDataRegion == null)
			{
				return;
			}
			GetTargetsFromParentDataRegion(targetDataRegion, dataSetInfo, selectedTextBox, stringCollection);
			if (!(targetDataRegion.Parent is ReportItem reportItem))
			{
				return;
			}
			DataRegion dataRegion = null;
			CustomReportItem cri = null;
			if (!(reportItem is DataRegion))
			{
				dataRegion = DesignerUtilities.GetParentDataRegion(reportItem);
				if (dataRegion == null)
				{
					cri = GetParentCRIDataRegion(reportItem);
				}
			}
			else
			{
				dataRegion = reportItem as DataRegion;
			}
			if (dataRegion == null)
			{
				stringCollection.Add(targetDataRegion.Name);
				// With no enclosing data region, an enclosing data-region custom report item
				// continues the chain through GetTargetsFromCRI.
				if (cri != null)
				{
					GetTargetsFromCRI(cri, dataSetInfo, selectedTextBox, stringCollection);
				}
				return;
			}
			// Climbs through each enclosing data region in turn, inner to outer, adding its
			// targets. The climb stops when a parent is not a ReportItem or no further data region
			// encloses it.
			while (dataRegion != null)
			{
				GetTargetsFromParentDataRegion(dataRegion, dataSetInfo, selectedTextBox, stringCollection);
				if (!(dataRegion.Parent is ReportItem parentItem))
				{
					break;
				}
				if (!(parentItem is DataRegion))
				{
					dataRegion = DesignerUtilities.GetParentDataRegion(parentItem);
				}
				else
				{
					dataRegion = parentItem as DataRegion;
				}
			}
		}

		/// <summary>
		/// Because this is a do-while, the search starts at the parent, so the item passed in is
		/// never returned. It stops at the first ancestor that is a CustomReportItem with
		/// IsDataRegion set, and returns null once a parent is not a ReportItem.
		/// </summary>
		private static CustomReportItem GetParentCRIDataRegion(ReportItem currentCRI)
		{
			ReportItem reportItem = currentCRI;
			do
			{
				reportItem = reportItem.Parent as ReportItem;
			}
			while (reportItem != null && (!(reportItem is CustomReportItem) || !((CustomReportItem)reportItem).IsDataRegion));
			if (reportItem != null)
			{
				return reportItem as CustomReportItem;
			}
			return null;
		}

		/// <summary>
		/// Only a region placed directly in Body adds a dataset name. That is its bound dataset or,
		/// when none is bound, the report's single dataset. For example, an unbound region with
		/// datasets [Sales] adds Sales, but with [Sales, Costs] it adds nothing. The region name
		/// follows, then the grouping names for its kind.
		/// </summary>
		internal static void GetTargetsFromParentDataRegion(DataRegion parentDataRegion, AvailableDataSetInfo dataSetInfo, TextBox selectedTextBox, StringCollection stringCollection)
		{
			if (parentDataRegion == null)
			{
				return;
			}
			if (parentDataRegion.Parent is Body)
			{
				string text = DesignerUtilities.GetBoundDataSetName(parentDataRegion as IReportComponentContainer);
				if (string.IsNullOrEmpty(text) && dataSetInfo.HasSingleDataSet)
				{
					text = dataSetInfo.DataSetNames[0];
				}
				if (!string.IsNullOrEmpty(text))
				{
					stringCollection.Add(text);
				}
			}
			stringCollection.Add(parentDataRegion.Name);
			// A List adds its grouping name whenever it is non-empty, whatever the text box's
			// position inside it.
			if (parentDataRegion is List)
			{
				string name = ((List)parentDataRegion).Grouping.Name;
				if (name.Length > 0)
				{
					stringCollection.Add(name);
				}
			}
			else if (parentDataRegion is Matrix)
			{
				GetTargetsFromMatrix((Matrix)parentDataRegion, selectedTextBox, stringCollection);
			}
			else if (parentDataRegion is Table)
			{
				GetTargetsFromTable((Table)parentDataRegion, selectedTextBox, stringCollection);
			}
			else if (parentDataRegion is Tablix)
			{
				GetTargetsFromTablix((Tablix)parentDataRegion, selectedTextBox, stringCollection);
			}
		}

		/// <summary>
		/// Collects matching scope chains from the row hierarchy first, then the column hierarchy.
		/// Only TablixMember scopes with a non-empty ScopeName become entries.
		/// </summary>
		private static void GetTargetsFromTablix(Tablix tablix, TextBox selectedTextBox, StringCollection stringCollection)
		{
			System.Collections.Generic.List<IScopeDefinition> scopes = new System.Collections.Generic.List<IScopeDefinition>();
			CollectionHelper.ForEach(tablix.TablixRowHierarchy.TablixMembers, delegate (TablixMember tm)
			{
				CollectScopes(tm, selectedTextBox, scopes);
			});
			CollectionHelper.ForEach(tablix.TablixColumnHierarchy.TablixMembers, delegate (TablixMember tm)
			{
				CollectScopes(tm, selectedTextBox, scopes);
			});
			foreach (IScopeDefinition item in from s in scopes
											   where s is TablixMember
											   where !string.IsNullOrEmpty(s.ScopeName)
											   select s)
			{
				stringCollection.Add(item.ScopeName);
			}
		}

		/// <summary>
		/// Depth-first search. When a scope lists the text box itself (reference comparison) among
		/// ReportItemsInScope, that scope and every ParentScope up to the root are added, and its
		/// children are not searched. Sibling branches are still visited, so ancestors can be added
		/// more than once.
		/// </summary>
		private static void CollectScopes(IScopeDefinition scope, TextBox textBox, System.Collections.Generic.List<IScopeDefinition> scopes)
		{
			if ((from item in scope.ReportItemsInScope.Cast<object>()
				 where item == textBox
				 select item).Any())
			{
				scopes.Add(scope);
				while (scope.ParentScope != null)
				{
					scope = scope.ParentScope;
					scopes.Add(scope);
				}
				return;
			}
			foreach (IScopeDefinition childScope in scope.ChildScopes.Cast<IScopeDefinition>())
			{
				CollectScopes(childScope, textBox, scopes);
			}
		}

		private static void GetTargetsFromTable(Table targetTable, TextBox selectedTextBox, StringCollection stringCollection)
		{
			if (targetTable == null)
			{
				return;
			}
			IReportComponent reportComponent = selectedTextBox;
			// Finds the nearest enclosing Table, TableGroup or Details. This position decides
			// which group names apply.
			while (reportComponent != null && !(reportComponent is Table) && !(reportComponent is TableGroup) && !(reportComponent is Details))
			{
				reportComponent = reportComponent.Parent;
			}
			if (reportComponent == null)
			{
				return;
			}
			string text = string.Empty;
			// Adds group names in collection order up to and including the enclosing group. For
			// example, with groups G1 and G2 and the text box in G1, only G1 is added. With a
			// Details ancestor no group matches, so G1 and G2 are both added and then the details
			// grouping.
			if (reportComponent is TableGroup || reportComponent is Details)
			{
				foreach (TableGroup tableGroup in targetTable.TableGroups)
				{
					text = tableGroup.Grouping.Name;
					if (text.Length > 0)
					{
						stringCollection.Add(text);
					}
					if (tableGroup == reportComponent)
					{
						return;
					}
				}
			}
			// This is reached directly for a text box whose nearest match is the Table, which adds
			// only the details grouping name, or after the loop for Details.
			if (targetTable.Details != null && (reportComponent is Table || reportComponent is Details))
			{
				text = targetTable.Details.Grouping.Name;
				if (text.Length > 0)
				{
					stringCollection.Add(text);
				}
			}
		}

		private static void GetTargetsFromMatrix(Matrix targetMatrix, TextBox selectedTextBox, StringCollection stringCollection)
		{
			if (targetMatrix == null)
			{
				return;
			}
			IReportComponent reportComponent = selectedTextBox;
			// Finds the nearest enclosing Matrix, DynamicColumnsRows or StaticRowColumn. If the
			// Matrix itself is reached first, no grouping names are added.
			while (reportComponent != null && !(reportComponent is Matrix) && !(reportComponent is DynamicColumnsRows) && !(reportComponent is StaticRowColumn))
			{
				reportComponent = reportComponent.Parent;
			}
			if (reportComponent == null)
			{
				return;
			}
			if (reportComponent is DynamicColumnsRows)
			{
				GetDynamicColumnsRowsTargets(reportComponent as DynamicColumnsRows, targetMatrix, stringCollection);
			}
			else if (reportComponent is StaticRowColumn)
			{
				GetStaticRowColumnTargets(reportComponent as StaticRowColumn, targetMatrix, stringCollection);
			}
		}

		private static void GetDynamicColumnsRowsTargets(DynamicColumnsRows dynamicColumnsRows, Matrix targetMatrix, StringCollection stringCollection)
		{
			if (dynamicColumnsRows == null)
			{
				return;
			}
			// The text box's own dynamic grouping becomes the target, and its parent decides
			// whether the column or the row groupings are walked.
			Grouping grouping = dynamicColumnsRows.Grouping;
			if (dynamicColumnsRows.Parent is ColumnGrouping)
			{
				GetTargetsFromColumnGroupings(targetMatrix.ColumnGroupings, grouping, stringCollection);
			}
			else if (dynamicColumnsRows.Parent is RowGrouping)
			{
				GetTargetsFromRowGroupings(targetMatrix.RowGroupings, grouping, stringCollection);
			}
		}

		private static void GetStaticRowColumnTargets(StaticRowColumn staticRowColumn, Matrix targetMatrix, StringCollection stringCollection)
		{
			if (staticRowColumn == null)
			{
				return;
			}
			// A static row or column uses the dynamic grouping of the same ColumnGrouping or
			// RowGrouping parent as its target.
			if (staticRowColumn.Parent is ColumnGrouping)
			{
				Grouping grouping = ((ColumnGrouping)staticRowColumn.Parent).DynamicColumns.Grouping;
				GetTargetsFromColumnGroupings(targetMatrix.ColumnGroupings, grouping, stringCollection);
			}
			else if (staticRowColumn.Parent is RowGrouping)
			{
				Grouping grouping2 = ((RowGrouping)staticRowColumn.Parent).DynamicRows.Grouping;
				GetTargetsFromRowGroupings(targetMatrix.RowGroupings, grouping2, stringCollection);
			}
		}

		/// <summary>
		/// Adds grouping names in collection order up to and including the target, matched by
		/// reference. For example, Year, Quarter, Month with target Quarter gives Year, Quarter. If
		/// nothing matches, every non-empty name is added.
		/// </summary>
		private static void GetTargetsFromColumnGroupings(ColumnGroupingCollection columnGroupings, Grouping targetGrouping, StringCollection stringCollection)
		{
			foreach (ColumnGrouping columnGrouping in columnGroupings)
			{
				string name = columnGrouping.DynamicColumns.Grouping.Name;
				if (name.Length > 0)
				{
					stringCollection.Add(name);
				}
				if (targetGrouping == columnGrouping.DynamicColumns.Grouping)
				{
					break;
				}
			}
		}

		private static void GetTargetsFromRowGroupings(RowGroupingCollection rowGroupings, Grouping targetGrouping, StringCollection stringCollection)
		{
			foreach (RowGrouping rowGrouping in rowGroupings)
			{
				string name = rowGrouping.DynamicRows.Grouping.Name;
				if (name.Length > 0)
				{
					stringCollection.Add(name);
				}
				if (targetGrouping == rowGrouping.DynamicRows.Grouping)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Returns without adding anything when CustomData is missing or has neither column nor row
		/// groupings. Otherwise it adds the dataset name (top level only, with the same
		/// single-dataset fallback), then the item's name. After that come the targets of an
		/// enclosing data region or data-region custom report item, with the data region taking
		/// precedence.
		/// </summary>
		internal static void GetTargetsFromCRI(CustomReportItem targetCRI, AvailableDataSetInfo dataSetInfo, TextBox selectedTextBox, StringCollection stringCollection)
		{
			if (targetCRI == null)
			{
				return;
			}
			if (targetCRI.CustomData == null || ((targetCRI.CustomData.DataColumnGroupings == null || targetCRI.CustomData.DataColumnGroupings.Count == 0) && (targetCRI.CustomData.DataRowGroupings == null || targetCRI.CustomData.DataRowGroupings.Count == 0)))
			{
				return;
			}
			if (targetCRI.Parent is Body)
			{
				string text = targetCRI.CustomData.DataSetName;
				if (string.IsNullOrEmpty(text) && dataSetInfo.HasSingleDataSet)
				{
					text = dataSetInfo.DataSetNames[0];
				}
				if (!string.IsNullOrEmpty(text))
				{
					stringCollection.Add(text);
				}
			}
			stringCollection.Add(targetCRI.Name);
			ReportItem reportItem = targetCRI.Parent as ReportItem;
			DataRegion dataRegion = null;
			CustomReportItem cri = null;
			bool hasParentDataRegion = false;
			bool hasParentCRI = false;
			if (reportItem != null)
			{
				dataRegion = reportItem as DataRegion;
				if (dataRegion == null)
				{
					dataRegion = DesignerUtilities.GetParentDataRegion(reportItem);
				}
				if (dataRegion != null)
				{
					hasParentDataRegion = true;
				}
				else if (reportItem is CustomReportItem)
				{
					hasParentCRI = true;
				}
				else
				{
					ReportItem parentCRI = reportItem;
					parentCRI = GetParentCRIDataRegion(parentCRI);
					if (parentCRI != null)
					{
						hasParentCRI = true;
						cri = parentCRI as CustomReportItem;
					}
				}
			}
			if (hasParentDataRegion)
			{
				GetTargetsFromParentDataRegion(dataRegion, dataSetInfo, selectedTextBox, stringCollection);
			}
			else if (hasParentCRI)
			{
				GetTargetsFromCRI(cri, dataSetInfo, selectedTextBox, stringCollection);
			}
			bool isDirectChild = false;
			// A text box that is a direct child of the item sits outside every data grouping, so
			// no grouping names are added for it.
			foreach (ReportItem childItem in targetCRI.ReportItems)
			{
				if (childItem == selectedTextBox)
				{
					isDirectChild = true;
					break;
				}
			}
			// Column groupings are searched first; row groupings are searched only when the text
			// box was not found among the columns.
			if (!isDirectChild && !GetTargetsForCRIDataGroupingCollection(selectedTextBox, targetCRI.CustomData.DataColumnGroupings, stringCollection))
			{
				GetTargetsForCRIDataGroupingCollection(selectedTextBox, targetCRI.CustomData.DataRowGroupings, stringCollection);
			}
		}

		/// <summary>
		/// Depth-first over the groupings and their nested DataGroupings, adding each grouping's
		/// name as it is visited. Earlier sibling branches that do not hold the text box add their
		/// names too, and these stay in the list even when the result is false. Returns true at the
		/// first grouping whose items hold the text box directly or at any depth.
		/// </summary>
		private static bool GetTargetsForCRIDataGroupingCollection(TextBox selectedTextBox, DataGroupingCollection dataGroupings, StringCollection stringCollection)
		{
			foreach (DataGrouping dataGrouping in dataGroupings)
			{
				if (dataGrouping.Grouping.Name.Length > 0)
				{
					stringCollection.Add(dataGrouping.Grouping.Name);
				}
				foreach (ReportItem reportItem in dataGrouping.ReportItems)
				{
					if (reportItem == selectedTextBox)
					{
						return true;
					}
					if (reportItem is IReportComponentContainer && ReportComponentContainerContainsTextbox(selectedTextBox, reportItem as IReportComponentContainer))
					{
						return true;
					}
				}
				if (GetTargetsForCRIDataGroupingCollection(selectedTextBox, dataGrouping.DataGroupings, stringCollection))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Searches Components recursively at any nesting depth and returns true on a reference
		/// match with the selected text box.
		/// </summary>
		private static bool ReportComponentContainerContainsTextbox(TextBox selectedTextBox, IReportComponentContainer container)
		{
			if (selectedTextBox == null)
			{
				return false;
			}
			if (container == null)
			{
				return false;
			}
			foreach (ReportComponent component in container.Components)
			{
				if (component is IReportComponentContainer && ReportComponentContainerContainsTextbox(selectedTextBox, component as IReportComponentContainer))
				{
					return true;
				}
				if (component is TextBox && component == selectedTextBox)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Wraps the report's dataset-name array without copying it. HasSingleDataSet is true only
		/// when the array exists and holds exactly one name, which makes DataSetNames[0] valid for
		/// the fallbacks above.
		/// </summary>
		internal struct AvailableDataSetInfo
		{
			private readonly string[] _dataSetNames;

			public bool HasSingleDataSet
			{
				get
				{
					if (_dataSetNames != null)
					{
						return _dataSetNames.Length == 1;
					}
					return false;
				}
			}

			public string[] DataSetNames => _dataSetNames;

			public AvailableDataSetInfo(string[] dataSetNames)
			{
				_dataSetNames = dataSetNames;
			}
		}
	}
}
