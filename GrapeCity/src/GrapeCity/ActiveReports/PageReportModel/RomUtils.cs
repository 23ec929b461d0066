using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Static helpers over the page report object model: layout sorting, walking up the parent
	/// chain, target device lookup, recursive item search and per-language property values.
	/// </summary>
	public static class RomUtils
	{
		/// <summary>
		/// Turns a stored localized string back into a typed property value.
		/// </summary>
		public delegate T FromStringConverter<T>(string stringValue);

		#region Implementation

		/// <summary>
		/// Sorts report items by layout order
		/// </summary>
		static internal void SortReportItems(ReportItemCollectionEventHandler itemAddedHandler, ref ReportItemCollection reportItems, ref bool sorted)
		{
			// The flag is shared with the caller, so once set, later calls return at once and the
			// sort runs only once until the caller clears it.
			if (sorted)
			{
				return;
			}
			sorted = true;

			//sort report items
			ReportItemCollection newCollection = new ReportItemCollection(reportItems);
			// Sorting works on a copy; the caller's collection is replaced rather than reordered
			// in place.
			newCollection.Sort(ReportItemPositionComparer.Instance);

			//replace the old collection in the report section
			reportItems.ItemAdded -= itemAddedHandler; //also replace the event handler
			reportItems = newCollection;
			reportItems.ItemAdded += itemAddedHandler;
		}

		/// <summary>
		/// Gets the report that contains the given component.
		/// </summary>
		public static Report GetReportFrodalteVik(this IReportComponent component)
		{
			// Walks the Parent chain; returns null when the chain ends without a Report, including
			// for a null component.
			while (component != null && !(component is Report))
			{
				component = component.Parent;
			}
			return component as Report;
		}

		/// <summary>
		/// Gets the report section that contains the given component.
		/// </summary>
		public static ReportSection GetReportSectionFrodalteVik(this IReportComponent component)
		{
			while (component != null && !(component is ReportSection))
			{
				component = component.Parent;
			}
			return component as ReportSection;
		}

		/// <summary>
		/// Gets the target device of the layer the report item belongs to.
		/// When the item refers to no declared layer, the target device of the default layer is returned.
		/// </summary>
		public static TargetDeviceKind GetTargetDevice(ReportItem reportItem)
		{
			// Regarless of the global target device set by user in the run time properties,
			// content placeholders nested in Headers and Footers must be propagated when the page (header or footer) gets rendered..
			if (reportItem is FixedPage || reportItem.IsContentPlaceHolder())
				return TargetDeviceKind.All;

			// Items not yet attached to a report can only be resolved for the "default" layer; any
			// other layer name throws.
			var report = reportItem.GetReportFrodalteVik();
			if (report == null)
			{
				if (string.Equals(reportItem.LayerName, "default", StringComparison.InvariantCultureIgnoreCase))
					return TargetDeviceKind.All;

				throw new ArgumentException("Failed to obtain report");
			}
			var layers = report.Layers;
			if (layers == null)
				throw new ArgumentNullException("report.Layers");

			// Layer names match ignoring case; the first match wins if names repeat.
			foreach (var matchedLayer in layers.Where(layer => string.Equals(layer.Name, reportItem.LayerName, StringComparison.InvariantCultureIgnoreCase)))
				return (TargetDeviceKind)matchedLayer.TargetDevice;

			//when there is no matched layer, the item will be rendererd in default layer
			return (TargetDeviceKind)layers.DefaultLayer.TargetDevice;
		}

		/// <summary>
		/// Gets all contained report items recursively.
		/// </summary>
		/// <param name="components">Components to start the recursive search from</param>
		internal static System.Collections.IEnumerable GetReportItemsFromScopeRecursively(System.Collections.IEnumerable components)
		{
			// Walks containers with an explicit stack instead of recursion, so deep nesting does
			// not grow the call stack. Output order is not layout order.
			ArrayList reportItems = new ArrayList();
			Stack componentsToProcess = new Stack();

			//start processing top level components
			foreach (IReportComponent component in components)
			{
				//is this the end of recursion?
				if (!RepresentsScope(component) && component is IReportComponentContainer)
				{
					componentsToProcess.Push(component);
				}
				else if (component is ReportItem)
				{
					reportItems.Add(component);
				}
			}

			//process successive container members
			while (componentsToProcess.Count > 0)
			{
				// Only containers that are not scopes are ever pushed, so this cast holds.
				IReportComponentContainer container = (IReportComponentContainer)componentsToProcess.Pop();

				//the current container is a report item itself
				if (container is ReportItem)
				{
					reportItems.Add(container);
				}

				//process members of the container
				foreach (IReportComponent component in container.Components)
				{
					//is this the end of recursion?
					if (!RepresentsScope(component) && component is IReportComponentContainer)
					{
						componentsToProcess.Push(component);
					}
					else if (component is ReportItem) //do not process embedded scopes
					{
						reportItems.Add(component);
					}
				}
			}

			return reportItems;
		}

		private static bool RepresentsScope(IReportComponent component)
		{
			return (component is IScopeDefinition);
		}

		internal static IReportComponent GetParentSection(IReportComponent reportComponent)
		{
			// Returns the nearest enclosing page header/footer or body, or null when there is
			// none.
			while (reportComponent != null && !(reportComponent is PageHeaderFooter || reportComponent is Body))
			{
				reportComponent = reportComponent.Parent;
			}

			return reportComponent;
		}

		/// <summary>
		/// Gets a report item that is nested in a container and is named 'soughtReportItemName'
		/// </summary>
		public static ReportItem FindReportItemRecursively(System.Collections.IEnumerable components,
			string soughtReportItemName)
		{
			// Depth-first search; a matching item is returned before its own children are
			// searched. Names compare ignoring case with the invariant culture, and null means no
			// match anywhere.
			foreach (IReportComponent component in components)
			{
				ReportItem reportItem = component as ReportItem;
				if (reportItem != null)
				{
					if (String.Compare(reportItem.Name, soughtReportItemName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						return reportItem;
					}
				}

				IReportComponentContainer componentContainer = component as IReportComponentContainer;
				if (componentContainer == null)
				{
					continue;
				}

				reportItem = FindReportItemRecursively(componentContainer.Components, soughtReportItemName);

				if (reportItem != null)
				{
					return reportItem;
				}
			}

			return null;
		}
		#endregion

		public static T GetLocalizedValue<T>(ReportItem reportItem, string propertyName, T defaultValue, FromStringConverter<T> converter)
		{
			// Resource keys have the form "ItemName.Property", for example "TextBox1.Value".
			return GetLocalizedValue(GetReportFrodalteVik(reportItem), string.Format("{0}.{1}", reportItem.Name, propertyName), defaultValue, converter);
		}


		public static bool SetLocalizedValue(ReportItem reportItem, string propertyName, object value)
		{
			return SetLocalizedValue(GetReportFrodalteVik(reportItem), string.Format("{0}.{1}", reportItem.Name, propertyName), value);
		}

		/// <summary>
		/// Obtains a report item's property overriden value that matches the current report language.
		/// 
		/// Localization element consists of a collection of language-specific elements, and each 
		/// of the elements consists of a collection of representing a ReportItem. Since the specification
		/// says a report item's property name can appear multiple times in the element.
		/// 
		/// So there will be multiple occurrence of the same property anme.
		/// </summary>
		public static T GetLocalizedValue<T>(Report report, string propertyName, T defaultValue, FromStringConverter<T> converter)
		{
			// Without a report or a current language there is nothing to look up, so the caller's
			// default is returned unchanged.
			if (report == null || report.Language.IsNullOrEmpty())
				return defaultValue;

			// A missing key (null) falls back to the default; an empty string is still passed to
			// the converter.
			string propertyValue = report.LocalizationResources[(string)report.Language].GetResourceValue(propertyName);

			if (propertyValue != null)
				return converter(propertyValue);

			return defaultValue;
		}

		/// <summary>
		/// Obtains a report item's property overriden value that matches the current report language.
		/// 
		/// </summary>
		public static bool SetLocalizedValue(Report report, string propertyName, object value)
		{
			// Returns false when nothing was stored because there is no report or no language set;
			// value must not be null, since ToString is called on it.
			if (report == null || report.Language.IsNullOrEmpty())
				return false;

			report.LocalizationResources[(string)report.Language].AddResourceValue(propertyName, value.ToString());
			return true;
		}

		public static string GetPropertyValue(this LocalizationResource resources, ReportItem item, string propertyName)
		{
			return resources.GetResourceValue($"{item.Name}.{propertyName}");
		}

		/// <summary>
		/// Obtains all localized values for the given report item property, in each language supported by the report.
		/// </summary>
		public static T[] GetAllLocalizedValues<T>(ReportItem reportItem, string propertyName, FromStringConverter<T> converter)
		{
			var report = GetReportFrodalteVik(reportItem);

			// Languages that have no value for the property are skipped, so the result can be
			// shorter than the language count.
			if (report == null || report.LocalizationResources.Count == 0)
				return Array.Empty<T>();

			var values = new List<T>(report.LocalizationResources.Count);
			var name = $"{reportItem.Name}.{propertyName}";
			foreach (var langResources in report.LocalizationResources)
			{
				string propertyValue = langResources.Value.GetResourceValue(name);
				if (propertyValue != null)
				{
					values.Add(converter(propertyValue));
				}
			}
			return values.ToArray();
		}

		/// <summary>
		/// Finds localized elements and clones to a new collection from source report. Returns null if there are no localized elements found.
		/// </summary>
		/// <param name="parentReportItem">A report item to find localized elements for. Can be a container.</param>
		/// <param name="report">The report which contains the reportItem with all its localized elements.</param>
		/// <returns>A new collection of localized elements of the reportItem. Or null if no localized elements found.</returns>
		internal static LocalizationResourceCollection FindLocalizedProperties(ReportItem parentReportItem, Report report)
		{
			// Returns null only when the report has no localization at all; otherwise it returns a
			// collection, which may be empty.
			if (report == null || report.LocalizationResources.Count == 0)
				return null;

			var collection = new LocalizationResourceCollection();

			IList<string> resourceNames = GetAllContainedReportItemProperties(parentReportItem);

			if (resourceNames.Count > 0)
			{
				foreach (var langResources in report.LocalizationResources)
				{
					foreach (string name in resourceNames)
					{
						string value = langResources.Value.GetResourceValue(name);
						// Empty values are not copied, unlike the lookups above, which treat an
						// empty string as a value.
						if (!string.IsNullOrEmpty(value))
						{
							collection[langResources.Key].AddResourceValue(name, value);
						}
					}
				}
			}

			return collection;
		}

		/// <summary>
		/// Collects the resource keys of the item and every item nested in it, including items
		/// inside grouping cells of custom data regions.
		/// </summary>
		private static IList<string> GetAllContainedReportItemProperties(ReportItem reportItem)
		{
			List<string> resourceNames = new List<string>();


			if (reportItem is IReportComponentContainer)
			{
				Stack<IReportComponentContainer> containers = new Stack<IReportComponentContainer>();
				containers.Push((IReportComponentContainer)reportItem);

				while (containers.Count > 0)
				{
					var container = containers.Pop();
					if (container is ReportItem item)
						AddResourceNames(item, resourceNames);

					ProcessCustomItem(container, containers, resourceNames);
					foreach (IReportComponent child in container.Components)
					{
						ProcessItem(child, containers, resourceNames);
						ProcessCustomItem(child, containers, resourceNames);
					}
				}
			}
			else
			{
				AddResourceNames(reportItem, resourceNames);
			}

			return resourceNames;
		}

		private static void ProcessCustomItem(IReportComponent child, Stack<IReportComponentContainer> containers, IList<string> resourceNames)
		{
			// Only custom items acting as data regions keep report items inside their row and
			// column groupings.
			if (!(child is CustomReportItem cri && cri.IsDataRegion))
				return;
			foreach (var item in cri.CustomData.DataRowGroupings.SelectMany(group => group.ReportItems) )
				ProcessItem(item, containers, resourceNames);
			foreach (var item in cri.CustomData.DataColumnGroupings.SelectMany(group => group.ReportItems))
				ProcessItem(item, containers, resourceNames);
		}

		private static void ProcessItem(IReportComponent item, Stack<IReportComponentContainer> containers, IList<string> resourceNames)
		{
			if (item is IReportComponentContainer container)
				containers.Push(container);

			if (item is ReportItem ri)
				AddResourceNames(ri, resourceNames);
		}

		/// <summary>
		/// Only text items and images carry localizable properties; other item types add nothing.
		/// </summary>
		private static void AddResourceNames(ReportItem reportItem, IList<string> resourceNames)
		{
			if (reportItem is TextItem)
			{
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "Value"));
			}
			else if (reportItem is Image)
			{
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "Value"));
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "Source"));
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "MIMEType"));
			}
		}

		public static bool IsContentPlaceHolder(this ReportItem reportItem)
		{
			return reportItem is CustomReportItem cri && cri.Type == "ContentPlaceHolder";
		}
	}
}
