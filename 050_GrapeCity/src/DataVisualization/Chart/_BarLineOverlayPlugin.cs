/*
 * Builds bar-line overlay definitions for bar cartesian plots, and acts as a plugin named and
 * typed "Overlay" with priority zero. A shared static instance is created once. queryInterface
 * returns this instance for the two plugin interface names. _buildOverlayDefinition turns a
 * matching option into a definition, or returns null.
 */
using GrapeCity.DataVisualization.Chart.CSharpCodeConverter;
using GO = GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _BarLineOverlayPlugin: IOverlayDefinitionBuilder, IQueryInterface, IPlugin {
		//@public static readonly _defaultPlugin: BarLineOverlayPlugin;
		public static readonly _BarLineOverlayPlugin _defaultPlugin = default;
		/// <summary>
		/// Runs once before first use of the type and creates the shared default instance.
		/// </summary>
		static _BarLineOverlayPlugin() {
			_defaultPlugin = new _BarLineOverlayPlugin();
		}
        //@name: string;
		private string _name;
		//@type: string;
		private string _type;
		//@priority = 0;
		private double _priority;
        public _BarLineOverlayPlugin() {
            name = "Overlay";
            type = "Overlay";
            priority = 0;
        }
        /// <summary>
        /// Works only when the plot is a _BarCartesianPlotDefinition; an option already typed as a
        /// bar-line overlay option is passed through unchanged.
        /// </summary>
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GO.IOption option, GO.IConfigPluginOption pluginOption) {
            if (plotDefinition is _BarCartesianPlotDefinition) {
                if (option is GO.IBarLineOverlayOption) {
					var barLineOption = option as GO.IBarLineOverlayOption;
                    return new _BarLineOverlayDefinition(plotDefinition as _BarCartesianPlotDefinition, barLineOption);
				}
                // An overlay option whose type is exactly "BarLine" and that also carries JSON is
                // rebuilt as a _BarLineOverlayOption from that JSON, with false as the second
                // argument.
                if (option is GO.IOverlayOption && (option as GO.IOverlayOption).type == "BarLine" && option is GO.IJsonOption)
                    return new _BarLineOverlayDefinition(plotDefinition as _BarCartesianPlotDefinition, new GO._BarLineOverlayOption((option as GO.IJsonOption).json, false));
            }
			// Any other plot or option yields null, for example an overlay option of type "Line"
			// on a bar plot.
			return null;
        }

		//@name: string;
        public string name { get => _name; private set => _name = value; }

		//@type: string;
        public string type { get => _type; private set => _type = value; }

		//@priority = 0;
        public double priority { get => this._priority; private set => this._priority = value; }

		//@queryInterface(name: string): IQueryInterface<IPlugin> {
        public IQueryInterface queryInterface(string name) {
            // The comparison is exact and case-sensitive, so any other name, including a
            // differently cased one, gets null.
            if (name == "IPlugin" || name == "IOverlayPlugin") return this;
            return null;
        }
    }
}
