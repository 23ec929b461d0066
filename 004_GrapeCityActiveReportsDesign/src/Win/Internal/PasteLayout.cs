/*
 * Returns the offset for a pasted group of rectangles: it centres the group in the container,
 * clamps it so nothing starts left of or above the origin, then shifts it by shiftStep while the
 * primary rectangle lands on a sibling's location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PasteLayout
	{
		public static SizeF Paste(IEnumerable<RectangleF> newControls, int primaryIndex, SizeF containerSize,
			IEnumerable<RectangleF> siblings, SizeF shiftStep, float epsilon)
		{
			RectangleF groupBounds = newControls.Aggregate(RectangleF.Union);
			RectangleF containerBounds = new(PointF.Empty, containerSize);
			// For example, with container width 100 and a group spanning X 10..30, the offset is 0
			// - 10 + (100 - 20) / 2 = 30, so the left edge moves to 40.
			var groupOffset = new SizeF(
				containerBounds.Left - groupBounds.Left + (containerBounds.Width - groupBounds.Width) / 2,
				containerBounds.Top - groupBounds.Top + (containerBounds.Height - groupBounds.Height) / 2);
			var primaryBounds = newControls.ElementAt(primaryIndex);
			bool sameLocation = true;
			while (sameLocation)
			{
				// Seeded with zero, so each component is either zero or the most negative position
				// after offsetting; subtracting it moves an X of -5 to 0.
				var adjustment = newControls
					.Aggregate(new SizeF(0, 0), (acc, rect) => new SizeF(
						Math.Min(acc.Width, rect.X + groupOffset.Width),
						Math.Min(acc.Height, rect.Y + groupOffset.Height)));
				groupOffset -= adjustment;
				// Ends the loop once the clamp's magnitude matches shiftStep on both axes,
				// ignoring sign.
				if (FloatsAbsEqual(adjustment.Width, shiftStep.Width, epsilon) && FloatsAbsEqual(adjustment.Height, shiftStep.Height, epsilon))
				{
					break;
				}
				PointF primarySelectionLocation = primaryBounds.Location + groupOffset;
				sameLocation = siblings.Any(s =>
					FloatsEqual(s.Location.X, primarySelectionLocation.X, epsilon) &&
					FloatsEqual(s.Location.Y, primarySelectionLocation.Y, epsilon));
				if (sameLocation)
				{
					groupOffset = new SizeF(groupOffset.Width + shiftStep.Width, groupOffset.Height + shiftStep.Height);
				}
			}
			return groupOffset;
		}

		private static bool FloatsEqual(float f1, float f2, float epsilon) => Math.Abs(f1 - f2) <= epsilon;

		private static bool FloatsAbsEqual(float f1, float f2, float epsilon) => Math.Abs(Math.Abs(f1) - Math.Abs(f2)) <= epsilon;
	}
}
