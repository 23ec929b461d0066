/*
 * Adapts an ICustomBorderDrawer to the IBorderDrawer interface: drawing is forwarded unchanged,
 * and measuring converts the custom result through GetCoreBorderSizes.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Axes
{
	class BorderDrawerAdapter : IBorderDrawer
	{
		private ICustomBorderDrawer customDrawer;

		private BorderDrawerAdapter() :base()
		{
		}

		public BorderDrawerAdapter(ICustomBorderDrawer handler) :base()
		{
			this.customDrawer = handler;
		}

		public void DrawBorder(RectangleF drawSpace, DrawDevice device)
		{
			customDrawer.DrawBorder(drawSpace, device);
		}

		public BorderMeasure MeasureBorder()
		{
			return customDrawer.MeasureBorder().GetCoreBorderSizes();
		}
	}
}
