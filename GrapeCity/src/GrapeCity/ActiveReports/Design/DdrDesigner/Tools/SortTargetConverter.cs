/*
 * Lists the scopes that a sort on the selected TextBox can target. The converter reads the primary
 * selection and the report's data set names, then branches on where the text box sits. Outside any
 * data region, it offers all data set names. Inside a data region, it walks that region and each
 * enclosing data region outward. When the direct parent is a custom report item acting as a data
 * region, it walks that item's data groupings. Each region adds its name, its bound data set when
 * it sits directly in the Body, and the names of the groupings around the text box, in walk order
 * and with no removal of duplicates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converter for sorting target.
    /// </summary>
    internal sealed class SortTargetConverter : System.ComponentModel.StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StringCollection list = new StringCollection();

            if (context == null || context.Instance == null)
                return new StandardValuesCollection(list);

            ISelectionService iSelectionService = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
            if (iSelectionService == null)
                return new StandardValuesCollection(list);
            object selectedObject = iSelectionService.PrimarySelection;

            // only textbox can have sorting
            IReportComponent instance = selectedObject as IReportComponent;
            // A null selection also fails this test and gives an empty list.
            if (!(instance is TextBox))
                return new StandardValuesCollection(list);

            IDesignerHost host = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
            Report report = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportFromServiceProvider(host);
            // Names are copied in data set order, so index 0 is the first data set;
            // AvailableDataSetInfo uses this array to detect the single-data-set case.
            string[] dataSetNames = new string[report.DataSets.Count];
            for (int i = 0; i < report.DataSets.Count; i++)
            {
                dataSetNames.SetValue(report.DataSets[i].Name, i);
            }
            var info = new AvailableDataSetInfo(dataSetNames);

            var textBoxInstance = instance as TextBox;
            IReportComponentContainer container = textBoxInstance.Parent;
            bool isInsideCustomReportItem = false;
            // A parent CustomReportItem changes the path only when its IsDataRegion flag is set;
            // otherwise the text box is treated as if it sat in a plain container.
            if (container is CustomReportItem)
            {
                isInsideCustomReportItem = (container as CustomReportItem).IsDataRegion;
            }

            var startingWith = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetParentDataRegion(textBoxInstance);
            if (startingWith == null && !isInsideCustomReportItem)
            {
                //common case, where textbox is not inside any data region
                //just return dataset names
                foreach (var dataSetName in info.DataSetNames)
                {
                    list.Add(dataSetName);
                }
                return new StandardValuesCollection(list);
            }
            else
            {
                if (!isInsideCustomReportItem)
                {
                    GetTargetsFromStartingDataRegion(startingWith, info, textBoxInstance, list);
                    return new StandardValuesCollection(list);
                }
                else if (isInsideCustomReportItem)
                {
                    // When the direct parent is a custom report item acting as a data region, this
                    // path is taken even if a data region was found further up.
                    GetTargetsFromCRI(container as CustomReportItem, info, textBoxInstance, list);
                    return new StandardValuesCollection(list);
                }

                return new StandardValuesCollection(list);
            }
        }

        /// <summary>
        /// Collects targets from the region that holds the text box, then from each enclosing data
        /// region in turn. If an enclosing data region exists, the climb continues through it. If
        /// none exists, the search falls back to an enclosing custom report item that acts as a
        /// data region, and that item's targets are added last.
        /// </summary>
        private static void GetTargetsFromStartingDataRegion(DataRegion startingWith, AvailableDataSetInfo info, TextBox selectedTextBox, StringCollection list)
        {
            if (startingWith == null)
                return;

            // The innermost region contributes first, so its entries come before those of the
            // outer regions.
            GetTargetsFromParentDataRegion(startingWith, info, selectedTextBox, list);
            var container = startingWith.Parent as ReportItem;
            if (container == null)
                return;

            DataRegion parent = null;
            CustomReportItem parentCRI = null;
            // When the direct parent is not itself a data region, the search climbs for one; only
            // if none exists does it look for a custom report item acting as a data region.
            if (!(container is DataRegion))
            {
                parent = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetParentDataRegion(container);
                if (parent == null)
                {
                    parentCRI = GetParentCRIDataRegion(container);
                }
            }
            else
            {
                parent = container as DataRegion;
            }
            // With no enclosing data region the outward walk ends here, handing over to the custom
            // item if one was found.
            if (parent == null)
            {
                list.Add(startingWith.Name);
                if (parentCRI != null)
                {
                    GetTargetsFromCRI(parentCRI, info, selectedTextBox, list);
                }
                return;
            }
            else
            {
                // Each pass adds one enclosing region's targets and moves one level out. The loop
                // ends when a region's parent is not a ReportItem or no further data region is
                // found. Custom report items above an outer data region are not visited in this
                // loop.
                do
                {
                    GetTargetsFromParentDataRegion(parent, info, selectedTextBox, list);
                    container = parent.Parent as ReportItem;
                    if (container == null)
                        return;

                    if (!(container is DataRegion))
                    {
                        parent = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetParentDataRegion(container);
                    }
                    else
                    {
                        parent = container as DataRegion;
                    }
                } while (parent != null);

            }
            
        }

        /// <summary>
        /// The search starts at the given item's parent, not the item itself, and climbs through
        /// ReportItem parents to the first CustomReportItem with IsDataRegion set. It returns null
        /// if the chain reaches a non-ReportItem first.
        /// </summary>
        private static CustomReportItem GetParentCRIDataRegion(ReportItem textboxContainer)
        {
            ReportItem container = textboxContainer;
            do
            {
                container = container.Parent as ReportItem;
            }
            while (container != null && !(container is CustomReportItem && (container as CustomReportItem).IsDataRegion));
            if (container != null)
                return container as CustomReportItem;
            return null;
        }

        /// <summary>
        /// Adds one data region's own targets in this order: its data set, its name, then grouping
        /// names according to the region type. The data set is added only when the region sits
        /// directly in the Body; it is the bound name or, if unbound, the sole data set. Example:
        /// an unbound Table named T1 in the Body of a report whose one data set is DS adds DS, T1
        /// and then the table's group names.
        /// </summary>
        internal static void GetTargetsFromParentDataRegion(DataRegion startingWith, AvailableDataSetInfo info, TextBox selectedTextBox, StringCollection list)
        {
            if (startingWith == null)
                return;
            if (startingWith.Parent is Body)
            {
                string boundDataSetName = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetBoundDataSetName(startingWith as IReportComponentContainer);
                if (string.IsNullOrEmpty(boundDataSetName))
                {
                    if (info.HasSingleDataSet)
                    {
                        boundDataSetName = info.DataSetNames[0];
                    }
                }
                if (!string.IsNullOrEmpty(boundDataSetName))
                {
                    list.Add(boundDataSetName);
                }
            }

            list.Add(startingWith.Name);

            // A List offers only its own grouping name, and only when that name is not empty.
            if (startingWith is List)
            {
                string grouping = (startingWith as List).Grouping.Name;
                if (grouping.Length > 0)
                    list.Add(grouping);
                return;
            }

            if (startingWith is Matrix)
            {
                GetTargetsFromMatrix(startingWith as Matrix, selectedTextBox, list);
                return;
            }

            if (startingWith is Table)
            {
                GetTargetsFromTable(startingWith as Table, selectedTextBox, list);
                return;
            }

            // Regions of any other type contribute only the data set and name added above.
            if (startingWith is Tablix)
            {
                GetTargetsFromTablix(startingWith as Tablix, selectedTextBox, list);
                return;
            }
        }

        /// <summary>
        /// Searches the row hierarchy and then the column hierarchy for members whose scope holds
        /// the text box, together with every ancestor scope of each. It then adds the non-empty
        /// scope names, so row scopes come first, innermost before outer.
        /// </summary>
        private static void GetTargetsFromTablix(Tablix tablix, TextBox selectedTextBox, StringCollection list)
        {
            var selfAndDescendants = selectedTextBox;

            var scopes = new List<IScopeDefinition>();

            tablix.TablixRowHierarchy.TablixMembers.ForEach(tm => CollectScopes(tm, selfAndDescendants, scopes));
            tablix.TablixColumnHierarchy.TablixMembers.ForEach(tm => CollectScopes(tm, selfAndDescendants, scopes));

            // Scopes reached through ParentScope that are not TablixMember instances are dropped
            // here.
            var expressionScopes = from item in scopes
                                   where item is TablixMember
                                   select item;
            var namedScopes = from item in expressionScopes
                              where !string.IsNullOrEmpty(item.ScopeName)
                              select item;
            foreach (var item in namedScopes)
            {
                list.Add(item.ScopeName);
            }
        }

        /// <summary>
        /// Depth-first search. At the first member on a branch whose ReportItemsInScope holds the
        /// text box, that member and each ancestor reached through ParentScope are added, innermost
        /// first. That member's children are not searched further.
        /// </summary>
        private static void CollectScopes(IScopeDefinition item, TextBox container, List<IScopeDefinition> list)
        {
            var selectedTextBox = container;
            // Because check is typed as object, == compares references, so only the very same
            // TextBox instance matches.
            var found = (from object check in item.ReportItemsInScope
                         let o = check
                         where o == selectedTextBox
                         select o).Any();

            if (found)
            {
                list.Add(item);
                while (item.ParentScope != null)
                {
                    item = item.ParentScope;
                    list.Add(item);
                }
            }
            else
            {
                foreach (var child in item.ChildScopes.Cast<IScopeDefinition>())
                    CollectScopes(child, selectedTextBox, list);
            }
        }

        /// <summary>
        /// Climbs from the text box to the nearest Table, TableGroup or Details, then adds group
        /// names from the outermost table group inward. Example: with groups G1 and G2 and a
        /// details grouping D, a text box in G2 gives G1, G2. A text box in the details gives G1,
        /// G2, D, since no TableGroup equals a Details. A text box directly under the Table gives
        /// only D.
        /// </summary>
        private static void GetTargetsFromTable(Table startingWith, TextBox selectedTextBox, StringCollection list)
        {
            if (startingWith == null)
                return;

            var parent = selectedTextBox as IReportComponent;

            while (parent != null &&
                  (!(parent is Table) &&
                  !(parent is TableGroup) &&
                  !(parent is Details)))
            {
                parent = parent.Parent;
            }

            // A text box that is not inside a table part adds no group names.
            if (parent == null)
                return;

            string groupName = string.Empty;
            if (parent is TableGroup || parent is Details)
            {
                foreach (var row in startingWith.TableGroups)
                {
                    groupName = row.Grouping.Name;
                    if (groupName.Length > 0)
                        list.Add(groupName);
                    // Stopping at the containing group keeps inner groups and the details grouping
                    // out of the list.
                    if (row == parent)
                        return;
                }
            }

            if (startingWith.Details != null)
            {
                if (parent is Table || parent is Details)
                {
                    groupName = startingWith.Details.Grouping.Name;
                    if (groupName.Length > 0)
                        list.Add(groupName);
                }
            }
        }

        /// <summary>
        /// Climbs from the text box to the nearest Matrix, StaticRowColumn or DynamicColumnsRows. A
        /// dynamic or static header then sets the level at which group collection stops. A text box
        /// whose nearest match is the Matrix itself adds no group names.
        /// </summary>
        private static void GetTargetsFromMatrix(Matrix startingWith, TextBox selectedTextBox, StringCollection list)
        {
            if (startingWith == null)
                return;

            var parent = selectedTextBox as IReportComponent;

            while (parent != null &&
                (!(parent is Matrix) &&
                !(parent is StaticRowColumn) &&
                !(parent is DynamicColumnsRows)))
            {
                parent = parent.Parent;
            }

            if (parent == null)
                return;

            if (parent is DynamicColumnsRows)
            {
                GetDynamicColumnsRowsTargets(parent as DynamicColumnsRows, startingWith, list);
                return;
            }

            if (parent is StaticRowColumn)
            {
                GetStaticRowColumnTargets(parent as StaticRowColumn, startingWith, list);
                return;
            }
        }

        /// <summary>
        /// The dynamic header's own grouping is the stop point, and the header's parent decides
        /// whether column or row groupings are walked.
        /// </summary>
        private static void GetDynamicColumnsRowsTargets(DynamicColumnsRows start, Matrix matrix, StringCollection list)
        {
            if (start == null)
                return;

            var selected = start.Grouping;

            if (start.Parent is ColumnGrouping)
            {
                GetTargetsFromColumnGroupings(matrix.ColumnGroupings, selected, list);
                return;
            }

            if (start.Parent is RowGrouping)
            {
                GetTargetsFromRowGroupings(matrix.RowGroupings, selected, list);
                return;
            }
        }

        /// <summary>
        /// A static row or column has no grouping of its own, so the dynamic grouping at the same
        /// level serves as the stop point.
        /// </summary>
        private static void GetStaticRowColumnTargets(StaticRowColumn start, Matrix matrix, StringCollection list)
        {
            if (start == null)
                return;

            if (start.Parent is ColumnGrouping)
            {
                var selected = (start.Parent as ColumnGrouping).DynamicColumns.Grouping;
                GetTargetsFromColumnGroupings(matrix.ColumnGroupings, selected, list);
                return;
            }

            if (start.Parent is RowGrouping)
            {
                var selected = (start.Parent as RowGrouping).DynamicRows.Grouping;
                GetTargetsFromRowGroupings(matrix.RowGroupings, selected, list);
                return;
            }
        }

        /// <summary>
        /// Adds column group names from the outermost level inward, stopping after the level whose
        /// grouping matches selected. Example: levels C1, C2 and C3 with C2 selected give C1, C2.
        /// If no level matches, every level's non-empty name is added.
        /// </summary>
        private static void GetTargetsFromColumnGroupings(ColumnGroupingCollection entries, Grouping selected, StringCollection list)
        {
            foreach (var row in entries)
            {
                var groupName = row.DynamicColumns.Grouping.Name;
                if (groupName.Length > 0)
                    list.Add(groupName);
                if (row.DynamicColumns.Grouping == selected)
                    return;
            }
        }

        /// <summary>
        /// Works like the column version but over row groupings.
        /// </summary>
        private static void GetTargetsFromRowGroupings(RowGroupingCollection entries, Grouping selected, StringCollection list)
        {
            foreach (var row in entries)
            {
                var groupName = row.DynamicRows.Grouping.Name;
                if (groupName.Length > 0)
                    list.Add(groupName);
                if (row.DynamicRows.Grouping == selected)
                    return;
            }
        }

        /// <summary>
        /// Adds the targets of a custom report item that acts as a data region. In order, it adds
        /// its data set when it sits directly in the Body, its name, the targets of the enclosing
        /// data region or custom item, and then the data groupings around the text box.
        /// </summary>
        internal static void GetTargetsFromCRI(CustomReportItem cri, AvailableDataSetInfo info, TextBox selectedTextBox, StringCollection list)
        {
            if (cri == null)
                return;

            // An item with no data groupings on either axis adds nothing, not even its name.
            if (cri.CustomData == null || (((cri.CustomData.DataColumnGroupings == null || cri.CustomData.DataColumnGroupings.Count == 0)) && (cri.CustomData.DataRowGroupings == null || cri.CustomData.DataRowGroupings.Count == 0)))
                return;

            if (cri.Parent is Body)
            {
                string boundDataSetName = cri.CustomData.DataSetName;
                if (string.IsNullOrEmpty(boundDataSetName))
                {
                    if (info.HasSingleDataSet)
                    {
                        boundDataSetName = info.DataSetNames[0];
                    }
                }
                if (!string.IsNullOrEmpty(boundDataSetName))
                {
                    list.Add(boundDataSetName);
                }
            }

            list.Add(cri.Name);

            var criContainer = cri.Parent as ReportItem;
            DataRegion parent = null;
            CustomReportItem parentCRI = null;
            bool dataRegionFound = false;
            bool criFound = false;
            // The enclosing scope is searched in this order: the direct parent as a data region,
            // any enclosing data region, the direct parent as a custom item, and finally an
            // enclosing data-region custom item.
            if (criContainer != null)
            {
                parent = criContainer as DataRegion;
                if (parent == null)
                {
                    parent = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetParentDataRegion(criContainer);
                }
                if (parent != null)
                {
                    dataRegionFound = true;
                }
                else if (criContainer is CustomReportItem)
                {
                    criFound = true;
                }
                else
                {
                    var givenContainer = criContainer;

                    var parentCri = GetParentCRIDataRegion(givenContainer);
                    if (parentCri != null)
                    {
                        criFound = true;
                        parentCRI = parentCri as CustomReportItem;
                    }
                }

            }
            if(dataRegionFound)
            {
                GetTargetsFromParentDataRegion(parent, info, selectedTextBox, list);
            }
            else if (criFound)
            {
                GetTargetsFromCRI(parentCRI, info, selectedTextBox, list);
            }
            // A text box placed directly in the item's ReportItems lies outside every data
            // grouping, so no group names are added for it.
            bool found = false;
            foreach (var criItem in cri.ReportItems)
            {
                if ((ReportItem)criItem == selectedTextBox)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // Column groupings are searched before row groupings, and the search stops at the
                // first collection that holds the text box.
                if(GetTargetsForCRIDataGroupingCollection(selectedTextBox, cri.CustomData.DataColumnGroupings, list))
                {
                    return;
                }
                if (GetTargetsForCRIDataGroupingCollection(selectedTextBox, cri.CustomData.DataRowGroupings, list))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Depth-first search over nested data groupings. Each group's non-empty name is added
        /// before its contents are checked, and the method returns true as soon as the text box is
        /// found directly or in a nested container. Names of groups visited earlier stay in the
        /// list. Example: sibling groups A and B with the text box under B give A, then any names
        /// nested under A, then B.
        /// </summary>
        private static bool GetTargetsForCRIDataGroupingCollection(TextBox selectedTextBox, DataGroupingCollection entries, StringCollection list)
        {
            foreach (var group in entries)
            {
                var groupName = group.Grouping.Name;
                if (groupName.Length > 0)
                    list.Add(groupName);
                foreach (var item in group.ReportItems)
                {
                    if (item == selectedTextBox)
                        return true;

                    if (item is IReportComponentContainer && ReportComponentContainerContainsTextbox(selectedTextBox, item as IReportComponentContainer))
                        return true;
                }
                if (GetTargetsForCRIDataGroupingCollection(selectedTextBox, group.DataGroupings, list))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Recursively checks the container's components and every nested container for the same
        /// TextBox instance.
        /// </summary>
        private static bool ReportComponentContainerContainsTextbox(TextBox selectedTextBox, IReportComponentContainer container)
        {
            if (selectedTextBox == null)
                return false;
            if (container == null)
                return false;
            foreach (ReportComponent comp in container.Components)
            {
                if (comp is IReportComponentContainer && ReportComponentContainerContainsTextbox(selectedTextBox, comp as IReportComponentContainer))
                {
                    return true;
                }
                if (comp is TextBox && comp == selectedTextBox)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Holds the report's data set names for the target searches. HasSingleDataSet is true only
        /// for a non-null array with exactly one entry. DataSetNames returns the array that was
        /// passed in.
        /// </summary>
        internal struct AvailableDataSetInfo
        {
            private readonly string[] _dataSetNames;

            public AvailableDataSetInfo(string[] dataSetNames)
            {
                _dataSetNames = dataSetNames;
            }

            public bool HasSingleDataSet
            {
                get { return _dataSetNames != null && _dataSetNames.Length == 1; }
            }

            public string[] DataSetNames
            {
                get { return _dataSetNames; }
            }
        }
    }
}
