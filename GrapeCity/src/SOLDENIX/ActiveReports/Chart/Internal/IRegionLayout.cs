/*
 * Creates a PlotInsets context and lays a region out in given bounds with a graphics state.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System.Drawing;

	internal interface IRegionLayout
	{
		PlotInsets CreateContext();
		void Layout(RectangleF bounds, GraphicsStateBase state);
	}
}
