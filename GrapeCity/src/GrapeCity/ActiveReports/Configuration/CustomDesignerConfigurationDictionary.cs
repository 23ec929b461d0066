using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Represents a collection of aliases for the custom report item types where the custom report items are defined
    /// </summary>
    public sealed class CustomDesignerConfigurationDictionary
    {
        /// <summary>
        /// Reserved name that marks a config entry as the toolbox clear item, not a real item type.
        /// </summary>
        private const string ClearToolboxItem = "Clear";

        private readonly IDictionary<string, Type> _reportItemTypeToDesignerTypeMap = new Dictionary<string, Type>();
        private readonly IDictionary<Type, string> _designerTypeToReportItemTypeMap = new Dictionary<Type, string>();
        private readonly IDictionary _designerTypeToBitmapMap = new Hashtable();
        private readonly IDictionary<Type, IDictionary<string, ExpressionInfo>> _designerTypeToStyleDefaultsMap = new Dictionary<Type, IDictionary<string, ExpressionInfo>>();

        private readonly List<Type> _toolboxDesignerTypes = new List<Type>();

        /// <summary>
        /// Creates an instance of custom designer config dictionary with default values. Don't use this constructor.
        /// It is intended for XML serialization.
        /// </summary>
        public CustomDesignerConfigurationDictionary() {}


        /// <summary>
        /// Creates an instance of custom designer config dictionary. Never returns null, but can return a dictionary without entries.
        /// </summary>
        /// <param name="configs">Config instances to be put in collection.</param>
        public CustomDesignerConfigurationDictionary(IEnumerable<CustomDesignerConfig> configs)
        {
            // A null configs argument throws here. If two entries repeat a key, the later one wins
            // in each map.
            foreach (var config in configs)
            {
                _reportItemTypeToDesignerTypeMap[config.ReportItemTypeName] = config.DesignerType;
                _designerTypeToReportItemTypeMap[config.DesignerType] = config.ReportItemTypeName;
                _designerTypeToBitmapMap[config.DesignerType] = config.BitmapResource;
                _designerTypeToStyleDefaultsMap[config.DesignerType] = config.StyleDefaults;

                // The same designer type can be added more than once, which gives duplicate
                // toolbox items.
                if (config.ToolboxVisible)
                {
                    _toolboxDesignerTypes.Add(config.DesignerType);
                }
            }
        }

        /// <summary>
        /// Returns a type of custom report item.
        /// </summary>
        /// <param name="customTypeName">Custom report item type that is registered in customization configuration file</param>
        /// <returns>System.Type instance or null if report item is unregistered</returns>
        public Type GetDesignerForCustomTypeName(string customTypeName)
        {
            Type result;
            // Returns null when the name is not registered; a null name throws.
            _reportItemTypeToDesignerTypeMap.TryGetValue(customTypeName, out result);
            return result;
        }

        public string GetCustomTypeNameForDesigner(Type designerType)
        {
            string result;
            _designerTypeToReportItemTypeMap.TryGetValue(designerType, out result);
            return result;
        }

        /// <summary>
        /// Returns null both when the type is not registered and when it was registered with no
        /// style defaults.
        /// </summary>
        public IDictionary<string, ExpressionInfo> GetStyleDefaultsForDesigner(Type designerType)
        {
            IDictionary<string, ExpressionInfo> result;
            return _designerTypeToStyleDefaultsMap.TryGetValue(designerType, out result) ? result : null;
        }

        /// <summary>
        /// This function generates a collection of predefined toolbox items.
        /// </summary>
        /// <returns>New instance of collection of toolbox items. Can be empty, but never returns null.</returns>
        public ToolboxItemConfigCollection GetToolboxItems()
        {
            var list = new List<ToolboxItemConfig>();

            foreach (var key in _toolboxDesignerTypes)
            {
                // Every toolbox type was also put into this map, so the indexer cannot fail on a
                // missing key.
                var typeFullName = _designerTypeToReportItemTypeMap[key];
                var bitmapFullName = _designerTypeToBitmapMap[key] as string;

                // Only an entry with type "Clear", bitmap "Clear" and designer type Object counts
                // as the clear item. It is placed first, ahead of all other items.
                if (string.Compare(ClearToolboxItem, typeFullName, false, CultureInfo.InvariantCulture) == 0 &&
                   string.Compare(ClearToolboxItem, bitmapFullName, false, CultureInfo.InvariantCulture) == 0 &&
                   key == typeof(System.Object))
                   list.Insert(0, new ToolboxItemConfig(ClearToolboxItem, ClearToolboxItem, true));
                else
                    list.Add(new ToolboxItemConfig(key.AssemblyQualifiedName, bitmapFullName, false));
            }

            return new ToolboxItemConfigCollection(list.ToArray());
        }
    }
}
