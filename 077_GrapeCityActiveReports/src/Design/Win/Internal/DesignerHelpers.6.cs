/*
 * Adds a report component to the designer host's container under a name that no other component
 * there uses. It then renames any grouping inside the component whose name clashes with groupings
 * of other components of the same kind, and rewrites the component's expressions to use the new
 * name. A base name comes from the item's or section's own name, a report title resource, or, for
 * custom report items, the short type name. Custom items take a separate branch. It fixes the
 * component name and, for input fields, the field name, then renames banded-list and calendar
 * groupings, all before the item is added, and returns early. Other components are added first and
 * their chart, table, list, matrix and tablix groupings are checked afterwards. Each clash check
 * compares against a list of groupings that grows as they are processed, so two groupings inside
 * the same component are also kept apart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static partial class DesignerHelpers
    {
        /// <summary>
        /// Does nothing for a null host or component, or for a component that already has a site.
        /// Sited components are left under their existing name, so calling this twice for the same
        /// object adds it only once.
        /// </summary>
        public static void SiteReportComponent(IDesignerHost me, IComponent obj)
        {
            if (me == null || obj == null)
                return;
            //# also check the site to see that the component hasn't already been sited elsewhere
            if (obj.Site != null)
                return;

            // Stays null when no base name applies, for example a report item whose Name is not a
            // valid identifier. A null name later leads to an unnamed Add, unless the custom-item
            // branch builds one from the type.
            String name = null;
            if (obj is PageReportModel.ReportItem ri && IsValidCLRIdentifier(ri.Name))
            {
                name = ri.Name;
            }
            else if (obj is PageReportModel.Report)
            {
                name = GrapeCity.ActiveReports.Design.Resources.CommonResources.ReportTitle;
            }
            else if (obj is PageReportModel.ReportSection rs && IsValidCLRIdentifier(rs.Name))
            {
                name = rs.Name;
            }

            // Keeps the name as chosen before any uniqueness changes, so CopyItemResources
            // receives both the starting name and the final one.
            String objName = name;
            // Falls back to a new ComponentNameCreator when the host offers no
            // INameCreationService, so nameService is never null below.
            var nameService = me.GetService(typeof(INameCreationService)) as INameCreationService ??
                              new ComponentNameCreator();

            if (obj is PageReportModel.CustomReportItem customItem)
            {
                // Reduces the assembly-qualified type to its bare class name. For example,
                // "A.B.Calendar, Lib" is cut at the comma to "A.B.Calendar" and then after the
                // last dot to "Calendar". A comma or dot at index 0 is not cut, because both
                // checks require a position greater than zero. An empty or null Type leaves the
                // string empty.
                String customItemName = String.Empty;
                if (!String.IsNullOrEmpty(customItem.Type))
                {
                    customItemName = customItem.Type;
                    int indexCommaPos = customItemName.IndexOf(",");
                    if (indexCommaPos > 0)
                    {
                        customItemName = customItemName.Substring(0, customItemName.IndexOf(",")).Trim();
                    }
                    indexCommaPos = customItemName.LastIndexOf(".");
                    if (indexCommaPos > 0)
                    {
                        customItemName = customItemName.Substring(customItemName.LastIndexOf(".") + 1);
                    }
                }

                // When the item has no usable identifier, the base name comes from the first
                // source that gives a value. These are the toolbox resource keyed by the short
                // type name, then the value of the custom property named DisplayName, then the
                // short type name itself. A "1" is appended, so "Calendar" becomes "Calendar1".
                if (!IsValidCLRIdentifier(name) && customItemName.Length > 0)
                {
                    var nameFromResource = Design.Resources.Toolbox.ToolboxResources.ResourceManager.GetString(
                                               customItemName) ??
                                           (customItem.CustomProperties
                                               .FirstOrDefault(c => c.Name == DisplayName)?.Value.ToString() ??
                                            customItemName);
                    name = nameFromResource + "1";
                }

                // If no name exists even now, for example when the type is empty and the item name
                // is not an identifier, control skips this branch and falls through to the general
                // path below.
                if (!String.IsNullOrEmpty(name))
                {
                    // The retry prefix is the resource title or the short type name, never the
                    // DisplayName value. A name built from DisplayName is therefore replaced by a
                    // type-based one on its first clash.
                    String titleByDefault = GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources
                                                .ResourceManager.GetString(customItemName) ??
                                            customItemName;
                    // Counts up until a free name is found. If "Calendar1" is taken, the first
                    // pass sets "Calendar1" again, which still clashes, and the second pass tries
                    // "Calendar2". The loop continues for as long as the container keeps reporting
                    // clashes.
                    int i = 1;
                    while (NameExists(nameService, me.Container, name, obj))
                    {
                        name = $"{titleByDefault}{i++}";
                    }

                    // Only input-field custom items get their FieldName made unique, and only when
                    // one is already set. This happens before the Add, so the item is not yet
                    // among the container's components being compared.
                    if (customItemName == "InputField")
                    {
                        String inputFieldReportItemName = customItem.GetCustomPropertyAsString("FieldName");
                        if (!String.IsNullOrEmpty(inputFieldReportItemName))
                        {
                            string newValueName = GetNewFieldName(me, inputFieldReportItemName);
                            customItem.SetCustomProperty("FieldName", newValueName);
                        }
                    }

                    // Runs before the item joins the container, as in the general path further
                    // down.
                    SetUniqueDataElementName(customItem, me.Container);

                    //as we add bandedlist/calendar item as a control to the designer, this has to be done manually here
                    if (IsBandedList(customItem))
                    {
                        // Gathers the data groupings of every other banded list in the container.
                        // The item itself is excluded, so its own groupings are checked only
                        // against others and against its own earlier ones.
                        var declaredGroups = me.Container
                                               .Components
                                               .OfType<PageReportModel.CustomReportItem>()
                                               .Where(item => item != customItem && IsBandedList(item))
                                               .SelectMany(bandedList => ((PageReportModel.IScopeDefinition)bandedList).ChildScopes
                                                                 .Cast<object>())
                                               .Where(scope => scope is PageReportModel.DataGrouping)
                                               .Cast<PageReportModel.DataGrouping>().ToList();
                        // Only groupings with a non-empty name are checked. Each one is added to
                        // the list afterwards, whether renamed or not, so a later grouping of the
                        // same list cannot take its name.
                        foreach (var dataGrouping in ((PageReportModel.IScopeDefinition)customItem).ChildScopes
                                                     .Cast<object>().Where(scope => scope is PageReportModel.DataGrouping)
                                                     .Cast<PageReportModel.DataGrouping>()
                                                     .Where(grouping => !string.IsNullOrEmpty(grouping.Grouping.Name)))
                        {
                            string newName = dataGrouping.Grouping.Name;
                            if (NameExists(declaredGroups, newName))
                            {
                                // The replacement is built from the component name just chosen
                                // above, not from the old grouping name.
                                dataGrouping.Grouping.Name =
                                    ComponentNameCreator.CreateName(declaredGroups,
                                                                    typeof(
                                                                        GrapeCity.ActiveReports.Design
                                                                            .DdrDesigner.Designers.BandedList
                                                                            .Group), name);
                                // Rewrites the item's expressions from the old group name to the
                                // new one, so references to the group keep resolving after the
                                // rename.
                                ChangeGroupingNameInExpressions(customItem, newName, dataGrouping.Grouping.Name);
                            }
                            declaredGroups.Add(dataGrouping);
                        }
                    }

                    if (IsCalendar(customItem))
                    {
                        // Follows the same steps as the banded-list block, but for calendars. Only
                        // other calendars' data groupings are compared, never those of banded
                        // lists.
                        var declaredCalendarGroups = me.Container
                                                       .Components
                                                       .OfType<PageReportModel.CustomReportItem>()
                                                       .Where(item => item != customItem && IsCalendar(item))
                                                       .SelectMany(calendar => ((PageReportModel.IScopeDefinition)calendar).ChildScopes
                                                                         .Cast<object>())
                                                       .Where(scope => scope is PageReportModel.DataGrouping)
                                                       .Cast<PageReportModel.DataGrouping>().ToList();
                        foreach (var dataGrouping in ((PageReportModel.IScopeDefinition)customItem).ChildScopes
                                                     .Cast<object>().Where(scope => scope is PageReportModel.DataGrouping)
                                                     .Cast<PageReportModel.DataGrouping>()
                                                     .Where(grouping => !string.IsNullOrEmpty(grouping.Grouping.Name)))
                        {
                            string newName = dataGrouping.Grouping.Name;
                            if (NameExists(declaredCalendarGroups, newName))
                            {
                                // Calendar groups are renamed with the component name plus
                                // "_Detail" as the base, for example "Calendar2_Detail".
                                dataGrouping.Grouping.Name =
                                    ComponentNameCreator.CreateName(declaredCalendarGroups,
                                                                    typeof(PageReportModel.Grouping),
                                                                    name + "_Detail");
                                ChangeGroupingNameInExpressions(customItem, newName, dataGrouping.Grouping.Name);
                            }
                            declaredCalendarGroups.Add(dataGrouping);
                        }
                    }

                    // The custom item is added only after all renames are done, and the return
                    // skips the general add and the grouping checks below.
                    me.Container.Add(obj, name);
                    CopyItemResources(me, obj, objName, name);
                    return;
                }
            }

            // Covers components other than custom items, and custom items that reached this point
            // without a name. A clashing name is replaced wholesale by the name service's
            // type-based name, rather than by adding a suffix.
            if (!String.IsNullOrEmpty(name))
            {
                if (NameExists(nameService, me.Container, name, obj))
                {
                    name = nameService.CreateName(me.Container, obj.GetType());
                }

                // The cast gives null when the component is not a report item, for example a
                // Report or ReportSection, and the result is passed on as is.
                SetUniqueDataElementName(obj as PageReportModel.ReportItem, me.Container);

                me.Container.Add(obj, name);
                CopyItemResources(me, obj, objName, name);
            }
            else
            {
                // With no name, the component is added without one, and naming is left to the
                // container.
                me.Container.Add(obj);
            }

            /*
             * ChartComponent new instance is generated when it's being copied (paste to the different or same area).
             * That's why its a little bit extra work here to avoid invalid CategoryGroupings / SeriesGroupings names.
             */
            if (obj is PageReportModel.Chart chartComponent)
            {
                // The category and series lists each start with the groupings of every other
                // chart. The chart's own groupings are added one by one as they are checked.
                var declaredCatGroupings = me.Container.Components
                                             .OfType<PageReportModel.Chart>()
                                             .Where(chart => chart != chartComponent)
                                             .SelectMany(chart => chart.CategoryGroupings.Cast<PageReportModel.CategoryGrouping>())
                                             .ToList();
                var declaredSeriesGroupings = me.Container.Components
                                                .OfType<PageReportModel.Chart>()
                                                .Where(chart => chart != chartComponent)
                                                .SelectMany(chart => chart.SeriesGroupings.Cast<PageReportModel.SeriesGrouping>())
                                                .ToList();

                foreach (var categoryGrouping in chartComponent.CategoryGroupings
                                                               .Cast<PageReportModel.CategoryGrouping>()
                                                               .Where(grouping => !string.IsNullOrEmpty(grouping.DynamicCategories.Grouping.Name)))
                {
                    string newName = categoryGrouping.DynamicCategories.Grouping.Name;
                    // Passes the grouping itself as a third argument, unlike the two-argument
                    // calls used for banded lists, calendars and tablixes.
                    if (NameExists(declaredCatGroupings, newName, categoryGrouping))
                    {
                        // The new name is based on the chart's Name, and the chart's expressions
                        // are then rewritten from the old group name.
                        categoryGrouping.DynamicCategories.Grouping.Name =
                            ComponentNameCreator.CreateName(declaredCatGroupings, typeof(PageReportModel.CategoryGrouping), chartComponent.Name);
                        ChangeGroupingNameInExpressions(chartComponent, newName,
                                                        categoryGrouping.DynamicCategories.Grouping.Name);
                    }

                    declaredCatGroupings.Add(categoryGrouping);
                }

                foreach (var seriesGrouping in chartComponent.SeriesGroupings
                                                             .Cast<PageReportModel.SeriesGrouping>()
                                                             .Where(grouping => !string.IsNullOrEmpty(grouping.DynamicSeries.Grouping.Name)))
                {
                    // The name is a string already, so ToString returns it unchanged, and it
                    // becomes the old name for the expression rewrite.
                    string newName = seriesGrouping.DynamicSeries.Grouping.Name.ToString();
                    if (NameExists(declaredSeriesGroupings, newName, seriesGrouping))
                    {
                        seriesGrouping.DynamicSeries.Grouping.Name =
                            ComponentNameCreator.CreateName(declaredSeriesGroupings, typeof(PageReportModel.SeriesGrouping),
                                                            chartComponent.Name);
                        ChangeGroupingNameInExpressions(chartComponent, newName,
                                                        seriesGrouping.DynamicSeries.Grouping.Name);
                    }

                    declaredSeriesGroupings.Add(seriesGrouping);
                }
            }

            if (obj is PageReportModel.Table tableComponent)
            {
                // Table row groups and the table's single detail grouping are checked against
                // separate lists. A row group can therefore share a name with another table's
                // detail grouping.
                var declaredTableGroups = me.Container.Components.OfType<PageReportModel.Table>()
                                            .Where(table => table != tableComponent)
                                            .SelectMany(table => table.TableGroups.Cast<PageReportModel.TableGroup>())
                                            .ToList();
                foreach (var tableRowGroup in tableComponent.TableGroups
                                                            .Cast<PageReportModel.TableGroup>()
                                                            .Where(group => !string.IsNullOrEmpty(group.Grouping.Name)))
                {
                    string newName = tableRowGroup.Grouping.Name;
                    if (NameExists(declaredTableGroups, newName, tableRowGroup))
                    {
                        tableRowGroup.Grouping.Name = ComponentNameCreator.CreateName(declaredTableGroups, typeof(PageReportModel.TableGroup), tableComponent.Name);
                        ChangeGroupingNameInExpressions(tableComponent, newName, tableRowGroup.Grouping.Name);
                    }

                    declaredTableGroups.Add(tableRowGroup);
                }

                // Collects only the tables that actually have a detail grouping, so the list holds
                // no nulls.
                var declaredTableDetailGroups = me.Container
                                                  .Components
                                                  .OfType<PageReportModel.Table>()
                                                  .Where(table => table != tableComponent && table.Details?.Grouping != null)
                                                  .Select(table => table.Details.Grouping).ToList();
                // The detail grouping is renamed only when it exists, has a name, and clashes. The
                // new name is based on the table name plus "_Detail", such as "Table1_Detail".
                if (tableComponent.Details?.Grouping != null && !string.IsNullOrEmpty(tableComponent.Details.Grouping.Name) &&
                        NameExists(declaredTableDetailGroups, tableComponent.Details.Grouping.Name, tableComponent.Details))
                {
                    string newName = tableComponent.Details.Grouping.Name;
                    tableComponent.Details.Grouping.Name =
                        ComponentNameCreator.CreateName(declaredTableDetailGroups,
                                                        typeof(PageReportModel.Grouping),
                                                        tableComponent.Name + "_Detail");
                    ChangeGroupingNameInExpressions(tableComponent, newName, tableComponent.Details.Grouping.Name);
                }
            }

            if (obj is PageReportModel.List listComponent)
            {
                // Each other list contributes its single Grouping, which is read without a null
                // check both here and at the next step.
                var declaredListGroups = me.Container
                                           .Components.OfType<PageReportModel.List>()
                                           .Where(list => list != listComponent)
                                           .Select(list => list.Grouping).ToList();
                if (!string.IsNullOrEmpty(listComponent.Grouping.Name) && NameExists(declaredListGroups, listComponent.Grouping.Name, listComponent))
                {
                    string newName = listComponent.Grouping.Name;
                    listComponent.Grouping.Name =
                        ComponentNameCreator.CreateName(declaredListGroups, typeof(PageReportModel.Grouping),
                                                        listComponent.Name + "_Detail");
                    ChangeGroupingNameInExpressions(listComponent, newName, listComponent.Grouping.Name);
                }
            }

            if (obj is PageReportModel.Matrix matrixComponent)
            {
                // Column and row groupings are checked against separate lists. A column group may
                // share a name with another matrix's row group.
                var declaredColumnGroups = me.Container.Components.OfType<PageReportModel.Matrix>()
                                             .Where(matrix => matrix != matrixComponent)
                                             .SelectMany(matrix => matrix.ColumnGroupings.Cast<PageReportModel.ColumnGrouping>())
                                             .ToList();
                var declaredRowGroups = me.Container.Components.OfType<PageReportModel.Matrix>()
                                          .Where(matrix => matrix != matrixComponent)
                                          .SelectMany(matrix => matrix.RowGroupings.Cast<PageReportModel.RowGrouping>())
                                          .ToList();

                foreach (var columnGrouping in matrixComponent.ColumnGroupings
                                                              .Cast<PageReportModel.ColumnGrouping>()
                                                              .Where(grouping => !string.IsNullOrEmpty(grouping.DynamicColumns.Grouping.Name)))
                {
                    string newName = columnGrouping.DynamicColumns.Grouping.Name;
                    if (NameExists(declaredColumnGroups, newName, columnGrouping))
                    {
                        columnGrouping.DynamicColumns.Grouping.Name =
                            ComponentNameCreator.CreateName(declaredColumnGroups, typeof(PageReportModel.ColumnGrouping), matrixComponent.Name);
                        ChangeGroupingNameInExpressions(matrixComponent, newName,
                                                        columnGrouping.DynamicColumns.Grouping.Name);
                    }

                    declaredColumnGroups.Add(columnGrouping);
                }

                // Row groupings follow the same rule as column groupings, and the renamed name is
                // based on the matrix name.
                foreach (var rowGrouping in matrixComponent.RowGroupings
                                                           .Cast<PageReportModel.RowGrouping>()
                                                           .Where(grouping => !string.IsNullOrEmpty(grouping.DynamicRows.Grouping.Name)))
                {
                    string newName = rowGrouping.DynamicRows.Grouping.Name;
                    if (NameExists(declaredRowGroups, newName, rowGrouping))
                    {
                        rowGrouping.DynamicRows.Grouping.Name =
                            ComponentNameCreator.CreateName(declaredRowGroups, typeof(PageReportModel.RowGrouping), matrixComponent.Name);
                        ChangeGroupingNameInExpressions(matrixComponent, newName, rowGrouping.DynamicRows.Grouping.Name);
                    }

                    declaredRowGroups.Add(rowGrouping);
                }
            }

            if (obj is PageReportModel.Tablix tablixComponent)
            {
                // Gathers the data groupings among all child scopes of every other tablix. The
                // tablix's own ones are added as they are processed.
                var declaredTablixDataGroups = me.Container.Components.OfType<PageReportModel.Tablix>()
                                                 .Where(tablix => tablix != tablixComponent)
                                                 .SelectMany(tablix => tablix.ChildScopes.Cast<object>())
                                                 .Where(scope => scope is PageReportModel.DataGrouping).Cast<PageReportModel.DataGrouping>()
                                                 .ToList();

                foreach (var tablixRowGroup in tablixComponent.ChildScopes
                                                              .Cast<object>().Where(scope => scope is PageReportModel.DataGrouping)
                                                              .Cast<PageReportModel.DataGrouping>()
                                                              .Where(grouping => !string.IsNullOrEmpty(grouping.Grouping.Name)))
                {
                    string newName = tablixRowGroup.Grouping.Name;
                    if (NameExists(declaredTablixDataGroups, newName))
                    {
                        // Tablix groups use the same name-creation type as banded-list groups,
                        // with the tablix name as the base.
                        tablixRowGroup.Grouping.Name =
                            ComponentNameCreator.CreateName(declaredTablixDataGroups,
                                                            typeof(
                                                                GrapeCity.ActiveReports.Design
                                                                    .DdrDesigner.Designers.BandedList.Group),
                                                            tablixComponent.Name);
                        ChangeGroupingNameInExpressions(tablixComponent, newName, tablixRowGroup.Grouping.Name);
                    }

                    declaredTablixDataGroups.Add(tablixRowGroup);
                }
            }

            #region local functions
            // Returns the requested field name, or the first incremented form that no input-field
            // item in the container already uses.
            string GetNewFieldName(IDesignerHost design, string designItemName)
            {
                string newFieldName = designItemName;
                // Recognizes input fields by the same rule used for the short type name above.
                // "A.B.InputField, Lib" splits at the comma, is trimmed, and its last
                // dot-separated part is "InputField".
                var allCustomItems = design.Container
                                           .Components.OfType<PageReportModel.CustomReportItem>()
                                           .Where(item => !string.IsNullOrEmpty(item.Type) &&
                                                          item.Type.Split(',')[0].Trim().Split('.').Last() == "InputField")
                                           .ToList();
                // Each clash moves the name one step on. "Amount" becomes "Amount1", then
                // "Amount2", until no input field holds it.
                while (ExistsFieldName(allCustomItems, newFieldName))
                {   
                    newFieldName = Increment(newFieldName);
                }

                return newFieldName;

                // Bumps a trailing number or appends "1". "Field9" gives "Field10", "Field" gives
                // "Field1", and "F07" gives "F8", because int.Parse drops the leading zero.
                string Increment(string input)
                {
                    // The pattern only matches digits at the very end, so "A1B" gains a suffix and
                    // becomes "A1B1".
                    var match = new Regex(@"\d+$").Match(input);
                    if (match.Success)
                    {
                        int value = int.Parse(match.Value);
                        var without = input.Substring(0, input.Length - match.Value.Length);
                        return without + (++value).ToString();
                    }

                    return input + "1";
                }
            }

            // True when any input-field item already has this FieldName. Items with no FieldName
            // never count as a clash.
            bool ExistsFieldName(List<PageReportModel.CustomReportItem> items, string newFieldName)
            {
                return items.Any((c) =>
                {
                    var fieldName =
                        c.GetCustomPropertyAsString(
                            "FieldName");
                    // Compares ignoring case under the current culture, so "field1" clashes with
                    // "Field1".
                    return !string.IsNullOrEmpty(fieldName) && string.Equals(fieldName, newFieldName, StringComparison.CurrentCultureIgnoreCase);
                });
            }

            #endregion
        }
    }
}
