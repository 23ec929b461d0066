/*
 * Plugin that contributes the overlay-item conditional formatting rule builder. A static
 * constructor creates the shared _defaultPlugin. The name, type and priority properties have
 * private setters and are set only in the instance constructor. A caller asks it to build a rule
 * for each rule option, and it answers only for options whose type is "OverlayItem".
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRulePlugin : GrapeCity.DataVisualization.Chart.IConditionalFormattingRuleBuilder, GrapeCity.DataVisualization.Chart.IQueryInterface, GrapeCity.DataVisualization.Chart.IPlugin
    {
        public static readonly GrapeCity.DataVisualization.Chart._OverlayItemConditionalFormattingRulePlugin _defaultPlugin;

        public _OverlayItemConditionalFormattingRulePlugin()
        {
            name = "ConditionalFormattingRule";
            type = "ConditionalFormattingRule";
            priority = 1d;
        }

        /// <summary>
        /// Returns null for a null option or any other type string, so this builder takes no part
        /// for those options. The comparison uses string ==, so it is case-sensitive.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IConditionalFormattingRule buildConditionalFormattingRule(GrapeCity.DataVisualization.Options.IRuleOption option, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, GrapeCity.DataVisualization.Chart.PluginCollection pluginCollction)
        {
            if (option != null && option.type == GrapeCity.DataVisualization.Chart._OverlayItemConditionalFormattingRule._conditionalFormattingRuleType)
            {
                return new GrapeCity.DataVisualization.Chart._OverlayItemConditionalFormattingRule(option, pluginOptions, pluginCollction);
            }
            return null;
        }

        public System.String name
        {
            get;
            private set;
        }

        public System.String type
        {
            get;
            private set;
        }

        public System.Double priority
        {
            get;
            private set;
        }

        /// <summary>
        /// Both supported interface names return this same instance. Any other name returns null.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(System.String name)
        {
            if (name == "IConditionalFormattingRuleBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        static _OverlayItemConditionalFormattingRulePlugin()
        {
            _defaultPlugin = new GrapeCity.DataVisualization.Chart._OverlayItemConditionalFormattingRulePlugin();
        }
    }
}
