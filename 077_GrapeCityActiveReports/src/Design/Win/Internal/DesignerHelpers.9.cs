/*
 * Static helpers for the report designer. They parse a background-repeat string, check Length
 * values against bounds, and format a Color as an RDL string. They decide whether a report item
 * sits on the active layer and is visible, and find the selected component from a type-descriptor
 * context. They also keep per-language localization entries, keyed "itemName.propertyPath", in
 * step when items are removed, renamed, or captured as a snapshot and re-applied. Snapshot flow:
 * GetSerializedLocalizationResources collects entries for an item subtree,
 * GetItemsMapForLocalizationResources maps the names found in it to items, and
 * ApplyLocalizationResources writes the entries under the mapped items' names.
 */
using GrapeCity.ActiveReports.Core.Export;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using GrapeCity.ActiveReports.Extensibility;
using BackgroundRepeat = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Helper class for ReportDesigner. Contains many static methods for doing different stuff.
	/// </summary>
	internal static partial class DesignerHelpers
	{
		#region String Parsers

		/// <summary>
		/// Matches the text against the enum member names and returns NoRepeat for null, empty or
		/// unrecognised input.
		/// </summary>
		internal static BackgroundRepeat ParseRepeatOption(string repeatOption)
		{
			if (String.IsNullOrEmpty(repeatOption))
				return BackgroundRepeat.NoRepeat;

			BackgroundRepeat res = BackgroundRepeat.NoRepeat; //default value
			// The comparison ignores case under the invariant culture, so "repeatx" gives RepeatX,
			// while text such as "Repeat-X" matches nothing and keeps the NoRepeat default.
			if (String.Compare(repeatOption, BackgroundRepeat.NoRepeat.ToString(), true, CultureInfo.InvariantCulture) == 0)
				res = BackgroundRepeat.NoRepeat;
			else if (String.Compare(repeatOption, BackgroundRepeat.Repeat.ToString(), true, CultureInfo.InvariantCulture) == 0)
				res = BackgroundRepeat.Repeat;
			else if (String.Compare(repeatOption, BackgroundRepeat.RepeatX.ToString(), true, CultureInfo.InvariantCulture) == 0)
				res = BackgroundRepeat.RepeatX;
			else if (String.Compare(repeatOption, BackgroundRepeat.RepeatY.ToString(), true, CultureInfo.InvariantCulture) == 0)
				res = BackgroundRepeat.RepeatY;

			return res;
		}

		/// <summary>
		/// Validate length according using minimal & maximal values. Non negative by default
		/// </summary>
		/// <param name="name">Property name</param>
		/// <param name="value">Value</param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public static void ValidateLength(string name, PageReportModel.Length value)
			=> ValidateLength(name, value, LengthMin, LengthMax);

		/// <summary>
		/// Validate length according using minimal & maximal values
		/// </summary>
		/// <param name="name">Property name</param>
		/// <param name="value">Value</param>
		/// <param name="min">Min value</param>
		/// <param name="max">Max value</param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public static void ValidateLength(string name, PageReportModel.Length value, PageReportModel.Length min, PageReportModel.Length max)
		{
			// An empty Length counts as "not set" and is accepted without any unit or range check.
			if (value == PageReportModel.Length.Empty)
				return;

			// An invalid unit is rejected before the range test, because converting it to twips
			// would not be meaningful.
			if (!value.IsValid)
			{
				string msg = CommonResources.InvalidLengthUnit;
				throw new ArgumentOutOfRangeException(name, msg);
			}

			// Both sides are converted to twips so values in different units compare on one scale;
			// for example 1in and 2.54cm are both 1440 twips. The bounds are inclusive.
			if ((value.ToTwips() < min.ToTwips()) ||
				(value.ToTwips() > max.ToTwips()))
			{
				// The bounds are formatted with the invariant culture so the message shows the
				// same numbers whatever the UI culture is.
				string msg = string.Format(CommonResources.InvalidLengthUnitRange,
					min.ToString(CultureInfo.InvariantCulture), max.ToString(CultureInfo.InvariantCulture));
				throw new ArgumentOutOfRangeException(name, msg);
			}
		}

		/// <summary>
		/// returns an RDL compliant string for the Color object
		///</summary>
		public static string ToDdrColor(Color color)
		{
			// A named color returns its name, such as "Red". An ARGB color's Name is its hex
			// value, such as "ff1a2b3c"; Substring(2, 6) drops the alpha byte and gives "#1a2b3c".
			// A name of any other length gives an empty string.
			if (color.IsNamedColor)
				return color.Name;
			else if (color.Name.Length == 8) //when ARGB color is used color.Name always has 8 chars length
				return "#" + color.Name.Substring(2, 6);
			else
				return string.Empty;
		}

		#endregion

		#region Design Layer visibility and active item

		/// <summary>
		/// An item is active only when it is on the active layer and its own layer is marked
		/// visible in the designer.
		/// </summary>
		public static bool IsActiveItem(Glyph glyph)
		{
			return IsActiveLayerItem(glyph) && GetDesignerVisible(glyph);
		}

		public static bool IsActiveItem(ReportItem item)
		{
			return IsActiveLayerItem(item) && GetDesignerVisible(item);
		}

		public static bool IsActiveLayerItem(Glyph glyph)
		{
			// A null glyph counts as active. A glyph whose component is not a ReportItem passes
			// null to the overload, which also returns true.
			return glyph == null || IsActiveLayerItem(glyph.Component as ReportItem);
		}

		public static bool IsActiveLayerItem(ReportItem item)
		{
			// Null items, fixed pages and content placeholders do not depend on layers, so they
			// always count as being on the active layer.
			if (item == null || item is FixedPage || item.IsContentPlaceHolder())
			{
				return true;
			}

			// The layer lookup ignores case. When no active layer can be resolved, the item is not
			// active.
			Layer layer = GetActiveLayer(item.Site);
			return layer != null && string.Equals(layer.Name, item.LayerName, StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool GetDesignerVisible(Glyph glyph)
		{
			return glyph == null || GetDesignerVisible(glyph.Component as ReportItem);
		}

		public static bool GetDesignerVisible(ReportItem item)
		{
			if (item == null || item is FixedPage || item.IsContentPlaceHolder())
			{
				return true;
			}

			// An unsited item has no path to its Report, so it is reported as hidden.
			if (item.Site == null) return false;

			Layer layer = GetLayer(item.Site, item.LayerName);
			return layer != null && layer.DesignerVisible;
		}

		/// <summary>
		/// A null glyph or report returns true here, before the item overload runs, because that
		/// overload reads report.LicenseLevel without a null check.
		/// </summary>
		public static bool GetDesignerDataFieldVisible(Glyph glyph, PageReport report)
			=> glyph == null || report == null || GetDesignerDataFieldVisible(glyph.Component as ReportItem, report);

		public static bool GetDesignerDataFieldVisible(ReportItem item, PageReport report)
		{
			// Below the professional or trial license level, the layer's data-field visibility
			// flag is ignored and fields always show.
			if (!DesignExtensions.IsProfessionalOrTrial(report.LicenseLevel))
			{
				return true;
			}

			if (item == null || item is FixedPage || item.IsContentPlaceHolder()) return true;

			if (item.Site == null) return false;

			Layer layer = GetLayer(item.Site, item.LayerName);
			return layer != null && layer.DesignerDataFieldVisible;
		}

		/// <summary>
		/// Resolves the Report through the service provider, then its definition designer, and
		/// returns the report layer whose name matches the designer's ActiveLayer, ignoring case.
		/// Returns null when there is no designer.
		/// </summary>
		private static Layer GetActiveLayer(IServiceProvider provider)
		{
			Report report = GetReportFromServiceProvider(provider);
			ReportDefinitionDesigner designer = GetReportDefinitionDesigner(report);
			if (designer == null) return null;

			return report.Layers.FirstOrDefault(l => string.Equals(l.Name, designer.ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Returns null when no Report can be resolved or no layer has that name. Callers treat a
		/// null layer as not visible.
		/// </summary>
		private static Layer GetLayer(IServiceProvider provider, string layerName)
		{
			string name = layerName;
			Report report = GetReportFromServiceProvider(provider);
			return report?.Layers.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Only a CustomReportItem whose Type is exactly "ContentPlaceHolder" qualifies. Any other
		/// item gives a null type, so the result is false.
		/// </summary>
		public static bool IsContentPlaceHolder(this ReportItem item) =>
			(item as CustomReportItem)?.Type == "ContentPlaceHolder";

		#endregion

		/// <summary>
		/// The type-name checks here and in IsCalendar use ordinal, case-sensitive equality.
		/// </summary>
		private static bool IsBandedList(CustomReportItem reportItem) =>
			reportItem != null && string.Equals(reportItem.Type, "BandedList");

		private static bool IsCalendar(CustomReportItem reportItem) =>
			reportItem != null && string.Equals(reportItem.Type, "Calendar");

		#region Context & Selected Component

		/// <summary>
		/// Returns the currently selected report component. Can be <b>null</b>.
		/// </summary>
		/// <param name="context">Context to retrieve services required.</param>
		/// <returns>Currently selected object.</returns>
		public static IReportComponent GetSelectedComponent(ITypeDescriptorContext context)
		{
			// The designer host and the selection service must both be available. If either is
			// missing, there is no selection to report.
			if (GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) is not IDesignerHost host)
				return null;

			if (GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) is not ISelectionService service)
				return null;

			// Fallback order: the primary selection itself, then the parent of a child element
			// such as a header or footer, then the component behind a tablix member designer. If
			// none apply, the result is null.
			IReportComponent currentComponent = service.PrimarySelection as IReportComponent;
			if (currentComponent == null)
			{
				//If current component is header/footer/details - a selected one
				if (service.PrimarySelection is IReportItemChild itm)
				{
					currentComponent = itm.Parent;
				}

				if (currentComponent == null)
				{
					if (service.PrimarySelection is TxMemberDesigner member)
						currentComponent = member.Component;
				}
			}

			return currentComponent;
		}
		#endregion

		#region Misc Helpers

		/// <summary>
		/// Returns a new collection that keeps the original order and leaves out every property
		/// whose name exactly matches one of the exceptions (case-sensitive).
		/// </summary>
		public static PropertyDescriptorCollection ExcludeByName(this PropertyDescriptorCollection properties, params string[] exceptions)
		{
			ArrayList res = new ArrayList();
			ArrayList except = new ArrayList(exceptions);

			foreach (PropertyDescriptor property in properties)
				if (!except.Contains(property.Name))
					res.Add(property);

			return new PropertyDescriptorCollection(((PropertyDescriptor[])res.ToArray(typeof(PropertyDescriptor))));
		}

		/// <summary>
		/// Does search in current tree node and all it`s childs by Text property
		/// </summary>
		public static TreeNode FindByText(this TreeNodeCollection collection, string text)
		{
			// Searches depth-first in pre-order: each node is tested before its children, and the
			// first exact, case-sensitive match is returned.
			foreach (TreeNode item in collection)
			{
				if (item.Text == text)
					return item;

				TreeNode result = item.Nodes.FindByText(text);
				if (result != null)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Splits a field path into nodes. A dot outside brackets ends a node and sets its
		/// Separator. A '[' outside brackets starts a new node that keeps the bracket. Quotes hide
		/// ']' and dots, and a backslash makes the next character literal but stays in the name.
		/// Example: "a['x.y'].b" gives "a", "['x.y']" (separator ".") and "b".
		/// </summary>
		internal static TreeNodeInfo[] SmartSplit(string name)
		{
			List<TreeNodeInfo> result = new List<TreeNodeInfo>();
			int last = 0;
			// keyOpened is true while outside brackets, and apostropheOpened is true while outside
			// quotes. Both start as true.
			bool keyOpened = true;
			bool apostropheOpened = true;
			bool excaped = false;
			for (int i = 0; i < name.Length; i++)
			{
				if (excaped)
				{
					excaped = false;
					continue;
				}
				switch (name[i])
				{
					case '\\':
						//escape character
						excaped = true;
						break;
					case '[':
						// A '[' at the very start, or right after a dot, adds no empty node. The
						// bracket is kept in the next node because last is set to i.
						if (keyOpened && last < i)
						{
							string txt = name.Substring(last, i - last);
							result.Add(new TreeNodeInfo { Name = txt });
							last = i;
						}
						keyOpened = false;
						break;
					case ']':
						// A ']' inside quotes does not close the key, so "['a]b']" stays one node.
						if (apostropheOpened)
							keyOpened = true;
						break;
					case '\'':
						apostropheOpened = !apostropheOpened;
						break;
					case '.':
						if (keyOpened)
						{
							string txt = name.Substring(last, i - last);
							result.Add(new TreeNodeInfo { Name = txt, Separator = "." });
							last = i + 1;
						}
						break;
				}
			}
			// The remainder after the last split is always added, so an empty string gives a
			// single node with an empty name.
			result.Add(new TreeNodeInfo { Name = name.Substring(last, name.Length - last) });
			return result.ToArray();
		}
		#endregion

		#region Localization

		/// <summary>
		/// Looks up "parentName.propName" in the resources for the report's current language and
		/// parses it with parseFunc. With no report, no language, or no stored entry, defaultValue
		/// is returned.
		/// </summary>
		internal static T GetLocalizedValue<T>(Report report, string parentName, string propName, T defaultValue, ValueFactory<T> parseFunc)
		{
			if (report == null || IsEmptyExpression(report.Language))
				return defaultValue; //Language is not defined
			string value = report.LocalizationResources[(string)report.Language].GetResourceValue($"{parentName}.{propName}");
			return (value != null) ? parseFunc(value) : defaultValue;
		}

		internal static bool SetLocalizedValue(Report report, string parentName, string propName, object value)
		{
			if (report == null || IsEmptyExpression(report.Language))
				return false; //Language is not defined
			// Passes the current language as text to the overload that writes to an explicit
			// language.
			return SetLocalizedValue(report, report.Language.ToString(), parentName, propName, value);
		}

		internal static bool SetLocalizedValue(Report report, string language, string parentName, string propName, object value)
		{
			if (report == null || string.IsNullOrEmpty(language))
				return false; //Some parameters are not defined
			// The value is stored as its ToString() text and replaces or adds the entry for this
			// language only.
			report.LocalizationResources[language].AddResourceValue($"{parentName}.{propName}", value.ToString());
			return true;
		}

		/// <summary>
		/// Builds the "itemName.property" keys once, then removes them from the resources of every
		/// language. propertyNames must not be null.
		/// </summary>
		internal static void RemoveLocalizedValues(Report report, string reportItemName, string[] propertyNames)
		{
			if (report == null || propertyNames.Length == 0)
				return;
			string[] keys = new string[propertyNames.Length];
			for (int i = 0; i < propertyNames.Length; i++)
				keys[i] = $"{reportItemName}.{propertyNames[i]}";
			foreach (var resource in report.LocalizationResources)
			{
				var localizationResource = resource.Value;
				for (int i = 0; i < propertyNames.Length; i++)
					localizationResource.RemoveResourceValue(keys[i]);
			}
		}

		/// <summary>
		/// Re-keys each property from the old item name to the new one in every language, so
		/// localized values follow a renamed item.
		/// </summary>
		internal static void MoveLocalizedValues(Report report, string oldReportItemName, string newReportItemName, string[] propertyNames)
		{
			if (report == null || propertyNames == null || propertyNames.Length == 0)
				return;
			string[] oldKeys = new string[propertyNames.Length];
			string[] newKeys = new string[propertyNames.Length];
			for (int i = 0; i < propertyNames.Length; i++)
			{
				oldKeys[i] = $"{oldReportItemName}.{propertyNames[i]}";
				newKeys[i] = $"{newReportItemName}.{propertyNames[i]}";
			}
			foreach (var resource in report.LocalizationResources)
			{
				var localizationResource = resource.Value;
				for (int i = 0; i < propertyNames.Length; i++)
				{
					// The value must be read before the old key is removed, otherwise it would be
					// lost before it is re-added under the new key.
					string resourceValue = localizationResource.GetResourceValue(oldKeys[i]);
					localizationResource.RemoveResourceValue(oldKeys[i]);
					localizationResource.AddResourceValue(newKeys[i], resourceValue);
				}
			}
		}

		internal static void RemoveLocalizedResources(ReportItem item)
		{
			if (item == null)
				return;
			var def = GetReportDefinition(item);
			if (def == null)
				return;
			RemoveLocalizedResourcesRecursive(def.Report, item);
		}

		/// <summary>
		/// Removes this component's localized entries, then recurses into children, through
		/// ReportItems for RDL containers or Components for other component containers.
		/// </summary>
		private static void RemoveLocalizedResourcesRecursive(Report report, ReportComponent component)
		{
			if (report == null || component == null)
				return;
			string[] names = GetLocalizedPropertyNames(component);
			if (names != null)
				RemoveLocalizedValues(report, (component as ReportItem).Name, names);

			if (component is IRdlContainer container)
			{
				foreach (var child in container.ReportItems)
				{
					RemoveLocalizedResourcesRecursive(report, child);
				}
			}
			else if (component is IReportComponentContainer)
			{
				foreach (var child in (component as IReportComponentContainer).Components)
				{
					RemoveLocalizedResourcesRecursive(report, child);
				}
			}
		}

		/// <summary>
		/// Lists the localizable property paths per item kind: three for Image, Value for TextItem,
		/// and for Chart the header and footer titles, three titles per plot and one title per axis
		/// by index. Other kinds return null. Example: a chart with plot "Plot1" and two axes
		/// yields "Plot1.Color.Title", "Plot1.Size.Title", "Plot1.Shape.Title", "Axis0.Title" and
		/// "Axis1.Title".
		/// </summary>
		internal static string[] GetLocalizedPropertyNames(ReportComponent component)
		{
			if (component is PageReportModel.Image)
				return new string[] { nameof(PageReportModel.Image.Value), nameof(PageReportModel.Image.Source), nameof(PageReportModel.Image.MIMEType) };
			else if (component is TextItem)
				return new string[] { nameof(TextItem.Value) };
			else if (component is Chart chart)
			{
				var names = new List<string>();
				if (chart.Header != null)
					names.Add($"{nameof(chart.Header)}.{nameof(chart.Header.Title)}");
				if (chart.Footer != null)
					names.Add($"{nameof(chart.Footer)}.{nameof(chart.Footer.Title)}");
				for (int i = 0; i < chart.Plots.Count; i++)
				{
					Plot plot = chart.Plots[i];
					names.Add($"{plot.Name}.{nameof(plot.Color)}.{nameof(plot.Color.Title)}");
					names.Add($"{plot.Name}.{nameof(plot.Size)}.{nameof(plot.Size.Title)}");
					names.Add($"{plot.Name}.{nameof(plot.Shape)}.{nameof(plot.Shape.Title)}");
				}

				for (int i = 0; i < chart.PlotArea.Axes.Count; i++)
				{
					names.Add($"Axis{i}.Title");
				}
				return names.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Returns null when the item or its report definition is missing. Otherwise it returns a
		/// snapshot, grouped by language, of every localized entry for the item and its nested
		/// items.
		/// </summary>
		internal static SerializedLocalizationResources GetSerializedLocalizationResources(ReportItem reportItem)
		{
			if (reportItem == null)
				return null;
			var def = GetReportDefinition(reportItem);
			if (def == null)
				return null;
			var result = new SerializedLocalizationResources();
			FillLocalizationResourcesRecursive(result, def.Report, reportItem);
			return result;
		}

		/// <summary>
		/// Unlike removal, this walk only descends into IRdlContainer children.
		/// </summary>
		private static void FillLocalizationResourcesRecursive(SerializedLocalizationResources result, Report report, ReportItem item)
		{
			if (result == null || report == null || item == null)
				return;
			string[] names = GetLocalizedPropertyNames(item);
			if (names != null)
			{
				var resource = GetItemSerializedLocalizationResources(report, item.Name, names);
				result.Merge(resource);
			}

			if (item is not IRdlContainer container)
				return;
			foreach (var child in container.ReportItems)
			{
				FillLocalizationResourcesRecursive(result, report, child);
			}
		}

		/// <summary>
		/// For each language, keeps only the keys that have a value and leaves out languages with
		/// none. Returns null when nothing at all was found.
		/// </summary>
		private static SerializedLocalizationResources GetItemSerializedLocalizationResources(Report report, string name,
			string[] keys)
		{
			if (report == null)
				return null;
			var res = new SerializedLocalizationResources();
			foreach (var report_Resource in report.LocalizationResources)
			{
				var dict = new Dictionary<string, string>();
				foreach (string key in keys)
				{
					string apiKey = $"{name}.{key}";
					string value = report_Resource.Value.GetResourceValue(apiKey);
					if (value != null)
						dict[apiKey] = value;
				}
				if (dict.Count > 0)
					res[report_Resource.Key] = dict;
			}
			return res.Count == 0 ? null : res;
		}

		/// <summary>
		/// Does nothing when the snapshot, the item or the map is missing or empty. The item is
		/// only used to reach the target Report.
		/// </summary>
		internal static void ApplyLocalizationResources(SerializedLocalizationResources localizationResources, ReportItem item, IDictionary<string, ReportItem> itemsMap)
		{
			if (localizationResources == null || localizationResources.Count == 0 || item == null || itemsMap == null || itemsMap.Count == 0)
				return;
			var def = GetReportDefinition(item);
			if (def == null)
				return;
			ApplyLocalizationResourcesRecursive(localizationResources, def.Report, itemsMap);
		}

		private static void ApplyLocalizationResourcesRecursive(
			SerializedLocalizationResources locResources,
			Report report,
			IDictionary<string, ReportItem> itemsMap)
		{
			if (locResources == null || report == null || itemsMap == null)
				return;
			foreach (var lang in locResources)
			{
				string language = lang.Key;
				foreach (var mapping in lang.Value)
				{
					string resourceKey = mapping.Key;
					// The key is split at its first dot: "Chart1.Header.Title" gives item "Chart1"
					// and property "Header.Title". Keys without a dot are skipped.
					int separatorIndex = resourceKey.IndexOf(".", StringComparison.Ordinal);
					if (separatorIndex != -1)
					{
						string itemName = resourceKey.Substring(0, separatorIndex);
						string propertyName = resourceKey.Substring(separatorIndex + 1);
						// Every item name in the snapshot must be a key in itemsMap, because the
						// indexer is used without a check. The value is written under the mapped
						// item's current Name.
						string key = itemsMap[itemName].Name;
						SetLocalizedValue(report, language, key, propertyName, mapping.Value);
					}
				}
			}
		}

		/// <summary>
		/// Collects item names from the snapshot keys, finds items with those names in the subtree,
		/// and maps each name to its item. If two items share a name, the later one replaces the
		/// earlier.
		/// </summary>
		internal static Dictionary<string, ReportItem> GetItemsMapForLocalizationResources(SerializedLocalizationResources localizationResources, ReportItem reportItem)
		{
			if (localizationResources == null || reportItem == null)
				return null;

			var reportNames = GetReportNamesInLocalizationResources(localizationResources);
			var itemsToMap = new List<ReportItem>();
			FillReportItemsInLocalizationResourcesRecursive(itemsToMap, reportItem, reportNames);
			return itemsToMap.Aggregate(new Dictionary<string, ReportItem>(), (s, x) =>
			{
				s[x.Name] = x;
				return s;
			});
		}

		private static string[] GetReportNamesInLocalizationResources(SerializedLocalizationResources localizationResources)
		{
			if (localizationResources == null)
				return null;
			var names = new System.Collections.Generic.HashSet<string>();
			foreach (var item in localizationResources)
			{
				foreach (var pair in item.Value)
				{
					// The item name is the text before the first dot, matching how
					// ApplyLocalizationResourcesRecursive splits keys.
					string n = pair.Key.Split('.')[0];
					names.Add(n);
				}
			}
			return names.ToArray();
		}

		private static void FillReportItemsInLocalizationResourcesRecursive(IList<ReportItem> result, ReportItem item, string[] reportNames)
		{
			if (item == null || reportNames == null)
				return;
			// The match is exact and case-sensitive. Children are visited whether or not the
			// parent matched.
			if (reportNames.Contains(item.Name))
				result.Add(item);
			if (item is not IRdlContainer container)
				return;
			foreach (var child in container.ReportItems)
			{
				FillReportItemsInLocalizationResourcesRecursive(result, child, reportNames);
			}
		}
		#endregion
	}
}
