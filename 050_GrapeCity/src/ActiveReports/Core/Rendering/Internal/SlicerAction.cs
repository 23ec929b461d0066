/*
 * Wraps an array of slicer values as an action. Through IAction it reports ActionType.Slice, with
 * null bookmark, hyperlink and drillthrough.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SlicerAction : SliceAction, IAction
	{
		private readonly SlicerActionValue[] _slicers;

		public SlicerAction(SlicerActionValue[] slicers)
		{
			_slicers = slicers;
		}

		public override SlicerActionValue[] Slicers => _slicers;

		string IAction.BookmarkLink	=> null;

		string IAction.HyperLink
		{
			get { return null; }
		}

		IDrillthrough IAction.Drillthrough
		{
			get { return null; }
		}

		ActionType IAction.ActionType
		{
			get { return ActionType.Slice; }
		}

		/// <summary>
		/// The action counts as empty when the array has no elements.
		/// </summary>
		internal override bool IsEmpty => Slicers.Length == 0;
	}
}
