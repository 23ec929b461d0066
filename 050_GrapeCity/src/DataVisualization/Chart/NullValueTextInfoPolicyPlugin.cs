/*
 * Builds text-info converters that carry a configured null-value text. _build reads the plugin
 * option's arguments. Typed arguments supply their value directly. Other arguments are first
 * wrapped in _NullValueTextInfoPolicyPluginArgumentsOption, and the value is read from that.
 * Missing arguments give a converter with a null value. A shared defaultPlugin instance is
 * exposed, and queryInterface returns this object only for the plugin and builder names.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class NullValueTextInfoPolicyPlugin : ITextInfoConverterBuilder, IQueryInterface, IPlugin
    {
        public static readonly NullValueTextInfoPolicyPlugin defaultPlugin = new NullValueTextInfoPolicyPlugin();
        public NullValueTextInfoPolicyPlugin()
        {
            this.name = "NullValueTextInfoPolicyPlugin";
            this.type = "TextInfoConverterBuilder";
            this.priority = 10d;
        }
        public ITextInfoConverter _build(IConfigPluginOption pluginOption)
        {
            // Without a plugin option no converter is built, and the caller receives null.
            if (pluginOption != null)
            {
                var arguments = pluginOption.arguments;
                if (arguments != null)
                {
                    if (arguments is INullValueTextInfoPolicyPluginArgumentsOption nullValueTextInfoPolicyPluginArgumentsOption)
                    {
                        return new NullValueTextInfoTextInfoConverter(nullValueTextInfoPolicyPluginArgumentsOption.value);
                    }
                    // Untyped arguments are rebuilt from their raw option() so the value can be
                    // read the same way as in the typed case.
                    var converterArguments = new _NullValueTextInfoPolicyPluginArgumentsOption(arguments.option(), false);
                    return new NullValueTextInfoTextInfoConverter(converterArguments.value);
                }
                else
                {
                    return new NullValueTextInfoTextInfoConverter(null);
                }
            }
            return null;
        }
        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ITextInfoConverterBuilder":
                    return this;
            }
            return null;
        }
    }
}
