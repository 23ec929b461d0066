/*
 * Contract for tracking which lines changed during an update, exposed as first and last changed
 * line numbers. It also holds a notification state and a selected block rectangle, and BeginUpdate
 * takes the reason for the update.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ILineChangeTracker : VelneNo.Common.INotify, VelneNo.Common.IUpdate
	{
		int BeginUpdate(VelneNo.Editor.TextSource.UpdateReason reason);
		void LinesChanged(int first, int last);
		void LinesChanged(int first, int last, bool modified);
		VelneNo.Editor.TextSource.NotifyState State { get; set; }
		int FirstChanged { get; }
		int LastChanged { get; }
		Rectangle SelectBlockRect { get; }
	}
}
