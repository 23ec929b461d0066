/*
 * Creates a new annotation when the user finishes dragging a selection frame. The annotation gets
 * the viewer's current annotation kind, and its rectangle is the frame clamped to the page and
 * grown to the minimum annotation size. The new item is added to the frame's page and is selected
 * if `_selectNew` allows it. Creation mode ends afterwards unless Control alone is held. Changes
 * to the frame while dragging are ignored here.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal class AnnotationCreationBehavior : SelectionBehaviorBase
	{
		private readonly Func<bool> _selectNew;

		public AnnotationCreationBehavior(Func<bool> hitTestingEnabled, BehavioralView view, Action<Action<ViewerModel, ReportPaneModel>> getModels, IBehaviorsHost behaviorsHost, Func<bool> selectNew)
			: base(hitTestingEnabled, view, getModels, behaviorsHost)
		{
			// Read on each completed frame, not once, so the setting can change between creations.
			_selectNew = selectNew;
		}

		protected override void OnSelectionFrameChanged(Frame frame, BehaviorMouseEventArgs args)
		{

		}

		protected override void OnSelectionFinished(Frame frame, BehaviorMouseEventArgs args)
		{
			var kind = Viewer.AnnotationKind;
			var book = Viewer.Annotations;
			// When the book refuses this kind, nothing is created and creation mode stays as it
			// is.
			if (!book.CanCreate(kind))
			{
				return;;
			}
			try
			{
				// The page rectangle starts at the origin and has the page size. The frame bounds
				// are checked against it in the same units.
				var item = book.Create(kind, CreateAnnotationRect(frame.Bounds, new Rect(Point.Empty, View.PageSizeInInches)));
				book.GetPageSafe(frame.PageIndex).Items.Add(item);

				// Called only after the item is on its page, so the selection points at an item
				// that already exists.
				if (_selectNew())
				{
					book.ReplaceSelection(frame.PageIndex, item);
				}

				// Keep creation mode only if the Control key is down.
				if (args.ModifierKeys != Keys.Control)
				{
					// This is an exact comparison, so Control together with Shift or Alt still
					// ends creation mode.
					Viewer.AnnotationKind = AnnotationKind.None;
				}
			}
			catch (InvalidOperationException)
			{
				// Not enough space on the page.
			}
		}
		
		/// <summary>
		/// Clips the frame to the page, then raises its size to AnnotationItem.MinSize. Example on
		/// an 8.5×11 page: frame (-1,2)-(3,2.1) becomes left 0, top 2, width min(8.5,3)=3, height
		/// 0.1. The height is then raised to the minimum height. If that growth pushes the
		/// rectangle past the page edge, the method throws, and OnSelectionFinished skips the
		/// creation.
		/// </summary>
		private static Rect CreateAnnotationRect(Rect rect, Rect pageSize)
		{
			var left = Math.Max(rect.Left, 0);
			var top = Math.Max(rect.Top, 0);
			rect = new Rect(left, top, Math.Min(pageSize.Width - left, rect.Right - left), Math.Min(pageSize.Height - top, rect.Bottom - top));
			var newRect = new Rect(rect.Left, rect.Y, Math.Max(rect.Width, AnnotationItem.MinSize.Width), Math.Max(rect.Height, AnnotationItem.MinSize.Height));
			if (pageSize.Contains(newRect))
			{
				return newRect;
			}
			throw new InvalidOperationException("can't create annotation: not enough space");
		}
	}
}
