/*
 * Builds line axes for charts in three steps: a plugin turns an axis option into an axis
 * definition, and a view builder turns that definition into a drawable view.
 * _LineAxisDefinitionBuilder registers as plugin "LineAxis" of type "Axis" and creates a line axis
 * definition only for Cartesian coordinate systems, picking its orientation from the axis type and
 * the plot's swapAxes setting. _AxisDefinition keeps the option, the orientation, a view builder
 * and the coordinate system's plugin collection. _LineAxisViewBuilder later reads the orientation
 * to choose a horizontal or vertical view.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _AxisDefinition : IAxisDefinition, IQueryInterface
	{
		private readonly IAxisViewBuilder _axisViewBuilder;
		private IAxisOption __option;
		private PluginCollection __pluginCollection;
		/// <summary>
		/// The plugin collection is taken from the coordinate system definition rather than passed
		/// in, so every axis of one coordinate system shares it.
		/// </summary>
		public _AxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IAxisOption option, Orientation orientation, IAxisViewBuilder axisViewBuilder)
		{
			_option = option;
			_orientation = orientation;
			_axisViewBuilder = axisViewBuilder;
			_pluginCollection = coordinateSystemDefinition._pluginCollection;
		}
		public IAxisOption _option
		{
			get
			{
				return this.@__option;
			}
			private set
			{
				this.@__option = value;
			}
		}
		public PluginCollection _pluginCollection
		{
			get
			{
				return this.@__pluginCollection;
			}
			private set
			{
				this.@__pluginCollection = value;
			}
		}
		public string _coordinateSystemType
		{
			get;
			private set;
		}
		public Orientation _orientation
		{
			get;
			private set;
		}
		/// <summary>
		///Set default 2 px padding for title
		/// </summary>
		public double _getDefaultTitlePadding()
		{
			return 2.0;
		}
		/// <summary>
		///Set default 2px padding for axis
		///</summary>
		public double _getDefaultLabelPadding()
		{
			return 2.0;
		}
		/// <summary>
		/// The name must match "IAxisViewBuilder" exactly. Any other name, including
		/// "IAxisDefinition", returns null, and so does that name when the builder passed in was
		/// null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IAxisViewBuilder")
				return _axisViewBuilder;
			else
				return null;
		}
	}
}
namespace GrapeCity.DataVisualization.Chart
{

	public class _LineAxisDefinitionBuilder : IAxisDefinitionBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// A shared instance, so callers can use the builder without creating one.
		/// </summary>
		public static readonly _LineAxisDefinitionBuilder _defaultLineAxisDefinitionBuilder = new _LineAxisDefinitionBuilder();
		private string __name;
		private string __type;
		private double __priority;
		public _LineAxisDefinitionBuilder()
		{
			PluginName = "LineAxis";
			PluginType = "Axis";
			priority = 1;
		}
		public IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, Options.IAxisOption axisOption)
		{
			// Only "CartesianXy" and "MirrorCartesianXy" produce a definition. Every other
			// coordinate system type returns null, so another plugin has to handle it.
			if (plotDefinition._getCoordinateSystemType() == "CartesianXy" || plotDefinition._getCoordinateSystemType() == "MirrorCartesianXy")
			{
				Orientation orientation;
				// Orientation is swapped only when swapAxes is exactly true. In that case an X
				// axis becomes vertical and any other axis type becomes horizontal. Any other
				// swapAxes value gives the usual layout: X horizontal, everything else vertical.
				if (plotDefinition._plotConfigOption.swapAxes == true)
				{
					if (axisOption.type == AxisType.X)    // x axis
						orientation = Orientation.Vertical;
					else
						orientation = Orientation.Horizontal;
				}
				else
				{
					if (axisOption.type == AxisType.X)    // x axis
						orientation = Orientation.Horizontal;
					else
						orientation = Orientation.Vertical;
				}
				// No view builder is passed, so the definition builds its view with its default
				// line axis view builder.
				return new _LineAxisDefinition(coordinateSystemDefinition, axisOption, orientation, null);
			}
			return null;
		}
		public string PluginName
		{
			get
			{
				return this.@__name;
			}
			private set
			{
				this.@__name = value;
			}
		}
		public string PluginType
		{
			get
			{
				return this.@__type;
			}
			private set
			{
				this.@__type = value;
			}
		}
		public double priority
		{
			get
			{
				return this.@__priority;
			}
			private set
			{
				this.@__priority = value;
			}
		}
		public IQueryInterface queryInterface(string name)
		{
			// Both interface names resolve to this same builder object.
			switch (name)
			{
				case "IAxisDefinitionBuilder":
				case "IPlugin":
					return this;
				default:
					return null;
			}
		}
	}
}
namespace GrapeCity.DataVisualization.Chart
{

	public class _LineAxisViewBuilder : IAxisViewBuilder, IQueryInterface
	{
		public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
		{
			Orientation _orientation = axisDefinition._orientation;
			// A view that is not Cartesian returns null. So does an orientation that is neither
			// horizontal nor vertical.
			if (coordinateSystemView is ICartesianCoordinateSystemView)
			{
				ICartesianCoordinateSystemView cview = coordinateSystemView as ICartesianCoordinateSystemView;
				if (_orientation == Orientation.Horizontal)
					return new _HorizontalLineAxisView<ICoordinateSystemView>(cview, axisDefinition);
				else if (_orientation == Orientation.Vertical)
					return new _VerticalLineAxisView<ICoordinateSystemView>(cview, axisDefinition);
			}
			return null;
		}
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IAxisViewBuilder")
				return this;
			else
				return null;
		}
	}
}
