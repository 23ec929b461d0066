/*
 * Generates and checks names for report items and groupings in the designer. New names are a
 * prefix plus a counter tried from 1 upward until no clash is found; clashes are detected ignoring
 * case against the sited components of the design container and, when a report definition was
 * given, against items in every section's body, page header and page footer. The search recurses
 * into nested containers, row and column groupings and banded lists, while grouping collections
 * are matched by grouping name. IsValidName and ValidateName allow only letters, digits,
 * underscores and spaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class NameCreationService2 : INameCreationService
    {
        /// <summary>
        /// Null when built with the parameterless constructor; then only the container is searched
        /// for clashes.
        /// </summary>
        private readonly PageReport _definition;

        /// <summary>
        /// Initializes a new instance of the <see cref="NameCreationService2"/> class.
        /// </summary>
        public NameCreationService2()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NameCreationService2"/> class.
        /// </summary>
        /// <param name="definition">Report definition.</param>
        public NameCreationService2(PageReport definition)
        {
            _definition = definition;
        }

        /// <summary>
        /// Creates a new name for an item in the specified container.
        /// Uses the resource file ToolboxResources to select proper names for report items.
        /// </summary>
        /// <param name="container">Container for the item.</param>
        /// <param name="dataType">The type of item the name is used for.</param>
        /// <returns>Name of the item.</returns>
        public string CreateName(IContainer container, Type dataType)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }

            string preprefix = dataType.Name;
            // The prefix is the toolbox resource string for the type name, or the type name itself
            // when there is none. With prefix TextBox and existing names textbox1 and TextBox2,
            // the loop rejects TextBox1 and TextBox2, since case is ignored, and returns TextBox3.
            string prefix = ToolboxResources.ResourceManager.GetString(preprefix) ?? preprefix;
            int i = 1;
            bool nameExists;
            string name;
            do
            {
                name = string.Format("{0}{1}", prefix, i++);
                // Passing null as component means no item is excluded from the check.
                nameExists = CheckNameExists(container, name, null);
            } while (nameExists);

            return name;
        }

        /// <summary>
        /// Creates a new name for an item in the specified container.
        /// </summary>
        /// <param name="groupingCollection">Grouping collection for the item.</param>
        /// <param name="dataType">The type of item the name is used for.</param>
        /// <param name="prefix">The name prefix.</param>
        /// <returns>Name of the item.</returns>
        public static string CreateName(IList groupingCollection, Type dataType, string prefix)
        {
            if (groupingCollection == null)
            {
                throw new ArgumentNullException("groupingCollection");
            }

            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }

            if (prefix == null)
            {
                throw new ArgumentNullException("prefix");
            }

            // Every occurrence of "ing" is removed from the type name; for example type Grouping
            // with prefix Table1 gives Table1_Group1, or Table1_Group2 if that already exists.
            var typeName = dataType.Name.Replace("ing", "");

            int i = 1;
            bool nameExists;
            string name;
            do
            {
                name = string.Format("{0}_{1}{2}", prefix, typeName, i++);
                nameExists = CheckNameExists(groupingCollection, name, null);
            } while (nameExists);

            return name;
        }

        internal bool CheckNameExists(IContainer container, string name, IComponent component)
        {
            // A given component is not compared against itself in the report search, so an item
            // keeping its own name does not clash; the container check has no such exclusion.
            return NameExists(container, name) || NameExists(_definition, name, component);
        }

        internal static bool CheckNameExists(IEnumerable groupingCollection, string name, IComponent component)
        {
            return NameExists(groupingCollection, name, component);
        }

        public bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            else
            {
                // Letters, digits, underscores and spaces pass; any other character fails. For
                // example "Text Box_1" is valid and "Text-Box" is not.
                for (int i = 0; i < name.Length; i++)
                {
                    if (!char.IsLetterOrDigit(name, i) && name[i] != '_')
                    {
                        if (name[i] != ' ')
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A null or empty name gets its own message; other invalid names throw with the name in
        /// the message.
        /// </summary>
        public void ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, "name");
            }

            if (!IsValidName(name))
            {
                throw new ArgumentException(string.Format(CommonResources.ErrorInvalidComponentItemName, name));
            }
        }

        public static bool NameExists(IContainer container, string name)
        {
            if (container == null || name == null)
            {
                return false;
            }

            ComponentCollection components = container.Components;
            if (components == null)
            {
                return false;
            }

            // Only sited components count, compared by site name ignoring case.
            int componentCount = components.Count;
            for (int i = 0; i < componentCount; i++)
            {
                ISite site = components[i].Site;
                if (site != null && string.Equals(site.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool NameExists(PageReport definition, string name, IComponent component)
        {
            // No definition or no report means no clash.
            if (definition?.Report == null)
            {
                return false;
            }

            // A section clashes if the name is found in its body, page header or page footer; the
            // first matching section ends the search.
            return definition.Report.ReportSections.Any(section =>
                (NameExists(section.Body, name, component) ||
                NameExists(section.Page.PageHeader, name, component)) ||
                NameExists(section.Page.PageFooter, name, component)
        );
        }

        private static bool NameExists(IReportComponentContainer bands, string name, IComponent component)
        {
            // A null container, which is what the as-casts below yield for items that are not
            // containers, counts as no clash.
            return bands != null && NameExists(bands.Components, name, component);
        }

        private static bool NameExists(IEnumerable items, string name, IComponent component)
        {
            // Typed grouping collections are matched by grouping name only; the excluded component
            // plays no part for them.
            if (items is IEnumerable<CategoryGrouping>)
            {
                return (items as IEnumerable<CategoryGrouping>).Any(item =>
                    string.Equals(item.DynamicCategories.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }

            if (items is IEnumerable<SeriesGrouping>)
            {
                return (items as IEnumerable<SeriesGrouping>).Any(item =>
                    string.Equals(item.DynamicSeries.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }

            if (items is IEnumerable<TableGroup>)
            {
                return (items as IEnumerable<TableGroup>).Any(item =>
                    string.Equals(item.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }

            if (items is IEnumerable<ColumnGrouping>)
            {
                return (items as IEnumerable<ColumnGrouping>).Any(item =>
                    string.Equals(item.DynamicColumns.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }

            if (items is IEnumerable<RowGrouping>)
            {
                return (items as IEnumerable<RowGrouping>).Any(item =>
                    string.Equals(item.DynamicRows.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }

            if (items is IEnumerable<DataGrouping>)
            {
                return (items as IEnumerable<DataGrouping>).Any(item =>
                        string.Equals(item.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }

            if (items is IEnumerable<Grouping>)
            {
                return (items as IEnumerable<Grouping>).Any(item =>
                        string.Equals(item.Name, name, StringComparison.InvariantCultureIgnoreCase));
            }

            // Any other sequence must hold only IReportComponent items, since foreach casts each
            // one. An item clashes by its own name unless it is the excluded component, and its
            // children are searched recursively.
            foreach (IReportComponent item in items)
            {
                var reportItem = item as ReportItem;
                if (reportItem != null && !ReferenceEquals(reportItem, component))
                {
                    if (string.Equals(reportItem.Name, name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                if (NameExists((item as IReportComponentContainer), name, component))
                {
                    return true;
                }

                // Row and column groupings keep their items in DynamicRows and DynamicColumns,
                // which are searched as containers.
                if (item is RowGrouping && NameExists((item as RowGrouping).DynamicRows as IReportComponentContainer, name, component))
                {
                    return true;
                }

                if (item is ColumnGrouping && NameExists((item as ColumnGrouping).DynamicColumns as IReportComponentContainer, name, component))
                {
                    return true;
                }

                var customReportItem = item as CustomReportItem;
                // Banded lists are custom report items whose type is matched ignoring case; their
                // items and group names are read through BandedListComponent.
                if (customReportItem != null && string.Equals(customReportItem.Type, "BandedList", StringComparison.InvariantCultureIgnoreCase))
                {
                    // virtual element, check only in items which just added
                    if (customReportItem.Site == null &&
                        NameExists(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListComponent.GetReportItems(customReportItem), name, component))
                    {
                        return true;
                    }

                    // check group names
                    if (!ReferenceEquals(customReportItem, component) &&
                        GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListComponent.GetGroupNames(customReportItem).Contains(name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
