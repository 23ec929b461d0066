/*
 * Supplies the point renderer for pictorial bar charts. `_buildViewRender` answers only requests
 * of type "Point" whose owner is a plot view that is also a bar cartesian plot view, and returns
 * null for every other request. It passes the new renderer the plugin's arguments, converted to
 * the pictorial bar options type.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class PictorialBarCartesianPointViewRenderPlugin :
		IViewRenderBuilder,
		IQueryInterface,
		IPlugin
	{
		public PictorialBarCartesianPointViewRenderPlugin()
		{
			this.name = "PictorialBarCartesianPointViewRender";
			this.type = "ViewRender";
			this.priority = 0;
		}
		public IViewRender _buildViewRender(string type, IView owner, IConfigPluginOption option)
		{
			if ((type == "Point" && owner is IPlotView plotView && plotView is IBarCartesianPlotView) == false)
				return null;
			return new _PictorialBarCartesianPointViewRender(this._resolveOption(option));
		}
		public string name { get; private set; }
		public string type { get; private set; }
		public double priority { get; private set; }
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IPlugin" || name == "IViewRenderBuilder")
				return this;
			return null;
		}
		private IPictorialBarPluginArgumentsOption _resolveOption(IConfigPluginOption option)
		{
			var arg = option?.arguments;
			if (arg == null)
				return null;
			// Arguments already of the pictorial bar type pass through unchanged; any other kind
			// is rebuilt from its raw `option()` data, and absent arguments give the renderer
			// null.
			if(arg is IPictorialBarPluginArgumentsOption == true)
			{
				return arg as IPictorialBarPluginArgumentsOption;
			}
			return new _PictorialBarPluginArgumentsOption(arg.option(), false);
		}
	}
}
