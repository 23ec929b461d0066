/*
 * Selects document items under the dragged selection frame in copy-select mouse mode, both live as
 * the frame changes and once more when the drag finishes.
 */
using GrapeCity.Viewer.Common.Model;
using System.Windows.Input;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
	public sealed class CopySelectBehavior : SelectionBehaviorBase
	{
        protected override void OnSelectionFrameChanged(Frame f, MouseEventArgs mouseState)
		{
			ViewerModel.Document.SelectItems(f.PageIndex, f.Bounds, false);
		}
        protected override void OnSelectionFinished(Frame currentFrame)
		{
			ViewerModel.Document.SelectItems(currentFrame.PageIndex, currentFrame.Bounds, false);
		}

        /// <summary>
        /// The behavior activates only when a view model exists and its mouse mode is CopySelect.
        /// </summary>
        protected override bool CanActivate()
		{
			if (this.Model == null)
			{
				return false;
			}
			return this.Model.MouseMode == MouseMode.CopySelect;
		}
	}
}
