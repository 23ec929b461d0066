/*
 * Decides which dimension callouts to show while a control is moved or resized, based on the grab
 * point and on how close the control sits to its parent's edges.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal static class DecorationHelper
	{
		/// <summary>
		/// Returns a LocationHelperType corresponding to a given <see cref="HitTestPoints"/>
		/// and constraints determined by the two rectangles.
		/// </summary>
		public static LocationHelperType GetHelperLinesToShow(HitTestPoints ht, RectangleF parent, RectangleF child)
		{
			LocationHelperType helperType = LocationHelperType.None;
			// Resizing from the top or bottom shows the height, from the left or right it shows
			// the width, and from any other resize point it shows the Size flags.
			if (BehaviorsImpl.IsResize(ht))
			{
				switch (ht)
				{
					case HitTestPoints.HitTop:
					case HitTestPoints.HitBottom:
						helperType |= LocationHelperType.Height;
						break;
					case HitTestPoints.HitLeft:
					case HitTestPoints.HitRight:
						helperType |= LocationHelperType.Width;
						break;
					default:
						helperType |= LocationHelperType.Size;
						break;
				}
			}

			// Side flags follow the grabbed edge or corner, and moving enables every side; the two
			// switches let a corner set both a horizontal and a vertical side.
			LocationHelperType sidesType = LocationHelperType.None;
			switch (ht)
			{
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitUpperLeft:
				case HitTestPoints.HitLowerLeft:
					sidesType |= LocationHelperType.Left;
					break;
				case HitTestPoints.HitRight:
				case HitTestPoints.HitUpperRight:
				case HitTestPoints.HitLowerRight:
					sidesType |= LocationHelperType.Right;
					break;
				case HitTestPoints.HitMove:
					sidesType |= LocationHelperType.Sides;
					break;
			}
			switch (ht)
			{
				case HitTestPoints.HitTop:
				case HitTestPoints.HitUpperLeft:
				case HitTestPoints.HitUpperRight:
					sidesType |= LocationHelperType.Top;
					break;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitLowerLeft:
				case HitTestPoints.HitLowerRight:
					sidesType |= LocationHelperType.Bottom;
					break;
			}
			// A side distance is kept only when the child lies within a quarter of the parent's
			// extent of that edge, with a floor of 2; with a parent 100 wide and starting at 0, a
			// child at Left 30 drops the Left flag because 30 > 25.
			float minHSize = Math.Max(parent.Width / 4, 2);
			float minVSize = Math.Max(parent.Height / 4, 2);
			if ((sidesType & LocationHelperType.Left) != 0 && child.Left > parent.Left+minHSize)
				sidesType &= ~LocationHelperType.Left;
			if ((sidesType & LocationHelperType.Top) != 0 && child.Top > parent.Top+minVSize)
				sidesType &= ~LocationHelperType.Top;
			if ((sidesType & LocationHelperType.Right) != 0 && child.Right < parent.Right-minHSize)
				sidesType &= ~LocationHelperType.Right;
			if ((sidesType & LocationHelperType.Bottom) != 0 && child.Bottom < parent.Bottom-minVSize)
				sidesType &= ~LocationHelperType.Bottom;
			return helperType | sidesType;
		}
	}
}
