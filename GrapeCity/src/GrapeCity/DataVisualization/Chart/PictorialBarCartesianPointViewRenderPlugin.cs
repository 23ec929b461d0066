/*
 * Builds pictorial bar point renderers: asked for type "Point" with an owner that is a bar
 * cartesian plot view, it returns a new _PictorialBarCartesianPointViewRender built from the
 * option's arguments, and every other type or owner gets null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class PictorialBarCartesianPointViewRenderPlugin : IViewRenderBuilder, IQueryInterface, IPlugin
	{
		public PictorialBarCartesianPointViewRenderPlugin()
		{
			this.PluginName = "PictorialBarCartesianPointViewRender";
			this.PluginType = "ViewRender";
			this.priority = 0;
		}

		public IViewRender _buildViewRender(string type, IView owner, IConfigPluginOption option)
		{
			switch(type)
			{
				case "Point":
					if (owner is IPlotView)
					{
						var barOwner = (owner as IPlotView) as IBarCartesianPlotView;
						if (barOwner == null)
							return null;
						return new _PictorialBarCartesianPointViewRender(fillOption(option));
					}
					return null;
			}
			return null;
		}

		public string PluginName
		{
			get;
			private set;
		}

		public string PluginType
		{
			get;
			private set;
		}

		public double priority
		{
			get;
			private set;
		}

		public IQueryInterface queryInterface(string name)
		{
			switch(name)
			{
				case "IPlugin":
				case "IViewRenderBuilder":
					return this;
			}
			return null;
		}

		/// <summary>
		/// Arguments already of the pictorial-bar type pass through unchanged, other non-null
		/// arguments are wrapped from their option() with false as the second argument, and a null
		/// option or null arguments gives null.
		/// </summary>
		private IPictorialBarPluginArgumentsOption fillOption(IConfigPluginOption value)
		{
			if (value == null)
				return null;
			var o = value.arguments;
			if (o is IPictorialBarPluginArgumentsOption)
				return o as IPictorialBarPluginArgumentsOption;
			if (value.arguments != null)
				return new _PictorialBarPluginArgumentsOption(o.option(), false);
			return null;
		}
	}
}
