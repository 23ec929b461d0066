/*
 * Adds a report component to the designer host's container under a usable name, then renames any
 * groupings inside it whose names clash with groupings in other components of the same kind. The
 * starting name comes from the item's own name when it is a valid CLR identifier, from the report
 * title for a Report, or from a section's name. A custom report item gets a name built from its
 * short type name plus a counter, and takes its own path that ends in an early return. Every other
 * component is added under its starting name, or under one from the name creation service if that
 * name is taken. Grouping clashes are resolved per kind (chart, table, list, matrix, tablix,
 * banded list, calendar), and every rename is also applied to the item's expressions.
 */
using NameCreationHelper = GrapeCity.ActiveReports.Design.Win.Internal.NameCreationService2;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
    internal static partial class DesignerUtilities
    {
        /// <summary>
        /// Does nothing when either argument is null or the component already has a site, so
        /// calling this for a component that is already in a container leaves its name and
        /// groupings unchanged.
        /// </summary>
        public static void SiteReportComponent(this IDesignerHost designerHost, IComponent component)
        {
            if (designerHost == null || component == null)
            {
                return;
            }
            if (component.Site != null)
            {
                return;
            }

            // Names that are not valid identifiers are dropped here, which leaves reportItemName
            // null and lets later steps generate a name instead.
            string reportItemName = null;
            var reportItem = component as ReportItem;
            if (reportItem != null && IsValidCLRIdentifier(reportItem.Name))
            {
                reportItemName = reportItem.Name;
            }
            else if (component is Report)
            {
                // A Report always takes the localized report title, whatever its own name is.
                reportItemName = CommonResources.ReportTitle;
            }
            else if (component is ReportSection reportSectionItem && IsValidCLRIdentifier(reportSectionItem.Name))
            {
                reportItemName = reportSectionItem.Name;
            }

            // The name before any uniqueness renaming, passed to CopyItemResources together with
            // the final name.
            string oldName = reportItemName;

            // When the host offers no INameCreationService, a local NameCreationService2 instance
            // is used so name checks and generation still work.
            var nameCreationService = designerHost.GetService(typeof(INameCreationService)) as INameCreationService;
            if (nameCreationService == null)
            {
                nameCreationService = new NameCreationHelper();
            }

            if (component is CustomReportItem customItem)
            {
                // Reduces an assembly-qualified type to its bare class name, e.g. "A.B.InputField,
                // MyAssembly" becomes "A.B.InputField" after the comma cut and then "InputField"
                // after the last dot. A comma or dot at index 0 is not cut.
                var type = string.Empty;
                if (!string.IsNullOrEmpty(customItem.Type))
                {
                    type = customItem.Type;
                    var commaIndex = type.IndexOf(",");
                    if (commaIndex > 0)
                    {
                        type = type.Substring(0, commaIndex).Trim();
                    }

                    var lastPointIndex = type.LastIndexOf(".");
                    if (lastPointIndex > 0)
                    {
                        type = type.Substring(lastPointIndex + 1);
                    }
                }

                // With no usable name, the seed is the localized item name, else the DisplayName
                // custom property, else the short type, followed by the literal 1, e.g.
                // "InputField1".
                if (!IsValidCLRIdentifier(reportItemName) && type.Length > 0)
                {
                    var itemName = GetLocalizedItemName(type) ??
                                   customItem.CustomProperties.FirstOrDefault(x => x.Name == DisplayName)?.Value.ToString() ?? type;
                    reportItemName = $"{itemName}{1}";
                }

                // If there is still no name (no valid name and no type), this block is skipped and
                // the item falls through to the unnamed Add further down.
                if (!string.IsNullOrEmpty(reportItemName))
                {
                    // Collisions retry with the toolbox resource string (or the type) plus a
                    // counter starting at 1. Trace: "InputField1" taken gives "InputField1" again
                    // (gap becomes 2), then "InputField2", and so on until NameExists is false.
                    var itemName = ToolboxResources.ResourceManager.GetString(type) ?? type;
                    int gap = 1;
                    while (NameExists(nameCreationService, designerHost.Container, reportItemName, component))
                    {
                        reportItemName = $"{itemName}{gap++}";
                    }

                    // An InputField's FieldName is replaced with the value from GetNewFieldName
                    // when it has one, so a copied input field gets its own field name.
                    if (type == "InputField")
                    {
                        var fieldName = customItem.GetCustomPropertyAsString("FieldName");
                        if (!string.IsNullOrEmpty(fieldName))
                        {
                            var newFieldName = GetNewFieldName(designerHost, fieldName);
                            customItem.SetCustomProperty("FieldName", newFieldName);
                        }
                    }

                    SetUniqueDataElementName(customItem, designerHost.Container);

                    // Gathers the DataGroupings of every other banded list in the container. Each
                    // named grouping of this item that clashes gets a new name based on
                    // reportItemName, and its expressions are updated. Each grouping is then added
                    // to the list, so later groupings of the same item are also checked against
                    // it.
                    if (IsBandedList(customItem))
                    {
                        var groupings = designerHost.Container.Components
                        .OfType<CustomReportItem>()
                        .Where(w => w != customItem && IsBandedList(w))
                        .SelectMany(s => ((IScopeDefinition)s).ChildScopes.Cast<object>())
                        .Where(c => c is DataGrouping)
                        .Cast<DataGrouping>().ToList();

                        foreach (var customGrouping in ((IScopeDefinition)customItem).ChildScopes
                                     .Cast<object>()
                                     .Where(c => c is DataGrouping)
                                     .Cast<DataGrouping>()
                                     .Where(w => !string.IsNullOrEmpty(w.Grouping.Name)))
                        {
                            var groupName = customGrouping.Grouping.Name;
                            if (NameExists(groupings, groupName))
                            {
                                // The new name is built from the final item name, which is why
                                // renaming happens after the uniqueness loop above.
                                customGrouping.Grouping.Name = NameCreationHelper.CreateName(groupings, typeof(Group), reportItemName);
                                ChangeGroupingNameInExpressions(customItem, groupName, customGrouping.Grouping.Name);
                            }

                            groupings.Add(customGrouping);
                        }
                    }

                    // Same process as for banded lists, but it compares only against other
                    // calendars and builds names from reportItemName plus "_Detail".
                    if (IsCalendar(customItem))
                    {
                        var groupings = designerHost.Container.Components
                        .OfType<CustomReportItem>()
                        .Where(w => w != customItem && IsCalendar(w))
                        .SelectMany(s => ((IScopeDefinition)s).ChildScopes.Cast<object>())
                        .Where(c => c is DataGrouping)
                        .Cast<DataGrouping>().ToList();

                        foreach (var customGrouping in ((IScopeDefinition)customItem).ChildScopes
                                     .Cast<object>()
                                     .Where(c => c is DataGrouping)
                                     .Cast<DataGrouping>()
                                     .Where(w => !string.IsNullOrEmpty(w.Grouping.Name)))
                        {
                            var groupName = customGrouping.Grouping.Name;
                            if (NameExists(groupings, groupName))
                            {
                                customGrouping.Grouping.Name = NameCreationHelper.CreateName(groupings, typeof(Grouping), reportItemName + "_Detail");
                                ChangeGroupingNameInExpressions(customItem, groupName, customGrouping.Grouping.Name);
                            }

                            groupings.Add(customGrouping);
                        }
                    }

                    // The component is added only after its groupings are renamed, under the name
                    // settled above.
                    designerHost.Container.Add(component, reportItemName);

                    CopyItemResources(designerHost, component, oldName, reportItemName);

                    // Returning here means a named custom item skips the generic naming and the
                    // per-type grouping checks below.
                    return;
                }
            }

            // Generic path, and also the path for custom items left without a name. An existing
            // name is kept unless it is taken.
            if (!string.IsNullOrEmpty(reportItemName))
            {
                if (NameExists(nameCreationService, designerHost.Container, reportItemName, component))
                {
                    // On a clash the whole name is replaced by one the service generates from the
                    // component's type, not by adding a counter.
                    reportItemName = nameCreationService.CreateName(designerHost.Container, component.GetType());
                }

                // reportItem is null here for Report and ReportSection components.
                SetUniqueDataElementName(reportItem, designerHost.Container);

                designerHost.Container.Add(component, reportItemName);

                CopyItemResources(designerHost, component, oldName, reportItemName);
            }
            else
            {
                // With no starting name, the container is left to name the component.
                designerHost.Container.Add(component);
            }

            // Category and series groupings are checked separately, each only against groupings of
            // the same kind in other charts. New names are built from the chart's Name as it
            // stands after being added.
            if (component is Chart chartComponent)
            {
                var categoryGroupings = designerHost.Container.Components
                    .OfType<Chart>()
                    .Where(w => w != chartComponent)
                    .SelectMany(s => s.CategoryGroupings.Cast<CategoryGrouping>())
                    .ToList();

                var seriesGroupings = designerHost.Container.Components
                    .OfType<Chart>()
                    .Where(w => w != chartComponent)
                    .SelectMany(s => s.SeriesGroupings.Cast<SeriesGrouping>())
                    .ToList();

                // Only groupings with a non-empty name are checked, and each one is appended
                // afterwards so clashes inside this chart are also caught.
                foreach (var categoryGrouping in chartComponent.CategoryGroupings.Cast<CategoryGrouping>().Where(w => !string.IsNullOrEmpty(w.DynamicCategories.Grouping.Name)))
                {
                    var groupName = categoryGrouping.DynamicCategories.Grouping.Name;
                    // The grouping itself is passed along with the list and name.
                    if (NameExists(categoryGroupings, groupName, categoryGrouping))
                    {
                        categoryGrouping.DynamicCategories.Grouping.Name = NameCreationHelper.CreateName(categoryGroupings, typeof(CategoryGrouping), chartComponent.Name);
                        ChangeGroupingNameInExpressions(chartComponent, groupName, categoryGrouping.DynamicCategories.Grouping.Name);
                    }

                    categoryGroupings.Add(categoryGrouping);
                }

                // Same process as for categories, applied to dynamic series groupings.
                foreach (var seriesGrouping in chartComponent.SeriesGroupings.Cast<SeriesGrouping>().Where(w => !string.IsNullOrEmpty(w.DynamicSeries.Grouping.Name)))
                {
                    var groupName = seriesGrouping.DynamicSeries.Grouping.Name.ToString();
                    if (NameExists(seriesGroupings, groupName, seriesGrouping))
                    {
                        seriesGrouping.DynamicSeries.Grouping.Name = NameCreationHelper.CreateName(seriesGroupings, typeof(SeriesGrouping), chartComponent.Name);
                        ChangeGroupingNameInExpressions(chartComponent, groupName, seriesGrouping.DynamicSeries.Grouping.Name);
                    }

                    seriesGroupings.Add(seriesGrouping);
                }
            }

            // Table groups are checked first, then the table's details grouping, each against its
            // own kind from other tables.
            if (component is Table tableComponent)
            {
                var tableGroupings = designerHost.Container.Components
                    .OfType<Table>()
                    .Where(w => w != tableComponent)
                    .SelectMany(s => s.TableGroups.Cast<TableGroup>())
                    .ToList();

                foreach (var customGrouping in tableComponent.TableGroups.Cast<TableGroup>().Where(w => !string.IsNullOrEmpty(w.Grouping.Name)))
                {
                    var groupName = customGrouping.Grouping.Name;
                    if (NameExists(tableGroupings, groupName, customGrouping))
                    {
                        customGrouping.Grouping.Name = NameCreationHelper.CreateName(tableGroupings, typeof(TableGroup), tableComponent.Name);
                        ChangeGroupingNameInExpressions(tableComponent, groupName, customGrouping.Grouping.Name);
                    }

                    tableGroupings.Add(customGrouping);
                }

                // Tables without Details or without a details Grouping are left out of the
                // comparison list.
                var detailGroupings = designerHost.Container.Components
                    .OfType<Table>()
                    .Where(w => w != tableComponent && w.Details != null && w.Details.Grouping != null)
                    .Select(s => s.Details.Grouping)
                    .ToList();

                // The details grouping is renamed only when it exists, has a name and clashes. Its
                // new name is based on the table name plus "_Detail", and its expressions are
                // rewritten.
                if (tableComponent.Details != null && tableComponent.Details.Grouping != null && !string.IsNullOrEmpty(tableComponent.Details.Grouping.Name) && NameExists(detailGroupings, tableComponent.Details.Grouping.Name, tableComponent.Details))
                {
                    var groupName = tableComponent.Details.Grouping.Name;
                    tableComponent.Details.Grouping.Name = NameCreationHelper.CreateName(detailGroupings, typeof(Grouping), tableComponent.Name + "_Detail");
                    ChangeGroupingNameInExpressions(tableComponent, groupName, tableComponent.Details.Grouping.Name);
                }
            }

            // A list has one grouping. It is compared with the groupings of every other list, and
            // a clash is renamed from the list name plus "_Detail".
            if (component is List listComponent)
            {
                var detailGroupings = designerHost.Container.Components
                    .OfType<List>()
                    .Where(w => w != listComponent)
                    .Select(s => s.Grouping)
                    .ToList();

                // Unlike the table's details, listComponent.Grouping is read here without a null
                // check.
                if (!string.IsNullOrEmpty(listComponent.Grouping.Name) && NameExists(detailGroupings, listComponent.Grouping.Name, listComponent))
                {
                    var groupName = listComponent.Grouping.Name;
                    listComponent.Grouping.Name = NameCreationHelper.CreateName(detailGroupings, typeof(Grouping), listComponent.Name + "_Detail");
                    ChangeGroupingNameInExpressions(listComponent, groupName, listComponent.Grouping.Name);
                }
            }

            // Column and row groupings are handled like chart categories and series: each against
            // its own kind from other matrices, with new names based on the matrix name.
            if (component is Matrix matrixComponent)
            {
                var columnGroupings = designerHost.Container.Components
                    .OfType<Matrix>()
                    .Where(w => w != matrixComponent)
                    .SelectMany(s => s.ColumnGroupings.Cast<ColumnGrouping>())
                    .ToList();

                var rowGroupings = designerHost.Container.Components
                    .OfType<Matrix>()
                    .Where(w => w != matrixComponent)
                    .SelectMany(s => s.RowGroupings.Cast<RowGrouping>())
                    .ToList();

                foreach (var columnGrouping in matrixComponent.ColumnGroupings.Cast<ColumnGrouping>().Where(w => !string.IsNullOrEmpty(w.DynamicColumns.Grouping.Name)))
                {
                    var groupName = columnGrouping.DynamicColumns.Grouping.Name;
                    if (NameExists(columnGroupings, groupName, columnGrouping))
                    {
                        columnGrouping.DynamicColumns.Grouping.Name = NameCreationHelper.CreateName(columnGroupings, typeof(ColumnGrouping), matrixComponent.Name);
                        ChangeGroupingNameInExpressions(matrixComponent, groupName, columnGrouping.DynamicColumns.Grouping.Name);
                    }

                    columnGroupings.Add(columnGrouping);
                }

                // Row groupings get the same check as column groupings, in a separate list, so a
                // row group may share a name with a column group.
                foreach (var rowGrouping in matrixComponent.RowGroupings.Cast<RowGrouping>().Where(w => !string.IsNullOrEmpty(w.DynamicRows.Grouping.Name)))
                {
                    var groupName = rowGrouping.DynamicRows.Grouping.Name;
                    if (NameExists(rowGroupings, groupName, rowGrouping))
                    {
                        rowGrouping.DynamicRows.Grouping.Name = NameCreationHelper.CreateName(rowGroupings, typeof(RowGrouping), matrixComponent.Name);
                        ChangeGroupingNameInExpressions(matrixComponent, groupName, rowGrouping.DynamicRows.Grouping.Name);
                    }

                    rowGroupings.Add(rowGrouping);
                }
            }

            // For a tablix, the DataGrouping entries among ChildScopes are compared with those of
            // every other tablix. Clashes are renamed from the tablix name using the Group type.
            if (component is Tablix tablixComponent)
            {
                var groupings = designerHost.Container.Components
                    .OfType<Tablix>()
                    .Where(w => w != tablixComponent)
                    .SelectMany(s => s.ChildScopes.Cast<object>())
                    .Where(c => c is DataGrouping)
                    .Cast<DataGrouping>().ToList();

                foreach (var customGrouping in tablixComponent.ChildScopes
                             .Cast<object>()
                             .Where(c => c is DataGrouping)
                             .Cast<DataGrouping>()
                             .Where(w => !string.IsNullOrEmpty(w.Grouping.Name)))
                {
                    var groupName = customGrouping.Grouping.Name;
                    // This check uses the two-argument NameExists, without the grouping itself, as
                    // the banded list and calendar checks do.
                    if (NameExists(groupings, groupName))
                    {
                        customGrouping.Grouping.Name = NameCreationHelper.CreateName(groupings, typeof(Group), tablixComponent.Name);
                        ChangeGroupingNameInExpressions(tablixComponent, groupName, customGrouping.Grouping.Name);
                    }

                    groupings.Add(customGrouping);
                }
            }

        }
    }
}
