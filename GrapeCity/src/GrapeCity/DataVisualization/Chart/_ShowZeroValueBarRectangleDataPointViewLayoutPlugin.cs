namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;

	#region Class _ShowZeroValueBarRectangleDataPointViewLayoutPlugin

	/// <summary>
	/// An array of data points is visualized by a sequential set of colored rectangles.
	/// </summary>
	public class _ShowZeroValueBarRectangleDataPointViewLayoutPlugin :
		_BaseBarRectangleDataPointViewLayout, IViewLayoutBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// The shared default instance of the plugin.
		/// </summary>
		public static readonly _ShowZeroValueBarRectangleDataPointViewLayoutPlugin defaultPlugin = new _ShowZeroValueBarRectangleDataPointViewLayoutPlugin();

		/// <summary>
		/// Initializes an instance of the <see cref="_ShowZeroValueBarRectangleDataPointViewLayoutPlugin"/>class.
		/// </summary>
		public _ShowZeroValueBarRectangleDataPointViewLayoutPlugin()
		{
			PluginName = "ShowZeroValueDataPointViewLayout";
			PluginType = "ViewLayout";
			// This priority is 10, compared with 0 for the grid line plugin.
			priority = 10;
		}

		/// <summary>
		/// Gets the name of the plugin.
		/// </summary>
		public string PluginName { get; private set; }

		/// <summary>
		/// Gets the type of the plugin.
		/// </summary>
		public string PluginType { get; private set; }

		/// <summary>
		/// Gets the priority of the plugin.
		/// </summary>
		public double priority { get; private set; }

		/// <summary>
		/// Returns a copy of the rectangle whose empty height (or width when swapped) is set to one.
		/// </summary>
		/// <param name="rectangle">The rectangle of the data point.</param>
		/// <param name="swap">Whether the axes are swapped.</param>
		/// <returns>The adjusted rectangle.</returns>
		public override IRectangle layout(IRectangle rectangle, bool swap)
		{
			// The rectangle is cloned so the caller's rectangle keeps its original size; only the
			// returned copy is adjusted.
			IRectangle r = rectangle.clone();
			// Only the dimension along the value axis is widened: height when not swapped, width
			// when swapped. A zero or negative size becomes exactly one, so a bar of height 0 or
			// -3 is drawn one unit tall and stays visible.
			if (r.height <= 0 && !swap)
			{
				r.height = 1;
			}
			else if (r.width <= 0 && swap)
			{
				r.width = 1;
			}

			// Rectangles with a positive size along the value axis are returned unchanged apart
			// from being a copy.
			return r;
		}

		/// <summary>
		/// Returns this plugin for bar plots drawn as rectangles; otherwise null.
		/// </summary>
		/// <param name="owner">The owner view model.</param>
		/// <returns>This plugin or null.</returns>
		public IQueryInterface buildViewLayout(IViewModel owner)
		{
			var plot = _PlotViewModelUtility._toPlotView(owner);
			// The plugin applies only to bar plots drawn as rectangles. For any other plot, null
			// is returned so that this layout is not used.
			if ((plot as IBarCartesianPlotView) != null && (plot as IBarCartesianPlotView)._isRectangleBar())
			{
				return this;
			}

			return null;
		}

		/// <summary>
		/// Returns the object that implements the named interface.
		/// </summary>
		/// <param name="name">The interface name.</param>
		/// <returns>The implementing object.</returns>
		public override IQueryInterface queryInterface(string name)
		{
			// The plugin answers for its own builder and plugin names. All other names are passed
			// on to the base layout class.
			if (name == "IViewLayoutBuilder" || name == "IPlugin")
			{
				return this;
			}

			return base.queryInterface(name);
		}
	}

	#endregion

	#region Class SjsGridLineDisplayPolicyPlugin 

	/// <summary>
	/// Define the grid line display policy.
	/// </summary>
	public class SjsGridLineDisplayPolicyPlugin : IGridLineDisplayPolicy, IGridLineDisplayPolicyBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public SjsGridLineDisplayPolicyPlugin()
		{
			PluginName = "SjsGridLineDisplayPolicyPlugin";
			PluginType = "GridLineDisplayPolicyBuilder";
			priority = 0;
		}

		/// <summary>
		/// Gets the name of the plugin.
		/// </summary>
		public string PluginName { get; private set; }

		/// <summary>
		/// Gets the type of the plugin.
		/// </summary>
		public string PluginType { get; private set; }

		/// <summary>
		/// Gets the priority of the plugin.
		/// </summary>
		public double priority { get; private set; }

		/// <summary>
		/// Gets the value indicating whether to display grid lines for the axis.
		/// </summary>
		/// <param name="axisPosition">The position of the axis to display grid lines.</param>
		/// <param name="context">The render context.</param>
		/// <returns>whether to display grid lines for the axis.</returns>
		public bool _shouldDisplay(AxisPosition axisPosition, IRenderContext context)
		{
			// Grid lines are drawn only in passes that do not draw labels. The axis position is
			// not consulted, so every axis gets the same answer.
			if (!context._renderLabel)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns an object of the <see cref="IGridLineDisplayPolicyBuilder"/> type.
		/// </summary>
		/// <returns>An object of the <see cref="IGridLineDisplayPolicyBuilder"/> type.</returns>
		public IGridLineDisplayPolicy _buildGridLineDisplayPolicy()
		{
			// The plugin acts as its own policy, so every build returns this same instance.
			return this;
		}

		/// <summary>
		/// Returns the object that implements the named interface.
		/// </summary>
		/// <param name="name">The interface name.</param>
		/// <returns>The implementing object, or null.</returns>
		public IQueryInterface queryInterface(string name)
		{
			// Only "IPlugin" resolves here. Any other name, including the policy interfaces,
			// yields null.
			if (name == "IPlugin")
			{
				return this;
			}

			return null;
		}
	}

	#endregion
}
