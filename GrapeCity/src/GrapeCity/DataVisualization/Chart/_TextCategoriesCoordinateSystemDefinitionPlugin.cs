/*
 * Acts as the plugin for the text-categories coordinate system. Callers discover it through
 * queryInterface by capability name and then ask it for a definition by type string. It builds a
 * definition only for "TextCategories". Its name, type and priority are set once in the
 * constructor and stay read-only to everyone else.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
#pragma warning disable CA1801
#pragma warning disable CA2208
#pragma warning disable CS0219
#pragma warning disable CS1591
#pragma warning disable CS8019
#pragma warning disable CS8632

namespace GrapeCity.DataVisualization.Chart
{


    public class _TextCategoriesCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// A single shared default instance suffices, because building keeps no state between
        /// calls.
        /// </summary>
        public static readonly _TextCategoriesCoordinateSystemDefinitionPlugin _defaultPlugin = new _TextCategoriesCoordinateSystemDefinitionPlugin();
        public _TextCategoriesCoordinateSystemDefinitionPlugin()
        {
            PluginName = "CoordinateSystem";
            PluginType = "CoordinateSystem";
            // The name and type are both "CoordinateSystem", and priority is fixed at 1 through
            // the private setters.
            priority = 1;
        }
        /// <summary>
        /// Any type other than "TextCategories", null included, gives null instead of an exception,
        /// which leaves the request free for another builder.
        /// </summary>
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
        {
            // String == is an ordinal, case-sensitive comparison, so "textcategories" would not
            // match.
            if (type == _TextCategoriesCoordinateSystemDefinition._type)
            {
                return new _TextCategoriesCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            }
            return null;
        }
        private string pluginName;
        public string PluginName
        {
            get
            {
                return pluginName;
            }
            private set
            {
                pluginName = value;
            }
        }
        private string pluginType;
        public string PluginType
        {
            get
            {
                return pluginType;
            }
            private set
            {
                pluginType = value;
            }
        }
        double priorityValue;
        public double priority
        {
            get
            {
                return priorityValue;
            }
            private set
            {
                priorityValue = value;
            }
        }
        /// <summary>
        /// Returns this object for the two supported capability names and null for anything else,
        /// including a null name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ICoordinateSystemDefinitionBuilder":
                    return this;
            }
            return null;
        }
    }
}
