/*
 * Adapts an ICustomBorderDrawer to ICustomBorderDrawer2. It draws on the Renderer3d canvas, which
 * the cast requires of the device, and converts BorderSizes to Margins2.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class CustomBorderDrawerAdapter : ICustomBorderDrawer2
	{
		private ICustomBorderDrawer borderDrawer;

		private CustomBorderDrawerAdapter()
		{
		}
		public CustomBorderDrawerAdapter(ICustomBorderDrawer handler)
		{
			this.borderDrawer = handler;
		}

		public void DrawBorder(RectangleF drawSpace, ProjectionRenderer device)
		{
			borderDrawer.DrawBorder(drawSpace, ((Renderer3d)device).Canvas);
		}

		public Margins2 MeasureBorder()
		{
			return borderDrawer.MeasureBorder().GetCoreBorderSizes();
		}
	}
}
