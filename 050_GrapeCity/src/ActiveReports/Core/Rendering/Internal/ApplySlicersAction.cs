/*
 * Packages a set of slicer values and a target bookmark as an apply-parameters action, exposing
 * the bookmark as the IAction bookmark link with no hyperlink or drillthrough.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	sealed class ApplySlicersAction : ApplyParametersAction, IAction
	{
		private readonly ApplyParametersActionValue[] _slicers;
		private readonly string _targetBookmark;

		public ApplySlicersAction(ApplyParametersActionValue[] slicers, string targetBookmark)
		{
			_slicers = slicers;
			_targetBookmark = targetBookmark;
		}

		public override ApplyParametersActionValue[] Parameters => _slicers;

		public override string TargetBookmark => _targetBookmark;

		string IAction.BookmarkLink => TargetBookmark;

		string IAction.HyperLink => null;

		IDrillthrough IAction.Drillthrough => null;

		ActionType IAction.ActionType => ActionType.ApplyParameters;

		/// <summary>
		/// Slicers without a bookmark, or a bookmark without slicers, still count as non-empty.
		/// </summary>
		internal override bool IsEmpty => Parameters.Length == 0 && string.IsNullOrEmpty(TargetBookmark);
	}
}
