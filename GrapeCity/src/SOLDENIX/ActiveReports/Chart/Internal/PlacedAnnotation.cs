/*
 * Positions an annotation box from data coordinates and pins subscribed points to its slots.
 * ResolvePosition maps X and Y through the axes into a plot position, then gives each live
 * subscriber in each slot the point that GetPoint returns for that slot. ComputeAnchorOffset turns
 * a point in the box's own frame into plot coordinates by subtracting the anchor, rotating by
 * Angle and adding that position. Subscribers are held by weak reference, and subscribing marks a
 * point Selected.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Annotations;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class PlacedAnnotation : PlotElement
	{
		private float x;

		private float y;

		private float positionX;

		private float positionY;

		private float width;

		private float height;

		private float angle;

		private AnchorPlacementType anchorPlacement;

		/// <summary>
		/// cos and sin cache the value of Angle; their defaults of 1 and 0 match an angle of 0.
		/// </summary>
		private double cos = 1.0;

		private double sin;

		/// <summary>
		/// Holds one list of weak references per slot. The array must already be long enough for
		/// every slot used, and a slot's list is created on its first Subscribe.
		/// </summary>
		internal ArrayList[] subscribers;

		public float X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
			}
		}

		public float Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
			}
		}

		public float Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public float Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		public float Angle
		{
			get
			{
				return angle;
			}
			set
			{
				angle = value;
				double radians = angle / 180f * Math.PI;
				sin = Math.Sin(radians);
				cos = Math.Cos(radians);
			}
		}

		public AnchorPlacementType AnchorPlacement
		{
			get
			{
				return anchorPlacement;
			}
			set
			{
				anchorPlacement = value;
			}
		}

		internal abstract PointF GetPoint(int slot);

		public abstract int SlotCount
		{
			get;
		}

		public PlacedAnnotation()
		{
			AnchorPlacement = AnchorPlacementType.Center;
		}

		internal Vector22 ComputeAnchorOffset(Vector22 point)
		{
			// The anchor is measured in the box frame with y pointing up: Bottom anchors sit at y
			// = 0 and Top anchors at Height. A placement not listed here keeps Zero, the same as
			// BottomLeft.
			Vector22 anchor = Vector22.Zero;
			switch (AnchorPlacement)
			{
			case AnchorPlacementType.Bottom:
				anchor = new Vector22(Width / 2f, 0f);
				break;
			case AnchorPlacementType.BottomLeft:
				anchor = new Vector22(0f, 0f);
				break;
			case AnchorPlacementType.BottomRight:
				anchor = new Vector22(Width, 0f);
				break;
			case AnchorPlacementType.Center:
				anchor = new Vector22(Width / 2f, Height / 2f);
				break;
			case AnchorPlacementType.Left:
				anchor = new Vector22(0f, Height / 2f);
				break;
			case AnchorPlacementType.Right:
				anchor = new Vector22(Width, Height / 2f);
				break;
			case AnchorPlacementType.Top:
				anchor = new Vector22(Width / 2f, Height);
				break;
			case AnchorPlacementType.TopLeft:
				anchor = new Vector22(0f, Height);
				break;
			case AnchorPlacementType.TopRight:
				anchor = new Vector22(Width, Height);
				break;
			}
			Vector22 offset = point - anchor;
			Vector22 result = offset;
			// Example: with Width 40, Height 20 and Center placement, point (40, 20) gives offset
			// (20, 10), which at 90 degrees rotates to (10, -20) before the position is added.
			if (Angle != 0f)
			{
				result.bnnq = (float)(cos * offset.bnnq + sin * offset.bnnr);
				result.bnnr = (float)(-sin * offset.bnnq + cos * offset.bnnr);
			}
			return new Vector22(positionX, positionY) + result;
		}

		public void Subscribe(SelectablePoint point, int slot)
		{
			// Subscribing the same point twice adds two entries, and each Unsubscribe call removes
			// only one of them.
			System.WeakReference value = new System.WeakReference(point);
			if (subscribers[slot] == null)
			{
				subscribers[slot] = new ArrayList();
			}
			subscribers[slot].Add(value);
			point.Selected = true;
		}

		public bool UnsubscribeFromSlot(SelectablePoint point, int slot)
		{
			if (subscribers[slot] == null)
			{
				return false;
			}
			foreach (System.WeakReference weakReference in subscribers[slot])
			{
				object target = weakReference.Target;
				if (target != null && target.Equals(point))
				{
					// Returning right after Remove keeps the foreach from going on over a list it
					// has just changed.
					subscribers[slot].Remove(weakReference);
					point.Selected = false;
					return true;
				}
			}
			return false;
		}

		public bool Unsubscribe(SelectablePoint point)
		{
			for (int i = 0; i < SlotCount; i++)
			{
				if (subscribers[i] == null)
				{
					continue;
				}
				foreach (System.WeakReference weakReference in subscribers[i])
				{
					object target = weakReference.Target;
					if (target != null && target.Equals(point))
					{
						subscribers[i].Remove(weakReference);
						point.Selected = false;
						return true;
					}
				}
			}
			return false;
		}

		internal override void ResolvePosition(Axis2 horizontalAxis, Axis2 verticalAxis)
		{
			if (horizontalAxis == null)
			{
				positionX = X;
			}
			else
			{
				positionX = horizontalAxis.ValueToPosition(X);
			}
			if (verticalAxis == null)
			{
				positionY = Y;
			}
			else
			{
				positionY = verticalAxis.ValueToPosition(Y);
			}
			// Positions are set before this loop, so any GetPoint that relies on
			// ComputeAnchorOffset sees the new position.
			for (int slot = 0; slot < subscribers.Length; slot++)
			{
				ArrayList arrayList = subscribers[slot];
				if (arrayList == null)
				{
					continue;
				}
				bool removed = true;
				// A dead reference is removed and the scan restarts, because an ArrayList
				// enumerator throws once its list changes. Live points get their slot's point on
				// each pass.
				while (removed)
				{
					removed = false;
					foreach (System.WeakReference weakReference in arrayList)
					{
						SelectablePoint point = (SelectablePoint)weakReference.Target;
						if (point != null)
						{
							point.Target = GetPoint(slot);
							continue;
						}
						arrayList.Remove(weakReference);
						removed = true;
						break;
					}
				}
			}
		}
	}
}
