/*
 * Holds one component's placement in the dock. The first constructor makes a docked entry aligned
 * Near, Center or Far. The second makes a floating entry with a chart alignment and margins
 * clamped to be non-negative. Each constructor fills the other mode's fields with fixed defaults.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	using Alignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment;
	/// <summary>
	/// Layout parameters structure 
	/// </summary>
	internal struct DockPlacement
	{
		public bool IsFloating;
		public DockPanel.Alignment Alignment;
		public Alignment FloatingAlignment;
        public int MarginX, MarginY;
		
		public DockPlacement(DockPanel.Alignment alignment)
		{
			IsFloating = false;
			Alignment = alignment;
			FloatingAlignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto;
            MarginX = MarginY = 0;
		}

		public DockPlacement(Alignment alignment, int marginX, int marginY)
		{
			IsFloating = true;
			FloatingAlignment = alignment;
            MarginX = System.Math.Max(0, marginX);
            MarginY = System.Math.Max(0, marginY);
			Alignment = DockPanel.Alignment.Near;
		}
	}
}
