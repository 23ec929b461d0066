/*
 * Builds reference-line overlay definitions for bar, line, scatter and area Cartesian plots, and
 * answers name-based interface queries for itself. Name, type and priority are set once in the
 * constructor and have only private setters. _buildOverlayDefinition accepts either a typed
 * reference-line option or a generic overlay option whose type is "ReferenceLine" and that carries
 * JSON. For any other plot kind or option it returns null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianReferenceLineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; every instance reports the same name, type and priority.
        /// </summary>
        public static readonly _CartesianReferenceLineOverlayPlugin _defaultPlugin =
            new _CartesianReferenceLineOverlayPlugin();
        public _CartesianReferenceLineOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Only these four Cartesian plot definitions get a reference line, and any other plot
            // falls through to null.
            if (plotDefinition is _BarCartesianPlotDefinition ||
                plotDefinition is _LineCartesianPlotDefinition ||
                plotDefinition is _ScatterCartesianPlotDefinition ||
                plotDefinition is _AreaCartesianPlotDefinition)
            {
                // A typed reference-line option is used as it is and wins over the JSON path
                // below.
                var referenceLineOverlayOption = option as IReferenceLineOverlayOption;
                if (referenceLineOverlayOption != null)
                {
                    return new _ReferenceLineDefinition(plotDefinition, referenceLineOverlayOption);
                }

                var overlayOption = option as IOverlayOption;
                var jsonOption = option as IJsonOption;
                // Fallback for generic overlay options: the type must equal "ReferenceLine"
                // exactly (case-sensitive), and the option must also expose JSON, from which a
                // typed option is built.
                if (overlayOption != null && overlayOption.type == "ReferenceLine" && jsonOption != null)
                {
                    return new _ReferenceLineDefinition(plotDefinition, new _ReferenceLineOverlayOption(jsonOption.json, false));
                }
            }
            return null;
        }

        private string _name;

        public string name
        {
            get => _name;
            private set => _name = value;
        }

        private string _type;

        public string type
        {
            get => _type;
            private set => _type = value;
        }

        private double _priority;

        public double priority
        {
            get => _priority;
            private set => _priority = value;
        }

        /// <summary>
        /// Returns this instance for the IPlugin and IOverlayPlugin names, and null for any other
        /// name, including null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return name == nameof(IPlugin) ||
                name == nameof(IOverlayPlugin) ?
                this : (IQueryInterface)null;
        }
    }
}
