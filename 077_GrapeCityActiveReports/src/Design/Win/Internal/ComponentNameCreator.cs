/*
 * Generates unique default names for designer components and chart groupings, and checks names for
 * clashes and allowed characters. Both CreateName overloads build a base text, append a counter
 * starting at 1, and keep incrementing while CheckNameExists reports a clash. Clash checks ignore
 * case and run through the NameExists overloads. The container check looks at the site names of
 * its components. When a report definition was supplied, the check also covers every report item
 * in each section's body, page header and page footer, descending into nested containers, row and
 * column groupings and banded lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ComponentNameCreator : INameCreationService
	{
		/// <summary>
		/// Optional; when null, the instance checks see only the container's sited components.
		/// </summary>
		private readonly PageReport _definition;

		public ComponentNameCreator()
		{
		}

		public ComponentNameCreator(PageReport definition)
		{
			_definition = definition;
		}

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
			string text = dataType.Name;
			// A toolbox resource keyed by the type name supplies the display text; when there is
			// no such resource, the raw type name is used.
			text = ToolboxResources.ResourceManager.GetString(text) ?? text;
			int num = 1;
			string result;
			// Example: with base text Chart and with Chart1 and chart2 already taken, the loop
			// tries Chart1 and Chart2, then returns Chart3, because the match ignores case. The
			// checked increment throws OverflowException instead of wrapping past int.MaxValue.
			do
			{
				result = $"{text}{num}";
				num = checked(num + 1);
			}
			while (CheckNameExists(container, result, null));
			return result;
		}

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
			// Every "ing" is removed from the type name, so SeriesGrouping with prefix Chart1
			// yields Chart1_SeriesGroup1, then Chart1_SeriesGroup2 and so on.
			string text = dataType.Name.Replace("ing", "");
			int num = 1;
			string result;
			do
			{
				result = $"{prefix}_{text}{num}";
				num = checked(num + 1);
			}
			while (CheckNameExists(groupingCollection, result, null));
			return result;
		}

		/// <summary>
		/// Callers passing null as item exclude nothing, so any existing holder of the name counts
		/// as a clash.
		/// </summary>
		internal bool CheckNameExists(IContainer container, string name, IComponent item)
		{
			return NameExists(container, name) || NameExists(_definition, name, item);
		}

		internal static bool CheckNameExists(IEnumerable groupingCollection, string name, IComponent item)
		{
			return NameExists(groupingCollection, name, item);
		}

		public bool IsValidName(string name)
		{
			// Only letters, digits, underscores and spaces are allowed; null or empty is invalid.
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			for (int i = 0; i < name.Length; i++)
			{
				if (!char.IsLetterOrDigit(name, i) && name[i] != '_' && name[i] != ' ')
				{
					return false;
				}
			}
			return true;
		}

		public void ValidateName(string name)
		{
			// An empty name gets its own message before the character check runs.
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, "name");
			}
			if (!IsValidName(name))
			{
				throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidComponentItemName, name));
			}
		}

		public static bool NameExists(IContainer container, string name)
		{
			// A null container or name never matches.
			if (container == null || name == null)
			{
				return false;
			}
			ComponentCollection components = container.Components;
			if (components == null)
			{
				return false;
			}
			int count = components.Count;
			for (int i = 0; i < count; i++)
			{
				// Unsited components have no name and are skipped.
				ISite site = components[i].Site;
				if (site != null && string.Equals(site.Name, name, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public static bool NameExists(PageReport definition, string name, IComponent item)
		{
			if (definition?.Report == null)
			{
				return false;
			}
			// Any stops at the first section whose body, page header or page footer holds the
			// name.
			return definition.Report.ReportSections.Any((ReportSection section) => NameExists(section.Body, name, item) || NameExists(section.Page.PageHeader, name, item) || NameExists(section.Page.PageFooter, name, item));
		}

		private static bool NameExists(IReportComponentContainer container, string name, IComponent item)
		{
			if (container != null)
			{
				return NameExists(container.Components, name, item);
			}
			return false;
		}

		private static bool NameExists(IEnumerable container, string name, IComponent item)
		{
			// Grouping collections are matched by element type before the general walk, and the
			// first type test that succeeds decides. These checks compare only group names and do
			// not consult item.
			if (container is IEnumerable<CategoryGrouping> source)
			{
				return source.Any((CategoryGrouping a) => string.Equals(a.DynamicCategories.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
			}
			if (container is IEnumerable<SeriesGrouping> source2)
			{
				return source2.Any((SeriesGrouping a) => string.Equals(a.DynamicSeries.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
			}
			if (container is IEnumerable<TableGroup> source3)
			{
				return source3.Any((TableGroup a) => string.Equals(a.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
			}
			if (container is IEnumerable<ColumnGrouping> source4)
			{
				return source4.Any((ColumnGrouping a) => string.Equals(a.DynamicColumns.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
			}
			if (container is IEnumerable<RowGrouping> source5)
			{
				return source5.Any((RowGrouping a) => string.Equals(a.DynamicRows.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
			}
			if (container is IEnumerable<DataGrouping> source6)
			{
				return source6.Any((DataGrouping a) => string.Equals(a.Grouping.Name, name, StringComparison.InvariantCultureIgnoreCase));
			}
			if (container is IEnumerable<Grouping> source7)
			{
				return source7.Any((Grouping a) => string.Equals(a.Name, name, StringComparison.InvariantCultureIgnoreCase));
			}
			// The loop casts each element to IReportComponent, so an element of another type
			// throws InvalidCastException.
			foreach (IReportComponent item2 in container)
			{
				// Reference inequality with item lets a component keep its own name when it is
				// checked against itself.
				if (item2 is ReportItem reportItem && !ReferenceEquals(reportItem, item) && string.Equals(reportItem.Name, name, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
				if (NameExists(item2 as IReportComponentContainer, name, item))
				{
					return true;
				}
				if (item2 is RowGrouping && NameExists((IReportComponentContainer)(item2 as RowGrouping).DynamicRows, name, item))
				{
					return true;
				}
				if (item2 is ColumnGrouping && NameExists((IReportComponentContainer)(item2 as ColumnGrouping).DynamicColumns, name, item))
				{
					return true;
				}
				// An unsited banded list has its inner report items searched directly. Whether
				// sited or not, its group names count unless the list is item itself.
				if (item2 is CustomReportItem customReportItem && string.Equals(customReportItem.Type, "BandedList", StringComparison.InvariantCultureIgnoreCase))
				{
					if ((customReportItem.Site == null && NameExists((IEnumerable)BandedListComponent.GetReportItems(customReportItem), name, item)) || (!ReferenceEquals(customReportItem, item) && BandedListComponent.GetGroupNames(customReportItem).Contains(name)))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
