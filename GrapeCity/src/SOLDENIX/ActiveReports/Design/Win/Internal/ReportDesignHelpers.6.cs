/*
 * Sites a report component in a designer host and gives it a unique name and unique grouping
 * names. SiteReportComponent takes a base name from the component and makes it unique through the
 * host's INameCreationService, or NameCreationService2 when the host has none. It then adds the
 * component to host.Container and copies its resources under the final name. Custom report items
 * follow their own naming path and usually return early. For charts, tables, lists, matrices and
 * tablixes, the component is added first; grouping names that clash with groupings in other
 * components of the same type are then renamed. GetNewFieldName keeps InputField FieldName values
 * distinct by raising a numeric suffix.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal {
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.ComponentModel.Design.Serialization;
  using System.Linq;
  using System.Text.RegularExpressions;
  using GrapeCity.ActiveReports.Design.Resources;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rendering;
  using Group = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.Group;

  internal static partial class ReportDesignHelpers {
    /// <summary>
    /// Sites the report component to the designer's site.
    /// </summary>
    public static void SiteReportComponent(IDesignerHost host, IComponent component) {
      // Nothing happens without a host or component. A component that already has a site is also
      // left alone, so a repeated call does not add it to the container again.
      if (host == null) {
        return;
      }

      if (component == null) {
        return;
      }

      if (component.Site != null) {
        return;
      }

      // name stays null unless the component offers a valid identifier, is a Report, or the custom
      // item path below builds a candidate. A null or empty name sends the component to the
      // unnamed Container.Add.
      string name = null;

      var ri = component as ReportItem;
      if (ri != null && IsValidCLRIdentifier(ri.Name)) {
        name = ri.Name;
      } else if (component is Report) {
        name = CommonResources.ReportTitle;
      } else {
        var rpi = component as ReportSection;
        if (rpi != null && IsValidCLRIdentifier(rpi.Name)) {
          name = rpi.Name;
        }
      }

      // The name from before any uniquing is kept and passed to CopyItemResources together with
      // the final name.
      string baseComponentName = name;

      // If the host has no name service registered, a new NameCreationService2 is used for the
      // clash checks.
      var ncs = host.GetService(typeof(INameCreationService)) as INameCreationService ?? new NameCreationService2();

      //Getting name for custom item
      if (component is CustomReportItem customItem) {
        var existingType = string.Empty;
        //Getting custom item name
        if (!string.IsNullOrEmpty(customItem.Type)) {
          // Reduces an assembly-qualified type to its bare class name, for example
          // "A.B.InputField, Asm" becomes "A.B.InputField" and then "InputField". An empty Type
          // leaves existingType empty.
          existingType = customItem.Type;
          var index = existingType.IndexOf(",");
          // Leaving only class name
          if (index > 0) {
            existingType = existingType.Substring(0, index).Trim();
          }

          index = existingType.LastIndexOf(".");
          if (index > 0) {
            existingType = existingType.Substring(index + 1);
          }
        }

        // A candidate is built only when the item has no valid name of its own. It uses the
        // toolbox resource string for the type, else the DisplayName custom property, else the
        // bare type, then appends 1. For example, "InputField" with neither gives "InputField1".
        if (!IsValidCLRIdentifier(name) && existingType.Length > 0) {
          var toolTypeName = GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources.ResourceManager.GetString(existingType)
            ?? customItem.CustomProperties.FirstOrDefault(property => property.Name == "DisplayName")?.Value.ToString() ?? existingType;
          var baseName = toolTypeName;
          name = string.Format("{0}{1}", baseName, 1);
        }

        if (!string.IsNullOrEmpty(name)) {
          var index = 1;
          // Clashes are resolved from the bare type name plus a counter that starts at 1, not from
          // the display name. The first retry can repeat the rejected candidate, and the next pass
          // then moves past it.
          while (NameExists(ncs, host.Container, name, component)) {
            name = string.Format("{0}{1}", existingType, index++);
          }

          // Some custom item types (like InputField) need some extended Name parts used for specific property
          if (existingType == "InputField") {
            // get FieldName custom property from just added component and check if InputField with this FieldName exists.
            // if such InputField exists we should rename new FieldName by increment suffix in the customitem.
            string fn = customItem.GetCustomPropertyAsString("FieldName");
            // FieldName is made unique before the item is added to the container, so it is
            // compared only against InputFields already there.
            if (!string.IsNullOrEmpty(fn)) {
              var newFieldName = GetNewFieldName(host, fn);
              customItem.SetCustomProperty("FieldName", newFieldName);
            }
          }

          // Custom items get a unique data element name before any grouping checks.
          SetUniqueDataElementName(customItem, host.Container);
          if (IsBandedList(customItem)) {
            // Collects the DataGroupings of every other banded list. The new item's own groupings
            // are compared against these.
            var allDataGroupings = host.Container.Components
                                      .OfType<CustomReportItem>()
                                      .Where(item => item != customItem && IsBandedList(item))
                                      .SelectMany(item => ((IScopeDefinition)item).ChildScopes.Cast<object>())
                                      .Where(scope => scope is DataGrouping).Cast<DataGrouping>().ToList();
            // Each checked group is appended to the list, so later groups of this same item are
            // also compared with it. Groups with empty names are skipped.
            foreach(var group in ((IScopeDefinition)customItem).ChildScopes.Cast<object>().Where(scope => scope is DataGrouping).Cast<DataGrouping>().Where(dataGrouping => !string.IsNullOrEmpty(dataGrouping.Grouping.Name))) {
              var groupName = group.Grouping.Name;
              if (NameExists(allDataGroupings, groupName)) {
                // A clashing group is renamed with CreateName, using the item's final name as
                // base. The old and new names then go to ChangeGroupingNameInExpressions for this
                // item.
                group.Grouping.Name = NameCreationService2.CreateName(allDataGroupings, typeof(Group), name);
                ChangeGroupingNameInExpressions(customItem, groupName, group.Grouping.Name);
              }

              allDataGroupings.Add(group);
            }
          }

          // Calendars are checked only against other calendars. New names are built from the item
          // name plus "_Detail" and use Grouping rather than Group as the type.
          if (IsCalendar(customItem)) {
            var allDetailGroupings = host.Container.Components
              .OfType<CustomReportItem>()
              .Where(item => item != customItem && IsCalendar(item))
              .SelectMany(item => ((IScopeDefinition)item).ChildScopes.Cast<object>())
              .Where(scope => scope is DataGrouping).Cast<DataGrouping>().ToList();
            foreach(var group in ((IScopeDefinition)customItem).ChildScopes.Cast<object>().Where(scope => scope is DataGrouping).Cast<DataGrouping>().Where(dataGrouping => !string.IsNullOrEmpty(dataGrouping.Grouping.Name))) {
              var groupName = group.Grouping.Name;
              if (NameExists(allDetailGroupings, groupName)) {
                group.Grouping.Name = NameCreationService2.CreateName(allDetailGroupings, typeof(Grouping), name + "_Detail");
                ChangeGroupingNameInExpressions(customItem, groupName, group.Grouping.Name);
              }

              allDetailGroupings.Add(group);
            }
          }

          // A named custom item is added here and the method returns, so the type-specific
          // grouping checks below never run for it.
          host.Container.Add(component, name);
          // copy resources
          CopyItemResources(host, component, baseComponentName, name);
          return;
        }
      }

      //Getting name for chart, matrix, table, tablix
      if (!string.IsNullOrEmpty(name)) {
        // On a clash, the name is replaced by the naming service's own name for the component type
        // rather than being given a suffix.
        if (NameExists(ncs, host.Container, name, component)) {
          name = ncs.CreateName(host.Container, component.GetType());
        }

        // SetUniqueDataElementName receives the ReportItem cast, taken from the same component.
        SetUniqueDataElementName(ri, host.Container);
        host.Container.Add(component, name);
        // copy resources
        CopyItemResources(host, component, baseComponentName, name);
      } else {
        // Without a usable name, the component is added with no name and no resources are copied.
        host.Container.Add(component);
      }

      //Checking groupings' name for the new Chart component
      if (component is Chart chartComponent) {

        // These checks run after Add. The lists exclude the new chart, so its groupings are
        // compared with other charts' groupings and with its own groupings already checked.
        var allCategoryGroupings = host.Container.Components.OfType<Chart>()
                                     .Where(chart => !(chart == chartComponent))
                                     .SelectMany(chart => chart.CategoryGroupings.Cast<CategoryGrouping>()).ToList();
        var allSeriesGroupings = host.Container.Components.OfType<Chart>()
                                     .Where(chart => !(chart == chartComponent))
                                     .SelectMany(chart => chart.SeriesGroupings.Cast<SeriesGrouping>()).ToList();

        foreach (var categoryGrouping in chartComponent.CategoryGroupings.Cast<CategoryGrouping>().Where(category => !string.IsNullOrEmpty(category.DynamicCategories.Grouping.Name))) {

          var groupingName = categoryGrouping.DynamicCategories.Grouping.Name;

          if (NameExists(allCategoryGroupings, groupingName, categoryGrouping)) {
            // The replacement name is based on the chart's Name. Expressions in the chart are then
            // passed the old and new grouping names.
            categoryGrouping.DynamicCategories.Grouping.Name = NameCreationService2.CreateName(allCategoryGroupings,
              typeof(CategoryGrouping), chartComponent.Name);
            ChangeGroupingNameInExpressions(chartComponent, groupingName, categoryGrouping.DynamicCategories.Grouping.Name);
          }
          allCategoryGroupings.Add(categoryGrouping);
        }

        // Series groupings are handled in the same way as category groupings but against their own
        // list. A category name and a series name are therefore never compared with each other.
        foreach (var seriesGrouping in chartComponent.SeriesGroupings.Cast<SeriesGrouping>().Where(series => !string.IsNullOrEmpty(series.DynamicSeries.Grouping.Name))) {
          var groupingName = seriesGrouping.DynamicSeries.Grouping.Name.ToString();
          if (NameExists(allSeriesGroupings, groupingName, seriesGrouping)) {
            seriesGrouping.DynamicSeries.Grouping.Name = NameCreationService2.CreateName(allSeriesGroupings,
              typeof(SeriesGrouping), chartComponent.Name);
            ChangeGroupingNameInExpressions(chartComponent, groupingName, seriesGrouping.DynamicSeries.Grouping.Name);
          }
          allSeriesGroupings.Add(seriesGrouping);
        }
      }

      //Checking groupings' name for the new Table component

      if (component is Table tableComponent) {

        // Table groups are compared only with table groups of other tables, and each one checked
        // is appended so the table's later groups also see it.
        var allTableGroupings = host.Container.Components.OfType<Table>().Where(table => !(table == tableComponent))
                                  .SelectMany(table => table.TableGroups.Cast<TableGroup>()).ToList();
        foreach (var tableGroup in tableComponent.TableGroups.Cast<TableGroup>().Where(item => !string.IsNullOrEmpty(item.Grouping.Name))) {
          var groupingName = tableGroup.Grouping.Name;

          if (NameExists(allTableGroupings, groupingName, tableGroup)) {
            tableGroup.Grouping.Name = NameCreationService2.CreateName(allTableGroupings, typeof(TableGroup), tableComponent.Name);
            ChangeGroupingNameInExpressions(tableComponent, groupingName, tableGroup.Grouping.Name);
          }
          allTableGroupings.Add(tableGroup);
        }

        // Detail groupings form a separate list. Each table has at most one Details, so nothing is
        // appended after the check. A clash gets a name based on the table name plus "_Detail".
        var allTableDetailsGroupings = host.Container.Components.OfType<Table>().Where(table => table != tableComponent && table.Details != null && table.Details.Grouping != null)
                                  .Select(table => table.Details.Grouping).ToList();
        if (tableComponent.Details?.Grouping != null && !string.IsNullOrEmpty(tableComponent.Details.Grouping.Name)) {
          var groupingName = tableComponent.Details.Grouping.Name;

          if (NameExists(allTableDetailsGroupings, tableComponent.Details.Grouping.Name, tableComponent.Details)) {
            tableComponent.Details.Grouping.Name = NameCreationService2.CreateName(allTableDetailsGroupings, typeof(Grouping), tableComponent.Name + "_Detail");
            ChangeGroupingNameInExpressions(tableComponent, groupingName, tableComponent.Details.Grouping.Name);
          }
        }
      }

      //Checking Grouping name for the new List component 
      if (component is List listComponent) {
        // A List carries a single Grouping, so one comparison covers it. Renamed groupings take
        // the list name plus "_Detail" as base.
        var allGroupings = host.Container.Components.OfType<List>().Where(list => !(list == listComponent))
          .Select(list => list.Grouping).ToList();
        if (!string.IsNullOrEmpty(listComponent.Grouping.Name)) {
          var groupingName = listComponent.Grouping.Name;

          if (NameExists(allGroupings, listComponent.Grouping.Name, listComponent)) {
            listComponent.Grouping.Name = NameCreationService2.CreateName(allGroupings, typeof(Grouping), listComponent.Name + "_Detail");
            ChangeGroupingNameInExpressions(listComponent, groupingName, listComponent.Grouping.Name);
          }
        }
      }

      //Checking grouping's names for the new Matrix component

      if (component is Matrix matrixComponent) {

        // Column and row groupings are kept in separate lists, so a column grouping may share a
        // name with a row grouping of another matrix.
        var allColumnGroupings = host.Container.Components.OfType<Matrix>().Where(matrix => !(matrix == matrixComponent))
          .SelectMany(matrix => matrix.ColumnGroupings.Cast<ColumnGrouping>()).ToList();
        var allRowGroupings = host.Container.Components.OfType<Matrix>().Where(matrix => !(matrix == matrixComponent))
          .SelectMany(matrix => matrix.RowGroupings.Cast<RowGrouping>()).ToList();

        foreach (var columnGrouping in matrixComponent.ColumnGroupings.Cast<ColumnGrouping>().Where(column => !string.IsNullOrEmpty(column.DynamicColumns.Grouping.Name))) {

          var groupingName = columnGrouping.DynamicColumns.Grouping.Name;
          if (NameExists(allColumnGroupings, groupingName, columnGrouping)) {
            columnGrouping.DynamicColumns.Grouping.Name = NameCreationService2.CreateName(allColumnGroupings,
              typeof(ColumnGrouping), matrixComponent.Name);
            ChangeGroupingNameInExpressions(matrixComponent, groupingName, columnGrouping.DynamicColumns.Grouping.Name);
          }
          allColumnGroupings.Add(columnGrouping);
        }
        foreach (var rowGrouping in matrixComponent.RowGroupings.Cast<RowGrouping>().Where(row => !string.IsNullOrEmpty(row.DynamicRows.Grouping.Name))) {

          var groupingName = rowGrouping.DynamicRows.Grouping.Name;
          if (NameExists(allRowGroupings, groupingName, rowGrouping)) {
            rowGrouping.DynamicRows.Grouping.Name = NameCreationService2.CreateName(allRowGroupings,
              typeof(RowGrouping), matrixComponent.Name);
            ChangeGroupingNameInExpressions(matrixComponent, groupingName, rowGrouping.DynamicRows.Grouping.Name);
          }
          allRowGroupings.Add(rowGrouping);
        }
      }

      //Checking grouping names for the new Tablix component

      if (component is Tablix tablixComponent) {
        // Handles Tablix in the same way as banded lists: DataGrouping child scopes of other
        // tablixes are compared, and new names are based on the tablix name with type Group.
        var allTablixGroupings = host.Container.Components.OfType<Tablix>().Where(tablix => !(tablix == tablixComponent))
                                   .SelectMany(tablix => tablix.ChildScopes.Cast<object>())
                                   .Where(scope => scope is DataGrouping).Cast<DataGrouping>().ToList();
        foreach (var group in tablixComponent.ChildScopes.Cast<object>().Where(scope => scope is DataGrouping).Cast<DataGrouping>().Where(dataGrouping => !string.IsNullOrEmpty(dataGrouping.Grouping.Name))) {
          var groupName = group.Grouping.Name;
          if (NameExists(allTablixGroupings, groupName)) {
            group.Grouping.Name = NameCreationService2.CreateName(allTablixGroupings, typeof(Group), tablixComponent.Name);
            ChangeGroupingNameInExpressions(tablixComponent, groupName, group.Grouping.Name);
          }

          allTablixGroupings.Add(group);
        }
      }
    }

    /// <summary>
    /// Returns fieldName unchanged when no InputField already in the container uses it. Otherwise
    /// it keeps incrementing the trailing number until no match remains.
    /// </summary>
    private static string GetNewFieldName(IDesignerHost host, string fieldName) {
      string Increment(string name) {
        // Only the trailing run of digits counts: "Field9" becomes "Field10", "A1B" becomes
        // "A1B1", and "Name" becomes "Name1".
        var m = new Regex(@"\d+$").Match(name);
        if (m.Success) {
          // A digit run longer than the int range makes int.Parse throw an OverflowException.
          var number = int.Parse(m.Value);
          var baseName = name.Substring(0, name.Length - m.Value.Length);
          return baseName + (++number).ToString();
        }
        return name + "1";
      }

      // Uses the same reduction to a bare class name as SiteReportComponent, so "X.Y.InputField,
      // Asm" yields "InputField".
      string ShortTypeName(string type) {
        if (string.IsNullOrEmpty(type)) {
          return string.Empty;
        }
        var index = type.IndexOf(",");
        if (index > 0) {
          type = type.Substring(0, index).Trim();
        }
        index = type.LastIndexOf(".");
        return index > 0 ? type.Substring(index + 1) : type;
      }

      //Collecting all new item custom fields
      var inputFields = host.Container.Components.OfType<CustomReportItem>().Where(item => ShortTypeName(item.Type) == "InputField").ToList();

      string fn = fieldName;
      // Each step changes the candidate and is checked again against the same snapshot of
      // InputFields.
      while (ExistsFieldName(inputFields, fn)) {
        fn = Increment(fn);
      }

      return fn;
    }
  }
}
