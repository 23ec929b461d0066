using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Provides helper static methods for objects in the <see cref="GrapeCity.ActiveReports.PageReportModel"/> namespace.
	/// </summary>
	public static class RomUtils
	{
		/// <summary>
		/// Sorts the reportItems collection in the order shapes go.
		/// </summary>
		/// <remarks>
		/// This ensures that the items don't need to be manually sorted.
		/// </remarks>
		internal static void SortReportItems(ReportItemCollectionEventHandler itemAddedHandler, ref ReportItemCollection reportItems, ref bool sorted)
		{
			// Runs only once per flag; the caller must reset the flag to false for sorting to
			// happen again.
			if (sorted)
				return;
			sorted = true;
			var sortedReportItems = new ReportItemCollection(reportItems);
			sortedReportItems.Sort(ReportItemComparer.Instance);
			// The handler moves from the old collection to the new sorted one, so it stays
			// attached to exactly one collection and add events are not lost or raised twice.
			reportItems.ItemAdded -= itemAddedHandler;
			reportItems = sortedReportItems;
			reportItems.ItemAdded += itemAddedHandler;
		}

		/// <summary>
		/// Returns the report containing the specified report component.
		/// </summary>
		/// <param name="component">Component to find the report for.</param>
		/// <returns>Report containing the specified component or <paramref name="component"/> itself.</returns>
		public static Report GetReportFrodalteVik(this IReportComponent component)
		{
			// Walks up the Parent chain and returns null if no Report ancestor is found.
			while (component != null && !(component is Report))
				component = component.Parent;
			return component as Report;
		}

		/// <summary>
		/// Returns the report section containing the specified report component.
		/// </summary>
		/// <param name="component">Component to find the report section for.</param>
		/// <returns>
		/// Report section containing the specified component,
		/// the specified component itself (if it a report section)
		/// or <see langword="null"/> (if there is no report section).
		/// </returns>
		public static ReportSection GetReportSectionFrodalteVik(this IReportComponent component)
		{
			while (component != null && !(component is ReportSection))
				component = component.Parent;
			return component as ReportSection;
		}

		/// <summary>
		/// Retrieves the target device(s) to which the specified report item applies.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <returns>A <see cref="TargetDeviceKind"/>, indicating the device(s) to which the report item applies.</returns>
		public static TargetDeviceKind GetTargetDevice(ReportItem reportItem)
		{
			// Fixed pages and content placeholders apply to every device, whatever their layer is.
			if (reportItem is FixedPage || IsContentPlaceHolder(reportItem))
				return TargetDeviceKind.All;
			var report = GetReportFrodalteVik(reportItem);
			if (report == null)
			{
				// A detached item on the "default" layer (letter case ignored) is treated as all
				// devices; any other layer needs a report.
				if (string.Equals(reportItem.LayerName, "default", StringComparison.InvariantCultureIgnoreCase))
					return TargetDeviceKind.All;
				throw new ArgumentException("Failed to obtain report");
			}
			var layers = report.Layers;
			if (layers == null)
				throw new ArgumentNullException("report.Layers");
			// Returns the first layer whose name matches, ignoring letter case; when none matches,
			// the default layer's device is used.
			foreach (var layer in layers.Where(layer => string.Equals(layer.Name, reportItem.LayerName, StringComparison.InvariantCultureIgnoreCase)))
				return (TargetDeviceKind)layer.TargetDevice;
			return (TargetDeviceKind)layers.DefaultLayer.TargetDevice;
		}

		/// <summary>
		/// Walks containers depth-first with a stack, but does not descend into items that define
		/// their own scope; those are returned as they are, without their children.
		/// </summary>
		internal static IEnumerable GetReportItemsFromScopeRecursively(IEnumerable components)
		{
			var returnValue = new ArrayList();
			var containers = new Stack();

			foreach (IReportComponent component in components)
			{
				if (!RepresentsScope(component) && component is IReportComponentContainer)
				{
					containers.Push(component);
				}
				else if (component is ReportItem)
				{
					returnValue.Add(component);
				}
			}

			while (containers.Count > 0)
			{
				IReportComponentContainer container = (IReportComponentContainer)containers.Pop();
				// A container that is also a report item is itself part of the result, not only
				// its children.
				if (container is ReportItem)
				{
					returnValue.Add(container);
				}

				foreach (IReportComponent component in container.Components)
				{
					if (!RepresentsScope(component) && component is IReportComponentContainer)
					{
						containers.Push(component);
					}
					else if (component is ReportItem)
					{
						returnValue.Add(component);
					}
				}
			}
			return returnValue;
		}

		private static bool RepresentsScope(IReportComponent component)
		{
			return (component is IScopeDefinition);
		}

		/// <summary>
		/// Returns the nearest body or page header/footer above the component, or null if there is
		/// none.
		/// </summary>
		internal static IReportComponent GetParentSection(IReportComponent reportComponent)
		{
			while (reportComponent != null)
			{
				if (reportComponent is PageHeaderFooter || reportComponent is Body)
					break;
				reportComponent = reportComponent.Parent;
			}
			return reportComponent;
		}

		/// <summary>
		/// Searches an instance of <see cref="GrapeCity.ActiveReports.PageReportModel.ReportItem"/> with specified name.
		/// </summary>
		public static ReportItem FindReportItemRecursively(IEnumerable components, string soughtReportItemName)
		{
			// Depth-first search that ignores letter case; the first match in document order wins,
			// and null means nothing was found.
			foreach (IReportComponent component in components)
			{
				ReportItem item = component as ReportItem;
				if (item != null)
				{
					if (string.Compare(item.Name, soughtReportItemName, true, CultureInfo.InvariantCulture) == 0)
					{
						return item;
					}
				}
				IReportComponentContainer container = component as IReportComponentContainer;
				if (container == null)
				{
					continue;
				}
				item = FindReportItemRecursively(container.Components, soughtReportItemName);
				if (item == null)
				{
					continue;
				}
				return item;
			}
			return null;
		}


		/// <summary>
		/// Represents a method that returns the parsed value of type T when passed a string as its argument.
		/// </summary>
		/// <typeparam name="T">The type of a parsed value.</typeparam>
		/// <param name="stringValue">A value to be parsed.</param>
		/// <returns>A value of type T.</returns>
		public delegate T FromStringConverter<T>(string stringValue);

		/// <summary>
		/// Retrieves a translated value of a given <paramref name="propertyName"/> from the localization resources for a given <paramref name="reportItem"/>.
		/// </summary>
		/// <typeparam name="T">A requested value's type.</typeparam>
		/// <param name="reportItem">A report item to get the translated value of its property for.</param>
		/// <param name="propertyName">The translated of property to retrieve.</param>
		/// <param name="defaultValue">The value to be returned in case the requested property does not exist.</param>
		/// <param name="converter">A method that converts a retrieved string to the requested value.</param>
		/// <returns>A translated value of the specified type.</returns>
		public static T GetLocalizedValue<T>(ReportItem reportItem, string propertyName, T defaultValue,
			FromStringConverter<T> converter)
		{
			// The resource key is "ItemName.PropertyName", e.g. item "Text1" with property "Value"
			// gives "Text1.Value".
			return GetLocalizedValue<T>(GetReportFrodalteVik(reportItem),
				(reportItem.Name + "." + propertyName),
				defaultValue, converter);
		}

		/// <summary>
		/// Stores a translation of a value of a given <paramref name="propertyName"/> in the localization resources for a given <paramref name="reportItem"/>.
		/// </summary>
		/// <param name="reportItem">A report item to set the translated value of its property for.</param>
		/// <param name="propertyName">The translated property to set.</param>
		/// <param name="value">The value to be translated.</param>
		/// <returns>A value indicating whether the untranslated value has been actually translated.</returns>
		public static bool SetLocalizedValue(ReportItem reportItem, string propertyName, object value)
		{
			return SetLocalizedValue(GetReportFrodalteVik(reportItem),
				(reportItem.Name + "." + propertyName),
				value);
		}

		/// <summary>
		/// Retrieves a translated value of a given <paramref name="propertyName"/> from the localized resources for a given <paramref name="report"/>.
		/// </summary>
		/// <typeparam name="T">A requested value's type.</typeparam>
		/// <param name="report">A report to get the translated value of its property for.</param>
		/// <param name="propertyName">The translated property's name to retrieve.</param>
		/// <param name="defaultValue">The value to be returned in case the requested property does not exist in the sepcified <paramref name="report"/>.</param>
		/// <param name="converter">A method that converts a retrieved string to the requested value.</param>
		/// <returns>A translated value of the specified type.</returns>
		public static T GetLocalizedValue<T>(Report report, string propertyName, T defaultValue,
			FromStringConverter<T> converter)
		{
			// With no report or no language set, the default value is returned and the converter
			// is never called.
			if (report == null || report.Language.IsNullOrEmpty())
				return defaultValue;

			string svalue =
				report.LocalizationResources[(string)report.Language].GetResourceValue(propertyName);

			// A missing key returns the default value; an empty string is still passed to the
			// converter.
			if (svalue != null)
				return converter(svalue);

			return defaultValue;
		}

		/// <summary>
		/// Stores a translation of a value of a given <paramref name="propertyName"/> in the localized resources for a given <paramref name="report"/>.
		/// </summary>
		/// <param name="report">A report to set the translated value of its property for.</param>
		/// <param name="propertyName">The translated property's name to set.</param>
		/// <param name="value">The value to be translated.</param>
		/// <returns>A value indicating whether the untranslated value has been actually translated.</returns>
		public static bool SetLocalizedValue(Report report, string propertyName, object value)
		{
			// Returns false and stores nothing when there is no report or no language set.
			if (report == null || report.Language.IsNullOrEmpty())
				return false;

			// The value is stored as a string from ToString, so a null value throws here.
			report.LocalizationResources[(string)report.Language].AddResourceValue(propertyName,
				value.ToString());
			return true;
		}

		/// <summary>
		/// Retrieves a translated value of a given <paramref name="propertyName"/> from the specified localized resources for a given <paramref name="item"/>.
		/// </summary>
		/// <param name="resources">The <see cref="LocalizationResource"/> object to get the translated value from.</param>
		/// <param name="item">The report item for which to get the translated value.</param>
		/// <param name="propertyName">The translated property's name to retrieve.</param>
		/// <returns>A string containing a translated value of a given <paramref name="propertyName"/> from the specified localized resources for a given <paramref name="item"/>.</returns>
		public static string GetPropertyValue(this LocalizationResource resources, ReportItem item, string propertyName)
		{
			return resources.GetResourceValue(item.Name + "." + propertyName);
		}

		/// <summary>
		/// Creates a flat array containing all the localized properties of the given <see cref="ReportItem"/> (Image or TextItem<seealso cref="Image"/>
		/// <seealso cref="TextItem"/>) as it appears in all the available localization resources.
		/// </summary>
		/// <typeparam name="T">The type of the property value expected.</typeparam>
		/// <param name="reportItem">The <see cref="ReportItem"/> to get the localized properties for.</param>
		/// <param name="propertyName">The name of the property to get localization for.</param>
		/// <param name="converter">A method that converts a retrieved string to a property value.</param>
		/// <returns>A flat array containing all the localized properties of the given <paramref name="reportItem"/>.</returns>
		public static T[] GetAllLocalizedValues<T>(ReportItem reportItem, string propertyName, FromStringConverter<T> converter)
		{
			var report = GetReportFrodalteVik(reportItem);
			// Returns an empty array rather than null; locales without the key are skipped, so the
			// result can be shorter than the number of locales.
			if (report == null || report.LocalizationResources.Count == 0)
				return new T[0];
			var results = new List<T>(report.LocalizationResources.Count);
			string resourceName = string.Format("{0}.{1}", reportItem.Name, propertyName);
			foreach (var entry in report.LocalizationResources)
			{
				var localizedValue = entry.Value.GetResourceValue(resourceName);
				if (localizedValue != null) results.Add(converter(localizedValue));
			}
			return results.ToArray();
		}

		/// <summary>
		/// Searches for all localized properties that belong to a given report item and all its child items 
		/// down the hierarchy.
		/// </summary>
		/// <param name="parentReportItem">The report item.</param>
		/// <param name="report">Report owning the report item.</param>
		/// <returns>A collection of localization resources containing all the properties related to a given
		/// report item and all its child items found in resource files.</returns>
		/// <seealso cref="GetAllContainedReportItemProperties"/>
		internal static LocalizationResourceCollection FindLocalizedProperties(ReportItem parentReportItem, Report report)
		{
			// Returns null, not an empty collection, when the report has no localization
			// resources.
			if (report == null || report.LocalizationResources.Count == 0)
				return null;
			LocalizationResourceCollection localizationResources = new LocalizationResourceCollection();
			IList<string> resourceNames = GetAllContainedReportItemProperties(parentReportItem);
			if (resourceNames.Count > 0) {
				foreach (KeyValuePair<string, LocalizationResource> localeResources in report.LocalizationResources) {
					foreach (string resourceName in resourceNames) {
						string value = localeResources.Value.GetResourceValue(resourceName);
						// Empty and missing values are both left out of the result.
						if (!string.IsNullOrEmpty(value)) {
							localizationResources[localeResources.Key].AddResourceValue(resourceName, value);
						}
					}
				}
			}
			return localizationResources;
		}

		/// <summary>
		/// Gets a list of names for all localized properties that can potentially belong to a given report item and all its child
		/// items down the hierarchy.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <returns>A collection of localization resource properties names that a given report item and all its child items
		/// can have.</returns>
		private static IList<string> GetAllContainedReportItemProperties(ReportItem reportItem)
		{
			List<string> resourceNames = new List<string>();
			// A plain item contributes only its own keys; a container is walked with a stack,
			// including groupings of custom data regions.
			if (reportItem is IReportComponentContainer) {
				Stack<IReportComponentContainer> containers = new Stack<IReportComponentContainer>();
				containers.Push((IReportComponentContainer)reportItem);
				while (containers.Count > 0) {
					IReportComponentContainer current = containers.Pop();
					ReportItem currentReportItem = current as ReportItem;
					if (currentReportItem != null) {
						AddResourceNames(currentReportItem, resourceNames);
					}
					// Checks the popped container itself in case it is a custom data region,
					// because its grouping items are not among Components.
					ProcessCustomItem(current, containers, resourceNames);
					foreach (IReportComponent child in current.Components) {
						ProcessItem(child, containers, resourceNames);
						ProcessCustomItem(child, containers, resourceNames);
					}
				}
			}
			else {
				AddResourceNames(reportItem, resourceNames);
			}
			return resourceNames;
		}

		private static void ProcessCustomItem(IReportComponent child, Stack<IReportComponentContainer> containers, IList<string> resourceNames)
		{
			// Only custom report items that are data regions carry groupings with report items to
			// visit.
			if (!(child is CustomReportItem && ((CustomReportItem)child).IsDataRegion)) {
				return;
			}
			foreach (ReportItem reportItem in ((CustomReportItem)child).CustomData.DataRowGroupings.Flatten(g => g.DataGroupings).SelectMany(group => @group.ReportItems)) {
				ProcessItem(reportItem, containers, resourceNames);
			}
			foreach (ReportItem reportItem in ((CustomReportItem)child).CustomData.DataColumnGroupings.Flatten(g => g.DataGroupings).SelectMany(group => @group.ReportItems)) {
				ProcessItem(reportItem, containers, resourceNames);
			}
		}

		private static void ProcessItem(IReportComponent item, Stack<IReportComponentContainer> containers, IList<string> resourceNames)
		{
			IReportComponentContainer container = item as IReportComponentContainer;
			if (container != null) {
				containers.Push(container);
			}
			ReportItem reportItem = item as ReportItem;
			if (reportItem != null) {
				AddResourceNames(reportItem, resourceNames);
			}
		}

		private static void AddResourceNames(ReportItem reportItem, IList<string> resourceNames)
		{
			// Only text items and images have localizable properties; a text item has Value, and
			// an image has Value, Source and MIMEType.
			if (reportItem is TextItem) {
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "Value"));
			}
			else if (reportItem is Image) {
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "Value"));
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "Source"));
				resourceNames.Add(string.Format("{0}.{1}", reportItem.Name, "MIMEType"));
			}
		}

		/// <summary>
		/// Gets a value indicating whether the specified report item is actually a content placeholder.
		/// </summary>
		/// <returns><see langword="true" /> if the reportItem is a content placeholder, otherwise <see langword="false" />.</returns>
		public static bool IsContentPlaceHolder(this ReportItem reportItem)
		{
			var customReportItem = reportItem as CustomReportItem;
			// Null when the item is not a custom item, so the comparison gives false; the type
			// name must match exactly, including letter case.
			return customReportItem?.Type == "ContentPlaceHolder";
		}
	}
}
