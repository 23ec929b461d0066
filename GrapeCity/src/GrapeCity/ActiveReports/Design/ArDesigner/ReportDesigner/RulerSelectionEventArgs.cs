/*
 * Carries a ruler selection change: the previous and the new selection rectangles and the band
 * index that the view's ruler selection handlers read.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal sealed class RulerSelectionEventArgs : EventArgs
	{
		public RulerSelectionEventArgs(Rectangle currentSelection, Rectangle newSelection, int bandIndex)
		{
			CurrentSelection = currentSelection;
			NewSelection = newSelection;
			BandIndex = bandIndex;
		}

		public Rectangle CurrentSelection { get; }
		public Rectangle NewSelection { get; }
		public int BandIndex { get; }
	}
}
