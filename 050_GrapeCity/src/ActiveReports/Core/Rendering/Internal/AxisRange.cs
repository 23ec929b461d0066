/*
 * Marks a band on a chart axis between StartValue and EndValue. Prepare finds the axis that
 * actually places the band, and ChartWall uses that axis to decide which wall draws the band and
 * whether it goes below or above the gridlines.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class AxisRange : ChartElement
	{
		private ChartAxis primaryAxis;
		private AxisList adjacentAxes = new AxisList();
		private bool drawOnTopOfGridLines;
		private double startValue, endValue;
		internal ChartAxis ResolvedAxis;


		#region Properties

		public ChartAxis PrimaryAxis
		{
			get { return primaryAxis; }
			set
			{
				primaryAxis = value;
			}
		}

		public double StartValue
		{
			get { return startValue; }
			set
			{
				startValue = value;
			}
		}

		public double EndValue
		{
			get { return endValue; }
			set
			{
				endValue = value;
			}
		}

		public AxisList AdjacentAxes
		{
			get { return adjacentAxes; }
			set
			{
				adjacentAxes = value;
			}
		}

		public bool DrawOnTopOfGridLines
		{
			get { return drawOnTopOfGridLines; }
			set
			{
				drawOnTopOfGridLines = value;
			}
		}

		#endregion Properties

		public override void Prepare(ChartMeasureDevice device)
		{

			base.Prepare(device);

			// Cleared first so that a range whose PrimaryAxis was set to null keeps no axis
			// resolved from an earlier Prepare.
			ResolvedAxis = null;
			if (primaryAxis != null)
			{
				ChartAxis v = primaryAxis;
				// Follows the PlacementAxis chain to its last link. For example, if A is placed on
				// B and B on C, the result is C.
				while (v.PlacementAxis != null)
					v = v.PlacementAxis;
				ResolvedAxis = v;
			}
			// Sets the refresh flag on the graphics backdrop after each Prepare.
			if (Backdrop != null)
				Backdrop.GraphicsBackdrop.NeedsRefresh = true;
		}
	}
}
