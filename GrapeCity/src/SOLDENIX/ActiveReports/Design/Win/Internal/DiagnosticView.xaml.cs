/*
 * Event data that pairs a TextSource update reason with horizontal and vertical deltas, held in
 * public fields the constructor fills.
 */
using System;
using VelneNo.Editor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TextSourceUpdateEventArgs : EventArgs
	{
		public VelneNo.Editor.TextSource.UpdateReason Reason;
		public int DeltaX;
		public int DeltaY;

		public TextSourceUpdateEventArgs(VelneNo.Editor.TextSource.UpdateReason reason, int deltaX, int deltaY)
		{
			this.Reason = reason;
			this.DeltaX = deltaX;
			this.DeltaY = deltaY;
		}
	}
}
