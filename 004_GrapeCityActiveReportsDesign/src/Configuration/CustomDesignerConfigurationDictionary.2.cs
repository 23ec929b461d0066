/*
 * Indexes CustomDesignerConfig records into lookups running both ways between report item type
 * name and designer type, plus a bitmap and style defaults per designer type, and builds the
 * toolbox item list from them. The parameterized constructor fills every map, and nothing changes
 * them afterwards. A later config with the same key overwrites the earlier entry. Each lookup
 * method returns null for an unknown key instead of throwing. GetToolboxItems walks the visible
 * designer types in the order they were added and turns a special marker entry into a
 * clear-toolbox item that comes first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	public sealed class CustomDesignerConfigurationDictionary
	{
		/// <summary>
		/// Marker value: a config whose type name and bitmap are both "Clear" and whose designer
		/// type is object becomes a clear-items toolbox entry.
		/// </summary>
		private const string ClearToolboxItem = "Clear";

		private readonly IDictionary<string, Type> _reportItemTypeToDesignerTypeMap =
			new Dictionary<string, Type>();

		private readonly IDictionary<Type, string> _designerTypeToReportItemTypeMap
			= new Dictionary<Type, string>();

		private readonly IDictionary _designerTypeToBitmapMap = new Hashtable();

		private readonly IDictionary<Type, IDictionary<string, ExpressionInfo>> _designerTypeToStyleDefaultsMap =
			new Dictionary<Type, IDictionary<string, ExpressionInfo>>();

		/// <summary>
		/// Holds only visible configs, in insertion order; a designer type repeated in several
		/// visible configs appears here more than once.
		/// </summary>
		private List<Type> _toolboxDesignerTypes = new List<Type>();

		public CustomDesignerConfigurationDictionary()
		{
		}

		public CustomDesignerConfigurationDictionary(IEnumerable<CustomDesignerConfig> configs)
		{
			foreach (CustomDesignerConfig config in configs)
			{
				_reportItemTypeToDesignerTypeMap[config.ReportItemTypeName] = config.DesignerType;
				_designerTypeToReportItemTypeMap[config.DesignerType] = config.ReportItemTypeName;
				_designerTypeToBitmapMap[config.DesignerType] = config.BitmapResource;
				_designerTypeToStyleDefaultsMap[config.DesignerType] = config.StyleDefaults;
				if (config.ToolboxVisible)
				{
					_toolboxDesignerTypes.Add(config.DesignerType);
				}
			}
		}

		/// <summary>
		/// Gets the type of the designer for custom report item type name.
		/// </summary>
		/// <param name="customTypeName">Name of type of custom report item.</param>
		public Type GetDesignerForCustomTypeName(string customTypeName)
		{
			Type descriptor;
			// When the name is unknown, TryGetValue leaves descriptor null, so callers get null.
			_reportItemTypeToDesignerTypeMap.TryGetValue(customTypeName, out descriptor);
			return descriptor;
		}

		/// <summary>
		/// Gets the name of the type of report item for corresponding designer type.
		/// </summary>
		/// <param name="designerType">Type of designer element.</param>
		public string GetCustomTypeNameForDesigner(Type designerType)
		{
			string typeName;
			_designerTypeToReportItemTypeMap.TryGetValue(designerType, out typeName);
			return typeName;
		}

		/// <summary>
		/// Gets the default values of report item styles for corresponding designer type
		/// </summary>
		/// <param name="designerType">Type of designer element.</param>
		public IDictionary<string, ExpressionInfo> GetStyleDefaultsForDesigner(Type designerType)
		{
			IDictionary<string, ExpressionInfo> defaults;
			// A designer registered with null style defaults also yields null, so null can't tell
			// an unknown designer from one without defaults.
			if (!_designerTypeToStyleDefaultsMap.TryGetValue(designerType, out defaults))
				return null;
			return defaults;
		}

		public ToolboxItemConfigCollection GetToolboxItems()
		{
			List<ToolboxItemConfig> items = new List<ToolboxItemConfig>();
			foreach (Type designerType in _toolboxDesignerTypes)
			{
				// Every type in _toolboxDesignerTypes was written to this map in the constructor,
				// so the indexer finds it; for repeated designer types it holds the last config's
				// name.
				string reportItemDesignerType = _designerTypeToReportItemTypeMap[designerType];
				// A Hashtable returns null for a missing key, and the as-cast gives a string or
				// null.
				string bitmapResource = _designerTypeToBitmapMap[designerType] as string;

				// The comparison is case-sensitive and culture-invariant, and all three conditions
				// must hold: name "Clear", bitmap "Clear", designer typeof(object).
				if (string.Compare(ClearToolboxItem, reportItemDesignerType, false, CultureInfo.InvariantCulture) == 0 &&
					string.Compare(ClearToolboxItem, bitmapResource, false, CultureInfo.InvariantCulture) == 0 &&
					designerType == typeof(object))
				{
					// Inserted at index 0, so the clear entry comes before every designer item
					// wherever it stood among the configs.
					items.Insert(0, new ToolboxItemConfig(ClearToolboxItem, ClearToolboxItem, true));
				}
				else
				{
					// Regular items carry the designer's assembly-qualified name, not the report
					// item type name.
					items.Add(
						new ToolboxItemConfig(designerType.AssemblyQualifiedName, bitmapResource, false));
				}
			}

			return new ToolboxItemConfigCollection(items.ToArray());
		}
	}
}
