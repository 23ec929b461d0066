/*
 * Indexes designer configurations into lookups keyed by report item type name and by designer
 * type. It also turns the toolbox-visible entries into an ordered list of toolbox item
 * descriptions. The constructor fills every map from each config in turn, so a later config with
 * the same key overwrites an earlier map entry. The toolbox list, by contrast, keeps each visible
 * designer type it is given, duplicates included. The lookup methods return null for unknown keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	public sealed class CustomDesignerConfigurationDictionary
	{
		private const string ClearToolboxItem = "Clear";

		private readonly IDictionary<string, Type> _reportItemTypeToDesignerTypeMap = new Dictionary<string, Type>();
		private readonly IDictionary<Type, string> _designerTypeToReportItemTypeMap = new Dictionary<Type, string>();
		private readonly IDictionary _designerTypeToBitmapMap = new Hashtable();
		private readonly IDictionary<Type, IDictionary<string, ExpressionInfo>> _designerTypeToStyleDefaultsMap = new Dictionary<Type, IDictionary<string, ExpressionInfo>>();
		private List<Type> _toolboxDesignerTypes = new List<Type>();

		public CustomDesignerConfigurationDictionary()
		{
		}

		public CustomDesignerConfigurationDictionary(IEnumerable<CustomDesignerConfig> configs)
		{
			foreach (var cfg in configs)
			{
				// Both directions are written, so every designer type in the toolbox list also has
				// a reverse-map entry, and the indexer in GetToolboxItems finds it.
				_reportItemTypeToDesignerTypeMap[cfg.ReportItemTypeName] = cfg.DesignerType;
				_designerTypeToReportItemTypeMap[cfg.DesignerType] = cfg.ReportItemTypeName;
				_designerTypeToBitmapMap[cfg.DesignerType] = cfg.BitmapResource;
				_designerTypeToStyleDefaultsMap[cfg.DesignerType] = cfg.StyleDefaults;
				if (cfg.ToolboxVisible)
					_toolboxDesignerTypes.Add(cfg.DesignerType);
			}
		}

		public Type GetDesignerForCustomTypeName(string customTypeName)
		{
			_reportItemTypeToDesignerTypeMap.TryGetValue(customTypeName, out var type);
			return type;
		}

		public string GetCustomTypeNameForDesigner(Type designerType)
		{
			_designerTypeToReportItemTypeMap.TryGetValue(designerType, out var type);
			return type;
		}

		public IDictionary<string, ExpressionInfo> GetStyleDefaultsForDesigner(Type designerType)
		{
			// Null also comes back for a known designer whose config had no style defaults, so
			// callers cannot tell the two cases apart.
			if (!_designerTypeToStyleDefaultsMap.TryGetValue(designerType, out var styleDefaults)) return null;
			return styleDefaults;
		}

		public ToolboxItemConfigCollection GetToolboxItems()
		{
			var orderedToolboxConfigs = new List<ToolboxItemConfig>();
			foreach (var designerType in _toolboxDesignerTypes)
			{
				var reportItemTypeName = _designerTypeToReportItemTypeMap[designerType];
				// The Hashtable indexer yields null for a missing key, and as string yields null
				// for a non-string value.
				var iconPath = _designerTypeToBitmapMap[designerType] as string;
				// The marker is only recognised when the name and icon both equal "Clear" exactly
				// (case matters) and the designer type is object itself.
				if (
					string.Compare(ClearToolboxItem, reportItemTypeName, false, CultureInfo.InvariantCulture) == 0
					&& string.Compare(ClearToolboxItem, iconPath, false, CultureInfo.InvariantCulture) == 0
					&& designerType == typeof(object))
				{
					// Inserting at index 0 puts the clear entry ahead of every other item,
					// whatever its position in the source list.
					orderedToolboxConfigs.Insert(0, new ToolboxItemConfig(ClearToolboxItem, ClearToolboxItem, true));
				}
				else
				{
					orderedToolboxConfigs.Add(new ToolboxItemConfig(designerType.AssemblyQualifiedName, iconPath,
						false));
				}
			}
			return new ToolboxItemConfigCollection(orderedToolboxConfigs.ToArray());
		}
	}
}
