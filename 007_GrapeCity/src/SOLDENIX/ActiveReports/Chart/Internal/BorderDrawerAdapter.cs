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
			_drawer.DrawBorder(bounds, state);
		}

		public PlotInsets CreateContext()
		{
			// Border size comes from the drawer and passes through the same inset conversion,
			// including its Top and Right mapping.
			return _drawer.MeasureBorder().ToEngineBorder();
		}
	}
}
