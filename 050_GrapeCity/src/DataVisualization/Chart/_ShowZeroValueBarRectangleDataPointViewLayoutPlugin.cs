/*
 * Keeps rectangular bars with a zero or negative size visible by giving them a one-unit extent.
 * buildViewLayout offers this instance only for view models that resolve to an
 * IBarCartesianPlotView drawing rectangle bars. The static constructor creates the shared
 * defaultPlugin once. queryInterface answers the builder and plugin names itself and defers all
 * others to the base layout.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ShowZeroValueBarRectangleDataPointViewLayoutPlugin.
	/// </summary>
	public class _ShowZeroValueBarRectangleDataPointViewLayoutPlugin : _BaseBarRectangleDataPointViewLayout,
		IViewLayoutBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// defaultPlugin
		/// </summary>
		public static readonly _ShowZeroValueBarRectangleDataPointViewLayoutPlugin defaultPlugin;

		/// <summary>
		/// Static initializer
		/// </summary>
		static
		_ShowZeroValueBarRectangleDataPointViewLayoutPlugin()
		{
			// Created once at type initialization and shared by every caller of defaultPlugin.
			defaultPlugin = new _ShowZeroValueBarRectangleDataPointViewLayoutPlugin();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public
		_ShowZeroValueBarRectangleDataPointViewLayoutPlugin()
		{
			name = "ShowZeroValueDataPointViewLayout";
			type = "ViewLayout";
			// Fixed plugin identity with priority 10.
			priority = 10.0;
		}

		/// <summary>
		/// layout
		/// </summary>
		/// <param name="rectangle">rectangle</param>
		/// <param name="swap">swap</param>
		/// <returns></returns>
		public override
		IRectangle layout(IRectangle rectangle, bool swap)
		{
			// The rectangle returned by clone() is edited, not the caller's rectangle.
			var r = rectangle.clone();
			// swap picks which dimension is checked: width when true, height when false. For
			// example, height 0 with swap false becomes 1 and width is untouched. A non-positive
			// width with swap false stays as it is.
			if (r.width <= 0 && swap)
			{
				r.width = 1;
			}
			else if (r.height <= 0 && !swap)
			{
				r.height = 1;
			}
			return r;
		}

		/// <summary>
		/// buildViewLayout
		/// </summary>
		/// <param name="owner">owner</param>
		/// <returns></returns>
		public
		IQueryInterface
		buildViewLayout(IViewModel owner)
		{
			// Each failed check returns null, so this builder declines anything but rectangle bars
			// in a bar Cartesian plot.
			var plotView = _PlotViewModelUtility._toPlotView(owner);
			if (plotView == null)
			{
				return null;
			}
			if (!(plotView is IBarCartesianPlotView))
			{
				return null;
			}
			if (!(plotView as IBarCartesianPlotView)._isRectangleBar())
			{
				return null;
			}
			return this;
		}

		/// <summary>
		/// name
		/// </summary>
		public string name
		{
			private set;
			get;
		}

		/// <summary>
		/// type
		/// </summary>
		public string type
		{
			private set;
			get;
		}

		/// <summary>
		/// priority
		/// </summary>
		public double priority
		{
			private set;
			get;
		}

		/// <summary>
		/// queryInterface
		/// </summary>
		public override
		IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IViewLayoutBuilder": 
				case "IPlugin": 
					return this;
				default: 
					// Names other than the builder and plugin interfaces go to the base layout
					// class.
					return base.queryInterface(name);
			}
		}


	}
}
