using System;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>The data of the viewer's ZoomChanged event: the new zoom.</summary>
	public class ZoomChangedEventArgs : EventArgs
	{
		public ZoomChangedEventArgs(double zoom)
		{
			Zoom = zoom;
		}

		/// <summary>The new zoom factor (1 is 100%).</summary>
		public double Zoom { get; }
	}
}
