/*
 * Lays out the data labels of one series whose points are placed by a center, radius and angle. It
 * decides which labels sit directly at their points and which become callouts with leader lines,
 * then moves or hides the callouts so they do not collide. Callers build a layout with
 * CreateLayout, pass each point to AddItem, and then call GetCallouts to get the arranged
 * callouts; AddItem does nothing when the series has no label text. The shaded variant makes every
 * label a callout and resolves collisions separately for each side. The other variant keeps labels
 * inline until they collide, then slides the displaced callouts into free vertical gaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class CalloutLayoutBase
	{
		private readonly IList<CalloutItem> _items;

		/// <summary>
		/// True only when the series has a marker label with non-empty text; when false, AddItem
		/// ignores every point, so neither variant produces callouts.
		/// </summary>
		private readonly bool _hasLabels;

		private readonly SeriesDescriptor _series;

		private readonly int _seriesIndex;

		private readonly GraphicsStateBase _plotArea;

		/// <summary>
		/// Shared leader-line builder; the callouts it creates are the objects both variants later
		/// move and hide.
		/// </summary>
		private readonly CalloutLayout _calloutLayout;

		protected abstract IEnumerable<CalloutLayout.Callout> BuildCallouts(RectangleF bounds);

		protected abstract CalloutItem CreateItem(int pointIndex, PointF center, float labelOffset, float explode, float radius, float angle);

		protected CalloutLayoutBase(GraphicsStateBase plotArea, SeriesDescriptor series, int seriesIndex)
		{
			_plotArea = plotArea;
			_series = series;
			_seriesIndex = seriesIndex;
			_calloutLayout = new CalloutLayout(plotArea);
			if (plotArea != null)
			{
				// Chart size runs from the origin to the clip bounds' right and bottom edges, not
				// just the clip size; with no plot area it keeps its default.
				_calloutLayout.ChartSize = new SizeF(plotArea.ClipBounds.Right, plotArea.ClipBounds.Bottom);
			}
			_hasLabels = series != null && series.MarkerKind != null && series.MarkerKind.Label != null && !string.IsNullOrEmpty(series.MarkerKind.Label.Text);
			_items = new List<CalloutItem>();
		}

		protected IList<CalloutItem> Items => _items;

		protected GraphicsStateBase PlotArea => _plotArea;

		protected SeriesDescriptor ChartConfig => _series;

		protected int SeriesIndex => _seriesIndex;

		protected CalloutLayout.Callout AddCallout(PointF center, float explode, float radius, float angle, int pointIndex)
		{
			return _calloutLayout.AddLeaderLine(center, explode, radius, angle, pointIndex);
		}

		public void ApplyLayout()
		{
			_calloutLayout.ArrangeCallouts(_series, this);
		}

		public IEnumerable<CalloutLayout.Callout> GetCallouts(RectangleF bounds)
		{
			return BuildCallouts(bounds);
		}

		public void AddItem(int pointIndex, PointF center, float labelOffset, float explode, float radius, float angle)
		{
			if (!_hasLabels)
			{
				return;
			}
			CalloutItem item = CreateItem(pointIndex, center, labelOffset, explode, radius, angle);
			_items.Add(item);
		}

		public static CalloutLayoutBase CreateLayout(GraphicsStateBase plotArea, PointLayout pointLayout, SeriesDescriptor series, int seriesIndex, RectangleF chartPlottingFrame)
		{
			// Dereferences series directly, so it must be non-null here. Only a SliceStyle with
			// Shaded set selects the column variant; every other style, including none, gets the
			// stacked one.
			SliceStyle style = series.Style as SliceStyle;
			if (style != null && style.Shaded)
			{
				return new ColumnCalloutLayout(plotArea, series, seriesIndex);
			}
			return new StackedCalloutLayout(plotArea, series, seriesIndex, pointLayout, chartPlottingFrame);
		}

		internal class StackedCalloutLayout : CalloutLayoutBase
		{
			private readonly RectangleF _chartPlottingFrame;

			private readonly IList<RectangleF> _occupiedLabelBounds;

			private readonly PointLayout _pointLayout;

			public StackedCalloutLayout(GraphicsStateBase plotArea, SeriesDescriptor series, int seriesIndex, PointLayout pointLayout, RectangleF chartPlottingFrame)
				: base(plotArea, series, seriesIndex)
			{
				_pointLayout = pointLayout;
				_chartPlottingFrame = chartPlottingFrame;
				_occupiedLabelBounds = new List<RectangleF>();
			}

			protected override CalloutItem CreateItem(int pointIndex, PointF center, float labelOffset, float explode, float radius, float angle)
			{
				// Example: radius 100, labelOffset 0.5 and explode 0 give 100 * 1.5 / 2 = 75 from
				// the center.
				float labelRadius = radius * (labelOffset + 1f + 2f * explode) / 2f;
				PointF point = center + ChartHelpers.PolarToSize(labelRadius, angle);
				RectangleF labelPosition = IItemRenderer.GetLabelBounds(PlotArea, pointIndex, point, ChartConfig, _chartPlottingFrame);
				// A label that would overlap any label already placed inline becomes a leader-line
				// callout and its point is reset; otherwise its bounds are recorded so later
				// points are tested against it. The call order therefore decides which labels stay
				// inline.
				if (_occupiedLabelBounds.Any((RectangleF r) => r.IntersectsWith(labelPosition)))
				{
					CalloutLayout.Callout callout = AddCallout(center, explode, radius, angle, pointIndex);
					_pointLayout.ResetPoint(SeriesIndex, pointIndex);
					return new ShapeCalloutItem(callout);
				}
				_pointLayout.SetPoint(SeriesIndex, pointIndex, point);
				_occupiedLabelBounds.Add(labelPosition);
				return new RectangleCalloutItem(labelPosition);
			}

			protected override IEnumerable<CalloutLayout.Callout> BuildCallouts(RectangleF bounds)
			{
				// Works on a copy sorted by top edge, so the gap list below is built from top to
				// bottom.
				List<CalloutItem> list = Enumerable.ToList(Items);
				list.Sort((CalloutItem a, CalloutItem b) => a.Bounds.Top.CompareTo(b.Bounds.Top));
				List<CalloutItem> moved = new List<CalloutItem>();
				Action<CalloutItem> setMoved = delegate(CalloutItem l)
				{
					l.Visible = true;
					moved.Add(l);
				};
				// Inline rectangles cannot move, so they are always shown and act as fixed
				// obstacles.
				ChartHelpers.ForEach(Enumerable.OfType<RectangleCalloutItem>(list), delegate(RectangleCalloutItem r)
				{
					setMoved(r);
				});
				List<RectangleF> occupiedLabelPositions = new List<RectangleF>();
				RectangleF rectangleF = new RectangleF(bounds.Left, bounds.Top, bounds.Width, 0f);
				Dictionary<CalloutItem, int> dictionary = new Dictionary<CalloutItem, int>();
				foreach (CalloutItem item in list)
				{
					// A hidden callout that clears every item already shown is shown where it is;
					// the rest wait to be relocated.
					if (!item.Visible && !moved.Any((CalloutItem m) => m.Bounds.IntersectsWith(item.Bounds)))
					{
						setMoved(item);
					}
					if (!item.Visible)
					{
						// Records how many gaps exist so far, which is the index of the gap below
						// the last shown item, as the starting point of the search.
						dictionary.Add(item, occupiedLabelPositions.Count);
						continue;
					}
					// Closes the current gap at the shown item's top and opens a new one at its
					// bottom; overlapping shown items give zero-height gaps rather than negative
					// ones.
					rectangleF.Height = Math.Max(0f, item.Bounds.Top - rectangleF.Top);
					occupiedLabelPositions.Add(rectangleF);
					rectangleF = new RectangleF(bounds.Left, item.Bounds.Bottom, bounds.Width, 0f);
				}
				// The last gap runs to the bottom of bounds, so the list always has at least one
				// entry.
				rectangleF.Height = bounds.Bottom - rectangleF.Top;
				occupiedLabelPositions.Add(rectangleF);
				foreach (KeyValuePair<CalloutItem, int> item in dictionary)
				{
					CalloutItem key = item.Key;
					int num = FindFirstSuitablePosition(key.Bounds, item.Value, occupiedLabelPositions);
					// The search returns -1 when no gap is tall enough, and the callout then stays
					// hidden. A successful fit shrinks that gap, which leaves less room for later
					// callouts.
					if (num < occupiedLabelPositions.Count && num >= 0 && TryToFitAt(key, occupiedLabelPositions, num))
					{
						setMoved(key);
					}
				}
				moved.Reverse();
				// Only callouts are returned, not inline rectangles, and in reverse order, so the
				// most recently shown callout comes first.
				return Enumerable.Select(Enumerable.OfType<ShapeCalloutItem>(moved), (ShapeCalloutItem l) => l.Callout);
			}

			/// <summary>
			/// Aligns the label with the gap's top if the gap starts below the label, otherwise
			/// with the gap's bottom, then removes the label's height from that end of the gap.
			/// Items that cannot move return false and leave the gap unchanged. Example: with a gap
			/// of 100..160, a label at 80..90 moves down 20 to 100..110, and the gap becomes
			/// 110..160.
			/// </summary>
			private static bool TryToFitAt(CalloutItem l, IList<RectangleF> containers, int containerIndex)
			{
				RectangleF label = l.Bounds;
				RectangleF container = containers[containerIndex];
				float num = ((!(container.Top > label.Top)) ? (container.Bottom - label.Bottom) : (container.Top - label.Top));
				if (!l.TryMove(new SizeF(0f, num)))
				{
					return false;
				}
				containers[containerIndex] = new RectangleF(container.Left, (container.Top > label.Top) ? (container.Top + label.Height) : container.Top, container.Width, container.Height - label.Height);
				return true;
			}

			/// <summary>
			/// Searches down from the starting gap and up from the gap before it for the nearest
			/// gap at least as tall as the label. The upward result wins only if it needs strictly
			/// less movement. Example: a label at 50..60 with a gap below starting at 80 (distance
			/// 30) and one above ending at 40 (distance 20) takes the upper gap.
			/// </summary>
			private static int FindFirstSuitablePosition(RectangleF label, int labelIndex, IList<RectangleF> containers)
			{
				float moveHeight;
				int index = FindLabelIndexByDirection(label, labelIndex, true, containers, out moveHeight);
				float moveHeight2;
				int index2 = FindLabelIndexByDirection(label, labelIndex - 1, false, containers, out moveHeight2);
				if (index == -1 && index2 == -1)
				{
					return -1;
				}
				if (index2 == -1)
				{
					return index;
				}
				if (index == -1)
				{
					return index2;
				}
				return (!(moveHeight2 < moveHeight)) ? index : index2;
			}

			private static int FindLabelIndexByDirection(RectangleF label, int labelIndex, bool forward, IList<RectangleF> containers, out float moveHeight)
			{
				int step = forward ? 1 : (-1);
				int count = containers.Count;
				for (int i = labelIndex; i < count && i >= 0; i += step)
				{
					RectangleF rectangleF = containers[i];
					if (!(rectangleF.Height < label.Height))
					{
						// Going forward, the distance runs down from the label's top to the gap's
						// top; going back, it runs up from the label's bottom to the gap's bottom.
						moveHeight = (forward ? (rectangleF.Top - label.Top) : (label.Bottom - rectangleF.Bottom));
						return i;
					}
				}
				moveHeight = 0f;
				return -1;
			}
		}

		internal class ColumnCalloutLayout : CalloutLayoutBase
		{
			public ColumnCalloutLayout(GraphicsStateBase plotArea, SeriesDescriptor series, int seriesIndex)
				: base(plotArea, series, seriesIndex)
			{
			}

			protected override CalloutItem CreateItem(int pointIndex, PointF center, float labelOffset, float explode, float radius, float angle)
			{
				return new ShapeCalloutItem(AddCallout(center, explode, radius, angle, pointIndex));
			}

			protected override IEnumerable<CalloutLayout.Callout> BuildCallouts(RectangleF bounds)
			{
				// Every item in this variant is a ShapeCalloutItem, so the cast holds; the list
				// keeps the original order.
				List<CalloutLayout.Callout> list = Enumerable.ToList(Enumerable.Select(Enumerable.Cast<ShapeCalloutItem>(Items), (ShapeCalloutItem l) => l.Callout));
				// Left- and right-pointing callouts are arranged independently, each on its own
				// copy, so sorting does not reorder the returned sequence.
				foreach (IList<CalloutLayout.Callout> value in GroupByKey(list, (CalloutLayout.Callout l) => l.IsPointingLeft).Values)
				{
					ArrangeGroup(bounds, new List<CalloutLayout.Callout>(value));
				}

				return Enumerable.Where(list, (CalloutLayout.Callout l) => l.IsVisible);
			}

			private static void ArrangeGroup(RectangleF bounds, List<CalloutLayout.Callout> callouts)
			{
				// Sorted by endpoint Y, with ties broken by point index, so neighbours in the list
				// are neighbours vertically.
				callouts.Sort(CompareCallouts);
				RectangleF empty = RectangleF.Empty;
				// First pass shows each callout that does not intersect the last one shown; if
				// nothing ends up hidden, no moving is needed.
				foreach (CalloutLayout.Callout item in callouts)
				{
					RectangleF labelBounds = item.Bounds;
					if (!empty.IsEmpty && labelBounds.IntersectsWith(empty))
					{
						item.IsVisible = false;
						continue;
					}
					item.IsVisible = true;
					empty = labelBounds;
				}
				if (Enumerable.All(callouts, (CalloutLayout.Callout l) => l.IsVisible))
				{
					return;
				}
				int num = 0;
				// Second pass moves each callout against its current neighbours' bounds, so
				// earlier moves affect later decisions.
				while (num < callouts.Count)
				{
					RectangleF labelBounds2 = callouts[num].Bounds;
					PointF location = labelBounds2.Location;
					int num2 = ((num > 0) ? (num - 1) : (-1));
					// Index of the next neighbour, or -1 for the last item; a group with a single
					// callout skips this block and keeps its first-pass visibility.
					int num3 = ((num < callouts.Count) ? ((num + 1 == callouts.Count) ? (-1) : (num + 1)) : (-1));
					if (num3 >= 0 || num2 >= 0)
					{
						RectangleF empty2 = RectangleF.Empty;
						RectangleF empty3 = RectangleF.Empty;
						if (num3 >= 0)
						{
							empty2 = callouts[num3].Bounds;
							if (labelBounds2.Y > empty2.Y)
							{
								// A callout lying lower than its successor is lifted to sit just
								// above it, but not above the top of bounds.
								labelBounds2.Y = Math.Max(empty2.Y - labelBounds2.Height, bounds.Y);
							}
						}

						if (num2 >= 0)
						{
							empty3 = callouts[num2].Bounds;
							if (labelBounds2.Y < empty3.Y)
							{
								// A callout lying above its predecessor is dropped to the
								// predecessor's bottom, but not past the bottom of bounds.
								labelBounds2.Y = Math.Min(empty3.Bottom, bounds.Bottom - labelBounds2.Height);
							}
						}

						if (location != labelBounds2.Location)
						{
							callouts[num].Move(new SizeF(labelBounds2.Location) - new SizeF(location));
						}

						if (num2 >= 0)
						{
							// A negative height means the label overlaps its predecessor from
							// below. The label moves below the predecessor, then PushUp shifts the
							// chain above and the label up by the same amount. When the chain can
							// move, the predecessor ends just above the label's original top.
							float height = GetOverlap(labelBounds2, empty3).Height;
							if (height < 0f)
							{
								callouts[num].Move(new SizeF(0f, 0f - height));
								PushUp(callouts, num, new SizeF(0f, height), bounds);
								empty3 = callouts[num2].Bounds;
								labelBounds2 = callouts[num].Bounds;
							}

							// Tries placing the label beside its neighbours on the side it points
							// to; the shift is used only if its vertical part is less than one
							// label height.
							SizeF sizeF = FindSideOffset(labelBounds2, empty3, empty2, bounds, callouts[num].IsPointingLeft ? (-1) : 1);
							if (!sizeF.IsEmpty && Math.Abs(sizeF.Height) < labelBounds2.Height)
							{
								callouts[num].Move(sizeF, CalloutLayout.Callout.MoveOption.KeepCalloutMidPointX);
								labelBounds2 = callouts[num].Bounds;
							}
						}

						// The callout is shown only if it is clear of its predecessor and lies
						// wholly inside bounds.
						callouts[num].IsVisible = !labelBounds2.IntersectsWith(empty3) && bounds.Contains(labelBounds2);
					}
					num++;
				}
			}

			/// <summary>
			/// Builds a candidate rectangle centered vertically on the predecessor's bottom, or on
			/// the successor's top when there is no predecessor, one unit beyond the neighbours'
			/// outer edge on the given side. Returns the offset to that rectangle, or an empty size
			/// when there is no neighbour or the candidate leaves bounds.
			/// </summary>
			private static SizeF FindSideOffset(RectangleF label, RectangleF previous, RectangleF next, RectangleF bounds, int direction)
			{
				float top;
				if (previous.IsEmpty)
				{
					if (next.IsEmpty)
					{
						return SizeF.Empty;
					}
					top = next.Top - label.Height / 2f;
				}
				else
				{
					top = previous.Bottom - label.Height / 2f;
				}

				RectangleF rectangleF;
				if (direction > 0)
				{
					float right = Math.Max(previous.Right, next.Right);
					rectangleF = new RectangleF(right + 1f, top, label.Width, label.Height);
				}
				else
				{
					// Starting at float.MaxValue lets Min pick the leftmost edge of whichever
					// neighbours exist.
					float left = float.MaxValue;
					if (!previous.IsEmpty)
					{
						left = Math.Min(left, previous.Left);
					}
					if (!next.IsEmpty)
					{
						left = Math.Min(left, next.Left);
					}
					rectangleF = new RectangleF(left - label.Width - 1f, top, label.Width, label.Height);
				}

				if (!bounds.Contains(rectangleF))
				{
					return SizeF.Empty;
				}
				return new SizeF(rectangleF.X - label.X, rectangleF.Y - label.Y);
			}

			/// <summary>
			/// Moves the callout by a negative vertical offset, first pushing its predecessors up
			/// by whatever the gap above cannot absorb. Example: a gap of 5 and an offset of -3
			/// move only this callout, while a gap of 2 pushes the predecessor by -1 first. The
			/// first callout is clamped to the top of bounds and does not move if no upward room is
			/// left.
			/// </summary>
			private static SizeF PushUp(IList<CalloutLayout.Callout> callouts, int index, SizeF offset, RectangleF bounds)
			{
				RectangleF labelBounds = callouts[index].Bounds;
				int previousIndex = ((index > 0) ? (index - 1) : (-1));
				if (previousIndex < 0)
				{
					if (labelBounds.Y + offset.Height < bounds.Y)
					{
						offset.Height = bounds.Y - labelBounds.Y;
					}

					if (offset.Height >= 0f)
					{
						return SizeF.Empty;
					}

					callouts[index].Move(offset);
					return offset;
				}

				RectangleF previous = callouts[previousIndex].Bounds;
				float gap = labelBounds.Y - previous.Bottom;
				SizeF previousOffset = offset + new SizeF(0f, gap);
				if (previousOffset.Height < 0f)
				{
					SizeF sizeF = PushUp(callouts, previousIndex, previousOffset, bounds);
					// If the predecessor could not move the full amount, this callout stays in
					// place and an empty size is returned, although predecessors may already have
					// moved.
					if (sizeF.Height != previousOffset.Height)
					{
						return SizeF.Empty;
					}
				}

				callouts[index].Move(offset);
				return offset;
			}

			/// <summary>
			/// Signed overlap on each axis: positive when first starts before second, negative
			/// otherwise, and zero when that axis does not overlap. Example: first at 15..25 and
			/// second at 10..20 give a height of 15 - 20 = -5.
			/// </summary>
			private static SizeF GetOverlap(RectangleF first, RectangleF second)
			{
				bool horizontal = first.Left < second.Right && second.Left < first.Right;
				bool vertical = first.Top < second.Bottom && second.Top < first.Bottom;
				float width = (!horizontal) ? 0f : ((first.X < second.X) ? (first.Right - second.Left) : (first.Left - second.Right));
				float height = (!vertical) ? 0f : ((first.Y < second.Y) ? (first.Bottom - second.Top) : (first.Top - second.Bottom));
				return new SizeF(width, height);
			}

			private static int CompareCallouts(CalloutLayout.Callout first, CalloutLayout.Callout second)
			{
				int result = first.EndPoint.Y.CompareTo(second.EndPoint.Y);
				if (result == 0)
				{
					result = first.Index.CompareTo(second.Index);
				}
				return result;
			}

			/// <summary>
			/// Groups items by key and keeps source order within each group; both arguments must be
			/// non-null.
			/// </summary>
			private static IDictionary<T1, IList<T0>> GroupByKey<T0, T1>(IEnumerable<T0> source, Converter<T0, T1> keySelector)
			{
				if (source == null)
				{
					throw new ArgumentNullException(ResourceStringTable.GetResourceString(7807));
				}

				if (keySelector == null)
				{
					throw new ArgumentNullException(ResourceStringTable.GetResourceString(7792));
				}

				Dictionary<T1, IList<T0>> dictionary = new Dictionary<T1, IList<T0>>();
				foreach (T0 item in source)
				{
					T1 key = keySelector(item);
					IList<T0> value;
					if (!dictionary.TryGetValue(key, out value))
					{
						value = new List<T0>();
						dictionary.Add(key, value);
					}

					value.Add(item);
				}
				return dictionary;
			}
		}

		/// <summary>
		/// Common form for inline labels and callouts, so sorting, gap building and visibility can
		/// treat them alike.
		/// </summary>
		internal abstract class CalloutItem
		{
			private bool _visible;

			public abstract RectangleF Bounds
			{
				get;
			}

			public virtual bool Visible
			{
				get
				{
					return _visible;
				}
				set
				{
					_visible = value;
				}
			}

			protected virtual bool CanMove => true;

			/// <summary>
			/// Applies the offset only when the item can move and reports whether it could; the
			/// base move does nothing.
			/// </summary>
			public bool TryMove(SizeF offset)
			{
				if (CanMove)
				{
					ApplyMove(offset);
				}

				return CanMove;
			}

			protected virtual void ApplyMove(SizeF offset)
			{
			}

			protected CalloutItem()
			{
			}
		}

		/// <summary>
		/// An inline label at a fixed position; it cannot move and keeps its own visibility flag.
		/// </summary>
		internal sealed class RectangleCalloutItem : CalloutItem
		{
			private readonly RectangleF _bounds;

			public RectangleCalloutItem(RectangleF bounds)
			{
				_bounds = bounds;
			}

			public override RectangleF Bounds => _bounds;

			/// <inheritdoc />
			protected override bool CanMove => false;
		}

		/// <summary>
		/// Wraps a callout so that its bounds, visibility and moves all go straight to the callout.
		/// </summary>
		internal sealed class ShapeCalloutItem : CalloutItem
		{
			private readonly CalloutLayout.Callout _callout;

			public ShapeCalloutItem(CalloutLayout.Callout callout)
			{
				_callout = callout;
			}

			public override bool Visible
			{
				get
				{
					return _callout.IsVisible;
				}
				set
				{
					_callout.IsVisible = value;
				}
			}

			public override RectangleF Bounds => _callout.Bounds;

			protected override void ApplyMove(SizeF offset)
			{
				_callout.Move(offset);
			}

			public CalloutLayout.Callout Callout => _callout;
		}
	}
}
