/*
 * When a selection drag finishes, creates an annotation of the viewer's current kind inside the
 * dragged frame and adds it to that frame's page. The frame is first clamped to the page, grown to
 * the minimum annotation size and checked against the page bounds. The new item can then be made
 * the selection, and the annotation kind is reset to None unless Control is held. Drag updates
 * before the release are ignored, and when no room is left the InvalidOperationException is
 * swallowed, so no item is added and the kind stays set.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
    internal class AnnotationCreationBehavior : SelectionBehaviorBase
    {
        /// <summary>
        /// Invoked on every creation rather than read once, so the caller's current answer decides
        /// whether the new item becomes the selection.
        /// </summary>
        private readonly Func<bool> _selectNew;
        public AnnotationCreationBehavior(Func<bool> canActivate, BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, IBehaviorsHost host, Func<bool> selectNew) : base(canActivate, view, getModels, host)
        {
            _selectNew = selectNew;
        }

        /// <summary>
        /// Left empty: nothing is drawn or created while the frame is still being dragged.
        /// </summary>
        protected override void OnSelectionFrameChanged(Frame f, BehaviorMouseEventArgs mouseState)
        {
        }

        protected override void OnSelectionFinished(Frame currentFrame, BehaviorMouseEventArgs mouseState)
        {
            var kind = Viewer.AnnotationKind;
            var annotations = Viewer.Annotations;
            if(!annotations.CanCreate(kind))
                return;

            try
            {
                // The page rectangle starts at the origin and has the page size in inches, and the
                // frame bounds are clamped against it.
                var item = annotations.Create(kind, CreateAnnotationRect(currentFrame.Bounds,
                    new GrapeCity.Viewer.Common.Rect(Point.Empty, View.PageSizeInInches)));
                    annotations.GetPageSafe(currentFrame.PageIndex).Items.Add(item);
                    if (_selectNew.Invoke())
                        annotations.ReplaceSelection(currentFrame.PageIndex, item);
                    // Only Control alone counts, since the comparison is for equality; holding it
                    // keeps the kind active so another annotation of the same kind can be drawn.
                    if (mouseState.ModifierKeys == System.Windows.Forms.Keys.Control)
                        return;

                    Viewer.AnnotationKind = AnnotationKind.None;
            }
            catch (InvalidOperationException)
            {
                // nothing to do. return back to selection when annotation layer is not enough space for new one.
            }
        }

        /// <summary>
        /// Moves a negative left or top to 0, cuts the size at the page edges, then grows each side
        /// to AnnotationItem.MinSize; e.g. left -1, right 3 on an 8.5-wide page gives x 0, width
        /// min(8.5, 3) = 3; if the grown rectangle sticks out of the page it throws.
        /// </summary>
        private static GrapeCity.Viewer.Common.Rect CreateAnnotationRect(GrapeCity.Viewer.Common.Rect candidate, GrapeCity.Viewer.Common.Rect pageRect)
        {
            var x = Math.Max(candidate.Left, 0);
            var y = Math.Max(candidate.Top, 0);
            candidate = new GrapeCity.Viewer.Common.Rect(x, y, Math.Min(pageRect.Width - x, candidate.Right - x), Math.Min(pageRect.Height - y, candidate.Bottom - y));
            var normalized = new GrapeCity.Viewer.Common.Rect(candidate.Left, candidate.Y,
                                                 Math.Max(candidate.Width, AnnotationItem.MinSize.Width),
                                                 Math.Max(candidate.Height, AnnotationItem.MinSize.Height));
            if (pageRect.Contains(normalized))
                return normalized;
            throw new InvalidOperationException("can't create annotation: not enough space");
        }
    }
}
