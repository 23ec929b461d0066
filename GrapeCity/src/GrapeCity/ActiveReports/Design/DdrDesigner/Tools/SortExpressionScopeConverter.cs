/*
 * Supplies the drop-down choices for a sort expression's scope in the report designer's property
 * grid: the names of the data regions and groupings that enclose, or lie below, the text box that
 * is currently selected. GetStandardValues finds the selected text box through the designer's
 * selection service, then picks one collector by the type of the text box's immediate parent. Each
 * collector walks the report model, upward to a Table or Matrix, or downward through containers,
 * Tablix members or custom data groupings, and appends names to one shared StringCollection. No
 * state is kept between calls; every request builds a fresh list, and a failed lookup yields an
 * empty one.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using System.Linq;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;
    using System.Collections.Generic;

    /// <summary>
    /// TypeConverter for the sort expression Scope property.
    /// Scope property is string and this converter lists the scopes available to the selected textbox.
    /// </summary>
    internal sealed class SortExpressionScopeConverter : System.ComponentModel.StringConverter
    {
        /// <summary>
        /// GetStandardValuesSupported
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <returns>bool</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the property grid show a drop-down; GetStandardValuesExclusive
            // is not overridden, so the TypeConverter default of false still lets a user type a
            // name that is not in the list.
            return true;
        }

        /// <summary>
        /// Returns scope list.
        /// </summary>
        /// <param name="context"></param>
        /// <returns>New StandardValuesCollection of scope names.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Every early exit returns this empty collection, so the grid shows an empty list
            // rather than failing when nothing usable is selected.
            StringCollection values = new StringCollection();
            if (context == null || context.Instance == null)
            {
                return new StandardValuesCollection(values);
            }
            // The list depends on the designer's current primary selection rather than on
            // context.Instance, so the selection service is fetched through the descriptor
            // context.
            ISelectionService selectionService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
            if (selectionService == null)
            {
                return new StandardValuesCollection(values);
            }
            IReportComponent component = selectionService.PrimarySelection as IReportComponent;

            // Only a selected TextBox can have scopes; any other selected item, or no selection,
            // gives an empty list.
            if (!(component is TextBox))
            {
                return new StandardValuesCollection(values);
            }
            TextBox textBox = component as TextBox;
            IReportComponent parent = textBox.Parent;
            // A text box inside a custom report item that acts as a data region still needs scopes
            // even when GetParentDataRegion finds nothing, so that case is checked separately
            // before giving up.
            bool customReportItemIsDataRegion = false;
            if (parent is CustomReportItem)
            {
                customReportItemIsDataRegion = (parent as CustomReportItem).IsDataRegion;
            }
            if (textBox.GetParentDataRegion() == null && !customReportItemIsDataRegion)
            {
                return new StandardValuesCollection(values);
            }

            // The parent's type picks exactly one collector and the first matching branch wins, so
            // the order of these checks matters wherever a parent could match more than one type.
            if (parent is TableCell)
            {
                GetScopesFromTableCell(parent as TableCell, values);
                return new StandardValuesCollection(values);
            }
            if (parent is DynamicColumnsRows)
            {
                GetScopesFromDynamicColumnsRows(parent as DynamicColumnsRows, values);
                return new StandardValuesCollection(values);
            }
            if (parent is StaticRowColumn)
            {
                GetScopesFromStaticRowColumn(parent as StaticRowColumn, values);
                return new StandardValuesCollection(values);
            }
            // A text box placed directly in a data region gets that region's scopes plus those of
            // the containers nested inside it.
            if (parent is DataRegion)
            {
                GetChildComponents(parent as IReportComponentContainer, values, textBox);
                return new StandardValuesCollection(values);
            }
            // A Details parent offers only its own grouping name, and only when that name is
            // non-empty.
            if (parent is Details)
            {
                Details details = (parent as Details);
                if (details.Grouping.Name != null && details.Grouping.Name.Length > 0)
                    values.Add(details.Grouping.Name);
                return new StandardValuesCollection(values);

            }
            if (parent is CustomReportItem)
            {
                GetScopesFromCustomReportItem(textBox, parent as CustomReportItem, values);
                return new StandardValuesCollection(values);
            }
            // A text box in a matrix corner offers only the name of the Matrix two levels up.
            if (parent is Corner)
            {
                Matrix parentMatrix = parent.Parent as Matrix;
                values.Add(parentMatrix.Name);
                return new StandardValuesCollection(values);
            }
            // Any other parent type offers no scopes.
            return new StandardValuesCollection(values);
        }

        /// <summary>
        /// GetScopesFromChildDataGroupings
        /// </summary>
        /// <param name="dg">DataGrouping</param>
        /// <param name="values">StringCollection</param>
        private static void GetScopesFromChildDataGroupings(DataGrouping dg, StringCollection values)
        {
            // Adds a grouping's name and then, depth first, the names of all its nested groupings,
            // skipping empty names; for A with children B (which has child D) and C, the order is
            // A, B, D, C.
            if (dg == null)
            {
                return;
            }
            string name = dg.Grouping.Name;
            if (name.Length > 0)
            {
                values.Add(name);
            }
            foreach (DataGrouping d in dg.DataGroupings)
            {
                GetScopesFromChildDataGroupings(d, values);
            }
        }
        /// <summary>
        /// GetChildComponents
        /// </summary>
        /// <param name="container">IReportComponentContainer</param>
        /// <param name="values">StringCollection</param>
        /// <param name="textBox">TextBox</param>
        private static void GetChildComponents(IReportComponentContainer container, StringCollection values, TextBox textBox)
        {
            // Collects the container's own scopes, then those of each direct child container and,
            // through the recursive call, those of every deeper level.
            if (container == null)
            {
                return;
            }
            GetDataRegionScopes(container, values, textBox);

            foreach (ReportComponent component in container.Components)
            {
                IReportComponentContainer childContainer = component as IReportComponentContainer;
                if (childContainer != null)
                {
                    GetDataRegionScopes(childContainer, values, textBox);
                    foreach (ReportComponent childReportComponent in childContainer.Components)
                    {
                        // Components that are not containers become null here and are ignored by
                        // the null checks of both calls.
                        GetDataRegionScopes(childReportComponent as IReportComponentContainer, values, textBox);
                        GetChildComponents(childReportComponent as IReportComponentContainer, values, textBox);
                    }
                }
            }
        }
        /// <summary>
        /// GetDataRegionScopes
        /// </summary>
        /// <param name="container">IReportComponentContainer</param>
        /// <param name="values">StringCollection</param>
        /// <param name="textBox">TextBox</param>
        private static void GetDataRegionScopes(IReportComponentContainer container, StringCollection values, TextBox textBox)
        {
            // Null arrives for components that are not containers, because callers pass the result
            // of an as cast.
            if (container == null)
            {
                return;
            }
            if (container is DataRegion)
            {
                DataRegion dataRegion = container as DataRegion;
                // A Tablix's own name is not added; only its members that hold the text box, or
                // lie below such a member, are offered.
                if (!(dataRegion is Tablix))
                    values.Add(dataRegion.Name);
                // List, Table and Matrix return once their groupings are added, while a Tablix
                // falls through to the custom report item check below.
                if (dataRegion is List)
                {
                    List list = container as List;
                    if (list.Grouping.Name != null && list.Grouping.Name.Length > 0)
                    {
                        values.Add(list.Grouping.Name);
                    }
                    return;
                }
                if (dataRegion is Table)
                {
                    Table table = container as Table;
                    foreach (TableGroup tblGroup in table.TableGroups)
                    {
                        string name = tblGroup.Grouping.Name;
                        if (name.Length > 0)
                        {
                            values.Add(name);
                        }
                    }
                    return;
                }
                if (dataRegion is Matrix)
                {
                    Matrix matrix = container as Matrix;
                    foreach (ColumnGrouping columnGrouping in matrix.ColumnGroupings)
                    {
                        // Column groupings are added before row groupings, each in collection
                        // order, with names taken from each grouping's DynamicColumns or
                        // DynamicRows.
                        string name = columnGrouping.DynamicColumns.Grouping.Name;
                        if (name.Length > 0)
                        {
                            values.Add(name);
                        }
                    }
                    foreach (RowGrouping rowGrouping in matrix.RowGroupings)
                    {
                        string name = rowGrouping.DynamicRows.Grouping.Name;
                        if (name.Length > 0)
                        {
                            values.Add(name);
                        }
                    }
                    return;
                }
                var tablixRegion = dataRegion as Tablix;
                if (tablixRegion != null)
                {
                    // Both hierarchies are searched for the members that hold the text box; each
                    // match and everything nested under it is gathered, and only TablixMember
                    // entries with a non-empty scope name are offered.
                    var scopes = new List<IScopeDefinition>();
                    tablixRegion.TablixRowHierarchy.TablixMembers.ForEach(by => { CollectScopes(by, textBox, scopes); });
                    tablixRegion.TablixColumnHierarchy.TablixMembers.ForEach(dy => { CollectScopes(dy, textBox, scopes); });
                    foreach (var scope in scopes.Where(ei => ei is TablixMember).Where(el => !string.IsNullOrEmpty(el.ScopeName)))
                    {
                        values.Add(scope.ScopeName);
                    }
                }
            }
            if (container is CustomReportItem)
            {
                CustomReportItem cri = container as CustomReportItem;
                // Only a custom report item that is a data region contributes: its own name, then
                // each column grouping with its nested groupings, then the same for the row
                // groupings.
                if (cri.IsDataRegion)
                {
                    values.Add(cri.Name);
                    foreach (DataGrouping dg in cri.CustomData.DataColumnGroupings)
                    {
                        string name = dg.Grouping.Name;
                        if (name.Length > 0)
                        {
                            values.Add(name);
                        }
                        foreach (DataGrouping childDataGrouping in dg.DataGroupings)
                        {
                            GetScopesFromChildDataGroupings(childDataGrouping, values);
                        }
                    }

                    foreach (DataGrouping dg in cri.CustomData.DataRowGroupings)
                    {
                        string name = dg.Grouping.Name;
                        if (name.Length > 0)
                        {
                            values.Add(name);
                        }
                        foreach (DataGrouping childDataGrouping in dg.DataGroupings)
                        {
                            GetScopesFromChildDataGroupings(childDataGrouping, values);
                        }
                    }
                }
            }
        }

        private static void CollectScopes(IScopeDefinition definition, TextBox textbox, List<IScopeDefinition> results)
        {
            // Membership is tested by reference among the items directly in this scope. A matching
            // scope is added together with all its descendant scopes, and its children are not
            // searched again; otherwise the search moves down to the child scopes, so a scope that
            // merely encloses the text box is never added.
            if (definition.ReportItemsInScope.Cast<object>().Any(i => i == textbox))
            {
                results.Add(definition);
                CollectScopes(definition, results);
            }
            else
                foreach (var scope in definition.ChildScopes.Cast<IScopeDefinition>())
                {
                    CollectScopes(scope, textbox, results);
                }
        }

        private static void CollectScopes(IScopeDefinition definition, List<IScopeDefinition> results)
        {
            // The child scopes are taken as an array once, and a whole level is added before
            // descending into each child, so for children B and C where B has child D the result
            // order is B, C, D.
            var scopes = definition.ChildScopes.Cast<IScopeDefinition>().ToArray();
            results.AddRange(scopes);
            foreach (var scope in scopes)
                CollectScopes(scope, results);
        }
        /// <summary>
        /// GetScopesFromTableCell
        /// </summary>
        /// <param name="parent">TableCell</param>
        /// <param name="values">StringCollection</param>
        private static void GetScopesFromTableCell(TableCell parent, StringCollection values)
        {
            if (parent == null)
            {
                return;
            }
            // find parent Table, TableGroup or Details
            IReportComponent p = parent;
            // Climbs the parent chain to the nearest enclosing Table, TableGroup or Details;
            // reaching the root without finding one gives no scopes.
            while (p != null && !(p is Table) && !(p is TableGroup) && !(p is Details))
            {
                p = p.Parent;
            }
            if (p == null)
            {
                return;
            }
            // A cell in a table group is offered its own group and every group after it in
            // TableGroups; with groups G0, G1, G2 and the cell in G1 the list is G1, G2. If the
            // group were not found, pos stays 0 and every group is listed. Names here are added
            // without an empty check.
            if (p is TableGroup)
            {
                TableGroup tableGroup = p as TableGroup;
                Table table = tableGroup.Parent as Table;
                int pos = 0;
                for (int i = 0; i < table.TableGroups.Count; ++i)
                {
                    if (tableGroup == table.TableGroups[i])
                    {
                        pos = i;
                        break;
                    }
                }
                for (int i = pos; i < table.TableGroups.Count; ++i)
                {
                    values.Add(table.TableGroups[i].Grouping.Name);
                }
            }
            else if (p is Table)
            {
                // A cell whose nearest match is the Table itself is offered every table group.
                foreach (TableGroup tableGroup in (p as Table).TableGroups)
                {
                    values.Add(tableGroup.Grouping.Name);
                }
            }
            else if (p is Details)
            {
                Details details = p as Details;
                if (details.Grouping.Name.Length > 0)
                    values.Add(details.Grouping.Name);
            }
        }

        /// <summary>
        /// GetScopesFromDynamicColumnsRows
        /// </summary>
        /// <param name="parent">DynamicColumnsRows</param>
        /// <param name="values">StringCollection</param>
        private static void GetScopesFromDynamicColumnsRows(DynamicColumnsRows parent, StringCollection values)
        {
            if (parent == null)
            {
                return;
            }

            // Walks up to the enclosing Matrix, whose groupings are the only scopes this path can
            // offer.
            IReportComponent p = parent;
            while (p != null && !(p is Matrix))
            {
                p = p.Parent;
            }
            if (p == null)
            {
                return;
            }
            Matrix m = p as Matrix;

            // The dynamic element's grouping is compared by reference with each ColumnGrouping's
            // or RowGrouping's dynamic grouping to find its position.
            Grouping g = parent.Grouping;

            if (parent.Parent is ColumnGrouping)
            {
                // Names from the matched position onward are added, so the element's own grouping
                // is included; with column groupings C0, C1, C2 and this element in C1 the list is
                // C1, C2. No match leaves pos at 0 and lists them all.
                int pos = 0;
                for (int i = 0; i < m.ColumnGroupings.Count; ++i)
                {
                    if (m.ColumnGroupings[i].DynamicColumns.Grouping == g)
                    {
                        pos = i;
                        break;
                    }
                }
                for (int i = pos; i < m.ColumnGroupings.Count; ++i)
                {
                    string name = m.ColumnGroupings[i].DynamicColumns.Grouping.Name;
                    if (name.Length > 0)
                    {
                        values.Add(name);
                    }
                }
                return;
            }
            // Row groupings follow the same rule when the element sits in a RowGrouping; any other
            // grandparent adds nothing.
            if (parent.Parent is RowGrouping)
            {
                int pos = 0;
                for (int i = 0; i < m.RowGroupings.Count; ++i)
                {
                    if (m.RowGroupings[i].DynamicRows.Grouping == g)
                    {
                        pos = i;
                        break;
                    }
                }
                for (int i = pos; i < m.RowGroupings.Count; ++i)
                {
                    string name = m.RowGroupings[i].DynamicRows.Grouping.Name;
                    if (name.Length > 0)
                    {
                        values.Add(name);
                    }
                }
            }
        }
        /// <summary>
        /// GetScopesFromStaticRowColumn
        /// </summary>
        /// <param name="parent">StaticRowColumn</param>
        /// <param name="values">StringCollection</param>
        private static void GetScopesFromStaticRowColumn(StaticRowColumn parent, StringCollection values)
        {
            if (parent == null)
            {
                return;
            }
            IReportComponent p = parent;
            while (p != null && !(p is Matrix))
            {
                p = p.Parent;
            }
            if (p == null)
            {
                return;
            }
            Matrix m = p as Matrix;
            if (parent.Parent is ColumnGrouping)
            {
                // The static element's position is found through the dynamic grouping of the
                // ColumnGrouping that holds it.
                Grouping g = (parent.Parent as ColumnGrouping).DynamicColumns.Grouping;
                int pos = 0;
                for (int i = 0; i < m.ColumnGroupings.Count; ++i)
                {
                    if (m.ColumnGroupings[i].DynamicColumns.Grouping == g)
                    {
                        pos = i;
                        break;
                    }
                }
                // Starting at pos + 1 leaves out the holding grouping itself, unlike the dynamic
                // case: with C0, C1, C2 and the static element in C1, only C2 is listed. With no
                // match pos is 0, so the list starts at the second grouping.
                for (int i = pos + 1; i < m.ColumnGroupings.Count; ++i)
                {
                    string name = m.ColumnGroupings[i].DynamicColumns.Grouping.Name;
                    if (name.Length > 0)
                    {
                        values.Add(name);
                    }
                }
                return;
            }
            if (parent.Parent is RowGrouping)
            {
                // Row groupings follow the same rule: only the groupings after the one holding the
                // static element are offered.
                Grouping g = (parent.Parent as RowGrouping).DynamicRows.Grouping;
                int pos = 0;
                for (int i = 0; i < m.RowGroupings.Count; ++i)
                {
                    if (m.RowGroupings[i].DynamicRows.Grouping == g)
                    {
                        pos = i;
                        break;
                    }
                }
                for (int i = pos + 1; i < m.RowGroupings.Count; ++i)
                {
                    string name = m.RowGroupings[i].DynamicRows.Grouping.Name;
                    if (name.Length > 0)
                    {
                        values.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// GetScopesFromCustomReportItem
        /// </summary>
        /// <param name="textBox">TextBox</param>
        /// <param name="cri">CustomReportItem</param>
        /// <param name="values">StringCollection</param>
        private static void GetScopesFromCustomReportItem(TextBox textBox, CustomReportItem cri, StringCollection values)
        {
            if (cri == null)
            {
                return;
            }
            // With no custom data, or with neither grouping collection holding an entry, there is
            // nothing to offer.
            if (cri.CustomData == null || ((cri.CustomData.DataColumnGroupings == null || cri.CustomData.DataColumnGroupings.Count == 0) &&
                (cri.CustomData.DataRowGroupings == null || cri.CustomData.DataRowGroupings.Count == 0)))
            {
                return;
            }
            bool textBoxOnCorner = false;
            // A text box listed directly in the custom report item's ReportItems, rather than
            // inside a grouping, is treated as sitting in the corner.
            foreach (object item in cri.ReportItems)
            {
                if ((ReportItem)item == textBox)
                {
                    textBoxOnCorner = true;
                    break;
                }
            }

            if (textBoxOnCorner)
            {
                // A corner text box is offered every row grouping together with all of its nested
                // groupings, in collection order.
                for (int i = 0; i < cri.CustomData.DataRowGroupings.Count; ++i)
                {
                    DataGrouping dg = cri.CustomData.DataRowGroupings[i];
                    string name = dg.Grouping.Name;
                    if (name.Length > 0)
                    {
                        values.Add(name);
                    }
                    foreach (DataGrouping childDataGrouping in dg.DataGroupings)
                    {
                        GetScopesFromChildDataGroupings(childDataGrouping, values);
                    }
                }
            }
            else
            {
                // Column groupings are tried first, and the row groupings are searched only if the
                // columns add no names; the bool result means names were added, not merely that
                // the text box was found.
                if (GetScopesForCRIDataGroupingCollection(textBox, cri.CustomData.DataColumnGroupings, values))
                {
                    return;
                }
                GetScopesForCRIDataGroupingCollection(textBox, cri.CustomData.DataRowGroupings, values);
            }
        }

        /// <summary>
        /// GetScopesForCRIDataGroupingCollection
        /// </summary>
        /// <param name="textBox">TextBox</param>
        /// <param name="dgc">DataGroupingCollection</param>
        /// <param name="values">StringCollection</param>
        /// <returns>bool</returns>
        private static bool GetScopesForCRIDataGroupingCollection(TextBox textBox, DataGroupingCollection dgc, StringCollection values)
        {
            // The starting count is kept so the return value can report whether this call added
            // any names.
            var prevCount = values.Count;
            bool textBoxFound = false;
            bool dynamicComponentFound = false;
            DataGrouping textBoxFoundDataGrouping = null;
            DataGrouping dynamicDG = null;
            foreach (DataGrouping dg in dgc)
            {
                // Only the first top-level grouping whose subtree holds the text box is used.
                // dynamicDG is the grouping, at any depth, whose own items hold the text box; when
                // that is a nested grouping rather than dg itself, dynamicComponentFound is set.
                if (DataGroupingContainsTextbox(textBox, dg, out dynamicDG))
                {
                    dynamicComponentFound = dynamicDG != null && !(dynamicDG == dg);
                    textBoxFound = true;
                    textBoxFoundDataGrouping = dg;
                    break;
                }
            }
            if (textBoxFound)
            {
                // pos becomes the index of the top-level grouping that holds the text box; the
                // match exists because that grouping was taken from this same collection.
                int pos = 0;
                for (int i = 0; i < dgc.Count; ++i)
                {
                    if (dgc[i] == textBoxFoundDataGrouping)
                    {
                        pos = i;
                        break;
                    }
                }
                // For a text box in a nested grouping, that grouping and its descendants are added
                // first, and pos is advanced past the enclosing top-level grouping. With top-level
                // A and B and the text box in A's child A1, the names are A1 and its descendants,
                // then B and its descendants; with the text box directly in A they would be A, A's
                // descendants, B, B's descendants.
                if (dynamicComponentFound)
                {
                    ++pos;
                    GetScopesFromChildDataGroupings(dynamicDG, values);
                }

                for (int i = pos; i < dgc.Count; ++i)
                {
                    DataGrouping dg = dgc[i];
                    string name = dg.Grouping.Name;
                    if (name.Length > 0)
                    {
                        values.Add(name);
                    }
                    foreach (DataGrouping childDataGrouping in dg.DataGroupings)
                    {
                        GetScopesFromChildDataGroupings(childDataGrouping, values);
                    }
                }
            }

            // A text box that is found in groupings whose names are all empty still returns false.
            return prevCount < values.Count;
        }

        /// <summary>
        /// DataGroupingContainsTextbox
        /// </summary>
        /// <param name="textBox">TextBox</param>
        /// <param name="dg">DataGrouping</param>
        /// <param name="dynamicCRI">DataGrouping</param>
        /// <returns>bool</returns>
        private static bool DataGroupingContainsTextbox(TextBox textBox, DataGrouping dg, out DataGrouping dynamicCRI)
        {
            // The out value is reset on entry, so it is null whenever the method returns false.
            dynamicCRI = null;
            if (textBox == null)
            {
                return false;
            }
            if (dg == null)
            {
                return false;
            }
            // This grouping's own items are checked first, matching either the text box itself by
            // reference or a container that holds it at any depth; a match reports this grouping
            // as the one that directly holds it.
            foreach (ReportItem ri in dg.ReportItems)
            {
                if (ri is IReportComponentContainer && ReportComponentContainerContainsTextbox(textBox, ri as IReportComponentContainer))
                {
                    dynamicCRI = dg;
                    return true;
                }
                if (ri is TextBox && ri == textBox)
                {
                    dynamicCRI = dg;
                    return true;
                }
            }
            // Otherwise nested groupings are searched depth first; the first match ends the
            // search, and the recursive call has already set the out value to the nested grouping
            // that holds the text box.
            foreach (DataGrouping d in dg.DataGroupings)
            {
                if (DataGroupingContainsTextbox(textBox, d, out dynamicCRI))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ReportComponentContainerContainsTextbox
        /// </summary>
        /// <param name="textBox">TextBox</param>
        /// <param name="container">IReportComponentContainer</param>
        /// <returns>bool</returns>
        private static bool ReportComponentContainerContainsTextbox(TextBox textBox, IReportComponentContainer container)
        {
            if (textBox == null)
            {
                return false;
            }
            if (container == null)
            {
                return false;
            }
            // Searches all components, descending into nested containers depth first and comparing
            // by reference; it returns true on the first match and false for a null text box or
            // container.
            foreach (IReportComponent item in container.Components)
            {
                if (item is IReportComponentContainer && ReportComponentContainerContainsTextbox(textBox, item as IReportComponentContainer))
                {
                    return true;
                }
                if (item is TextBox && item == textBox)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
