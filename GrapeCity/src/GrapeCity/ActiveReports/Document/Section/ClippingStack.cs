using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Document.Section
{
	public sealed class ClippingStack
	{
		/// <summary>
		/// Null means no clipping: IsRectOutside then reports nothing as outside.
		/// </summary>
		private RectangleF? m_clipRect = null;

		private readonly Stack<RectangleF> ClipStack = new Stack<RectangleF>();

		internal ClippingStack()
		{
		}

		/// <summary>
		/// Saves the current clippling rectangle on a stack.
		/// </summary>
		public void PushClipRect()
		{
			// Nothing is pushed when no clip is set, so the next PopClipRect restores whatever
			// lies below, or null if the stack is empty.
			if (m_clipRect != null)
				ClipStack.Push((RectangleF)m_clipRect);
		}

		/// <summary>
		/// Restores the top clipping rectangle from the stack.
		/// </summary>
		public void PopClipRect()
		{
			// Popping an empty stack clears the clip instead of throwing.
			if (ClipStack.Count > 0)
				m_clipRect = ClipStack.Pop();
			else
				m_clipRect = null;
		}

		/// <summary>
		/// Intersects current clipping rectangle with a new one and saves the result.
		/// </summary>
		/// <param name="intersectClip">New clipping rectangle.</param>
		public void IntersectClipRect(RectangleF intersectClip)
		{
			// if the clipping rect already exists, intersect it with the new one
			if (m_clipRect != null)
			{
				var r = (RectangleF)m_clipRect;
				// With no overlap this yields RectangleF.Empty (origin, zero size), not null, so
				// clipping stays active.
				r.Intersect(intersectClip);
				m_clipRect = r;
			}
			else
				m_clipRect = intersectClip;
		}

		/// <summary>
		/// Intersects current clipping rectangle with a new one and saves the result.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public void IntersectClipRect(float x, float y, float width, float height)
		{
			IntersectClipRect(new RectangleF(x, y, width, height));
		}

		private static bool OutsideRect(RectangleF pcr, float elementX, float elementY,
			float elementWidth, float elementHeight)
		{
			// A negative width or height is never reported as outside.
			if (elementWidth < 0 || elementHeight < 0)
				return false;

			float right = elementX + elementWidth;
			float left = elementX;
			float top = elementY;
			float bottom = elementY + elementHeight;

			// Edges are inclusive. Example: clip Left 10, element x 5 and width 5 gives right 10
			// >= 10, so the element counts as inside.
			if (right >= pcr.Left)
			{
				if (left <= pcr.Right)
				{
					if (bottom >= pcr.Top)
					{
						if (top <= pcr.Bottom)
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Checks whether the rectangle determined by the parameters is outside of the current clipping rectangle.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns>True if the specified rectangle is outside of the current clipping rectangle.</returns>
		public bool IsRectOutside(float x, float y, float width, float height)
		{
			if (m_clipRect == null)
				return false;
			return OutsideRect((RectangleF)m_clipRect, x, y, width, height);
		}

		/// <summary>
		/// Checks whether the specified rectangle is outside of the current clipping rectangle.
		/// </summary>
		/// <param name="rect">The rectangle to check</param>
		/// <returns>True if the specified rectangle is outside of the current clipping rectangle.</returns>
		public bool IsRectOutside(RectangleF rect)
		{
			return IsRectOutside(rect.X, rect.Y, rect.Width, rect.Height);
		}
	}
}
