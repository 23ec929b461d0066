/*
 * Selects report document items inside the selection frame both while the frame changes and when
 * it is finished, so the selection follows the drag as it goes. Both calls pass the frame's page
 * index and bounds.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class CopySelectBehavior : SelectionBehaviorBase
	{
		public CopySelectBehavior(Func<bool> canActivate, BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> callback, IBehaviorsHost host)
			: base(canActivate, view, callback, host)
		{
		}

		protected override void OnSelectionFrameChanged(Frame frm, BehaviorMouseEventArgs e)
		{
			Viewer.Document.SelectItems(frm.PageIndex, frm.Bounds, false);
		}

		protected override void OnSelectionFinished(Frame frm, BehaviorMouseEventArgs e)
		{
			Viewer.Document.SelectItems(frm.PageIndex, frm.Bounds, false);
		}
	}
}
