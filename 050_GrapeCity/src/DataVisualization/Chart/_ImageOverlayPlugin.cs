/*
 * Builds image annotation definitions for overlays on bar, scatter, line and area cartesian plots.
 * It accepts either a typed image overlay option or a generic overlay option of type "Image" that
 * carries JSON. Any other plot or option yields null.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ImageOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
	{
		public static readonly _ImageOverlayPlugin _defaultPlugin = new _ImageOverlayPlugin();

		public _ImageOverlayPlugin()
		{
			this.name = "Overlay";
			this.type = "Overlay";
			this.priority = 0.0;
		}

		public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
		{
			// Only these four cartesian plot definitions get an image overlay; every other plot
			// falls through to null.
			if (plotDefinition is _BarCartesianPlotDefinition || plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition)
			{
				if (option is GrapeCity.DataVisualization.Options.IImageOverlayOption)
				{
					GrapeCity.DataVisualization.Options.IImageOverlayOption _baseOverlayOption = option as GrapeCity.DataVisualization.Options.IImageOverlayOption;
					return new _ImageAnnotationDefinition(plotDefinition, _baseOverlayOption);
				}
				// A generic option qualifies only when its type is "Image" and it also exposes
				// JSON, which is rewrapped as an image overlay option with false as the second
				// argument.
				if (option is GrapeCity.DataVisualization.Options.IOverlayOption && (option as GrapeCity.DataVisualization.Options.IOverlayOption).type == "Image" && option is GrapeCity.DataVisualization.Options.IJsonOption)
				{
					return new _ImageAnnotationDefinition(plotDefinition, new GrapeCity.DataVisualization.Options._ImageOverlayOption((option as GrapeCity.DataVisualization.Options.IJsonOption).json, false));
				}
			}
			return null;
		}

		private string _name;

		public string name
		{
			get
			{
				return this._name;
			}
			private set
			{
				this._name = value;
			}
		}

		private string _type;

		public string type
		{
			get
			{
				return this._type;
			}
			private set
			{
				this._type = value;
			}
		}

		private double _priority;

		public double priority
		{
			get
			{
				return this._priority;
			}
			private set
			{
				this._priority = value;
			}
		}

		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
			// Either plugin name returns this instance; any other interface name gives null.
			case "IOverlayPlugin":
			case "IPlugin":
				return this;
			}
			return null;
		}
	}
}
