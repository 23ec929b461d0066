using System.Drawing;
using GrapeCity.ActiveReports.Chart;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class BorderDrawerAdapter : IRegionLayout
	{
		private ICustomBorderDrawer _drawer;

		/// <summary>
		/// Kept private so the adapter always holds a drawer.
		/// </summary>
		private BorderDrawerAdapter()
		{
		}

		public BorderDrawerAdapter(ICustomBorderDrawer drawer)
		{
			_drawer = drawer;
		}

		public void Layout(RectangleF bounds, GraphicsStateBase state)
		{
			// The drawer gets the canvas the chart is drawn on; a state that draws on no canvas
			// has nothing to give it.
			ProjectedCanvasRenderer renderer = state as ProjectedCanvasRenderer;
			if (renderer != null)
			{
				_drawer.DrawBorder(bounds, renderer.Canvas);
			}
		}

		public PlotInsets CreateContext()
		{
			// Border size comes from the drawer and passes through the same inset conversion,
			// including its Top and Right mapping.
			return _drawer.MeasureBorder().ToEngineBorder();
		}
	}
}
