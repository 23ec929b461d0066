/*
 * Builds a DataValueTextConverter from a plugin option and decides which value the converter
 * receives. defaultPlugin is one shared instance, and queryInterface exposes the plugin under two
 * interface names only.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class NullValueTextInfoPolicyPlugin : ITextInfoConverterBuilder, IQueryInterface, IPlugin
    {
        public static readonly NullValueTextInfoPolicyPlugin defaultPlugin = new NullValueTextInfoPolicyPlugin();
        public NullValueTextInfoPolicyPlugin()
        {
            PluginName = "NullValueTextInfoPolicyPlugin";
            PluginType = "TextInfoConverterBuilder";
            priority = 10;
        }
        public ITextInfoConverter _build(GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
        {
            // There are three cases. A null option yields no converter at all. An option with
            // non-null arguments gives the converter the arguments' value. An option with null
            // arguments still yields a converter, built with null.
            switch (pluginOption)
            {
                case null:
                    return null;
                case { arguments: { } option }:
                    switch (option)
                    {
                        case Options.INullValueTextInfoPolicyPluginArgumentsOption nullValue:
                            return new DataValueTextConverter(nullValue.value);
                        default:
                            // Arguments that are not already of the typed interface are rewrapped
                            // from their raw option() data, so their value can be read the same
                            // way.
                            Options._NullValueTextInfoPolicyPluginArgumentsOption nullValueTextInfoPolicyPluginArgumentsOption = new Options._NullValueTextInfoPolicyPluginArgumentsOption(option.option(), false);
                            return new DataValueTextConverter(nullValueTextInfoPolicyPluginArgumentsOption.value);
                    }
                default:
                    return new DataValueTextConverter(null);
            }
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ITextInfoConverterBuilder":
                    return this;
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }
    }
}
