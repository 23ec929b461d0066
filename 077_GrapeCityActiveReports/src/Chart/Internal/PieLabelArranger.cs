/*
 * Positions pie slice labels so they do not overlap. Create picks an arranger from the series'
 * PieStyle: OutsideLabelArranger when OutsideLabels is true, otherwise InnerLabelArranger. Callers
 * feed one slice at a time to PutMarker, which records a LabelArea only when the series has a
 * label format. Layout then moves or rejects the collected areas and returns the PieLabel objects
 * that ended up placed. DrawOutsideMarkers hands the series and arranger to LabelManager for
 * drawing. Inner labels that fit at their natural spot stay fixed; the other inner labels and
 * every outside label are movable PieLabels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PieLabel = GrapeCity.ActiveReports.Chart.Internal.LabelManager.PieLabel;

namespace GrapeCity.ActiveReports.Chart.Internal {
  internal abstract class PieLabelArranger {
    /// <summary>
    /// Collected in PutMarker order; each LayoutCore builds its own list from it.
    /// </summary>
    private readonly IList<LabelArea> areas;
    /// <summary>
    /// Computed once in the constructor; when false, PutMarker ignores every slice and Layout has
    /// nothing to arrange.
    /// </summary>
    private readonly bool hasLabels;
    private readonly ChartSeries2 seriesView;
    private readonly int seriesNo;
    private readonly ProjectionRenderer device;
    private readonly LabelManager labelManager;

    protected PieLabelArranger(ProjectionRenderer device, ChartSeries2 seriesView, int seriesNo) {
      this.device = device;
      this.seriesView = seriesView;
      this.seriesNo = seriesNo;
      labelManager = new LabelManager(device);
      // LayerSize is only set when a device is given, sized to the output region's right and
      // bottom edges.
      if (device != null) {
        labelManager.LayerSize = new SizeF(device.OutputRegion.Right, device.OutputRegion.Bottom);
      }

      hasLabels = seriesView != null && seriesView.Marker != null && seriesView.Marker.Label != null &&
                  !string.IsNullOrEmpty(seriesView.Marker.Label.Format);
      areas = new List<LabelArea>();
    }

    protected IList<LabelArea> Areas => areas;

    protected ProjectionRenderer Device => device;

    protected ChartSeries2 ChartSeries => seriesView;

    protected int SeriesNo => seriesNo;

    protected PieLabel CreateLabel(PointF center, float explodeFactor, float radius, float midAngle, int pointIndex) {
      return labelManager.CreateMarkerData(center, explodeFactor, radius, midAngle, pointIndex);
    }

    public void DrawOutsideMarkers() {
      labelManager.Draw(seriesView, this);
    }

    public IEnumerable<PieLabel> Layout(RectangleF boundaries) => LayoutCore(boundaries);

    protected abstract IEnumerable<PieLabel> LayoutCore(RectangleF availableArea);

    /// <summary>
    /// holeSizeFactor only affects the inner arranger, which uses it to place the label within the
    /// ring.
    /// </summary>
    public void PutMarker(int pointIndex, PointF center, float holeSizeFactor, float explodeFactor, float calculatedRadius,
                          float midAngle) {
      if (!hasLabels) {
        return;
      }

      LabelArea marker = CreateArea(pointIndex, center, holeSizeFactor, explodeFactor, calculatedRadius, midAngle);
      areas.Add(marker);
    }

    protected abstract LabelArea CreateArea(int pointIndex, PointF center, float holeSizeFactor, float explodeFactor,
                                            float calculatedRadius, float midAngle);

    public static PieLabelArranger Create(ProjectionRenderer device, MarkerLayer markerLayer, ChartSeries2 seriesView, int seriesNo, RectangleF externalBounds) {
      var chartStyle = seriesView.Style as PieStyle;
      // A style that is not a PieStyle, or a null OutsideLabels, falls back to inner labels.
      return chartStyle?.OutsideLabels == true
               ? (PieLabelArranger)new OutsideLabelArranger(device, seriesView, seriesNo)
               : new InnerLabelArranger(device, seriesView, seriesNo, markerLayer, externalBounds);
    }

    /// <summary>
    /// Keeps labels inside the slices where they fit without overlap, and moves the rest into free
    /// vertical bands of the available area.
    /// </summary>
    internal class InnerLabelArranger : PieLabelArranger {
      private readonly RectangleF externalBounds;
      /// <summary>
      /// Bounds of labels already fixed at their natural spot; each later label is tested against
      /// these.
      /// </summary>
      private readonly IList<RectangleF> occupiedBounds;
      private readonly MarkerLayer markerLayer;

      public InnerLabelArranger(ProjectionRenderer device, ChartSeries2 seriesView, int seriesNo, MarkerLayer markerLayer, RectangleF externalBounds)
        : base(device, seriesView, seriesNo) {
        this.markerLayer = markerLayer;
        this.externalBounds = externalBounds;
        occupiedBounds = new List<RectangleF>();
      }

      protected override LabelArea CreateArea(int pointIndex, PointF center, float holeSizeFactor, float explodeFactor,
                                              float calculatedRadius, float midAngle) {
        // The label sits midway across the ring, pushed out by the explode offset. Radius 100,
        // hole 0.5 and explode 0 give 75, halfway between the hole edge at 50 and the rim at 100;
        // explode 0.1 gives 85.
        float labelRadius = calculatedRadius * (holeSizeFactor + 1.0f + (2 * explodeFactor)) / 2;
        PointF markerLocaton = center + ChartUtilities.PolarToDec(labelRadius, midAngle);
        RectangleF currentBounds = DataLabel2.GetLabelBounds(Device, pointIndex, markerLocaton, ChartSeries, externalBounds);
        // A label that would overlap an earlier fixed one is hidden in the marker layer and
        // replaced by a movable PieLabel, so fixed labels never overlap each other.
        if (occupiedBounds.Any(area => area.IntersectsWith(currentBounds))) {
          PieLabel marker = CreateLabel(center, explodeFactor, calculatedRadius, midAngle, pointIndex);
          markerLayer.HideMarker(SeriesNo, pointIndex);
          return new MovableLabelArea(marker);
        }

        markerLayer.PutMarkerPosition(SeriesNo, pointIndex, markerLocaton);
        occupiedBounds.Add(currentBounds);
        return new FixedLabelArea(currentBounds);
      }

      /// <summary>
      /// Sorting by top lets a single pass cut the available area into gaps: each placed area
      /// closes the gap above it and opens a new one at its bottom.
      /// </summary>
      protected override IEnumerable<PieLabel> LayoutCore(RectangleF availableArea) {
        var markers = Areas.ToList();
        markers.Sort((a, b) => a.Bounds.Top.CompareTo(b.Bounds.Top));
        var placedAreas = new List<LabelArea>();
        Action<LabelArea> placeArea = area => {
          area.IsPlaced = true;
          placedAreas.Add(area);
        };
        // Fixed areas are placed first, so every movable area is tested against all of them
        // whatever their order.
        ChartUtilities.ForEach(markers.OfType<FixedLabelArea>(), placeArea);
        var gaps = new List<RectangleF>();
        var currentGap = new RectangleF(availableArea.Left, availableArea.Top, availableArea.Width, 0);
        IDictionary<LabelArea, int> unplacedAreas = new Dictionary<LabelArea, int>();
        foreach (var area in markers) {
          // A movable area that clears every area placed so far stays where it is.
          if (!area.IsPlaced && !placedAreas.Any(a => a.Bounds.IntersectsWith(area.Bounds))) {
            placeArea(area);
          }

          if (area.IsPlaced) {
            // Clamped at zero because a placed area may start above the previous one's bottom.
            currentGap.Height = Math.Max(0, area.Bounds.Top - currentGap.Top);
            gaps.Add(currentGap);
            currentGap = new RectangleF(availableArea.Left, area.Bounds.Bottom, availableArea.Width, 0);
          } else {
            // The stored count is the index of the gap still open, which is the one this area
            // currently falls in.
            unplacedAreas.Add(area, gaps.Count);
          }
        }

        // The last gap runs from the last placed area to the bottom of the available area.
        currentGap.Height = availableArea.Bottom - currentGap.Top;
        gaps.Add(currentGap);

        foreach (var pair in unplacedAreas) {
          var marker = pair.Key;
          int bestSetIndex = FindBestSetIndex(marker.Bounds, pair.Value, gaps);
          // An area that fits no gap, or refuses to move, stays unplaced and is left out of the
          // result.
          if (bestSetIndex < gaps.Count && bestSetIndex >= 0 && MoveMarkerToSet(marker, gaps, bestSetIndex)) {
            placeArea(marker);
          }
        }

        // Only movable areas are returned, in reverse of their placement order; fixed labels were
        // already positioned through markerLayer.
        placedAreas.Reverse();
        return placedAreas.OfType<MovableLabelArea>().Select(a => a.Marker);
      }

      private static bool MoveMarkerToSet(LabelArea marker, IList<RectangleF> gaps, int index) {
        RectangleF area = marker.Bounds;
        RectangleF gap = gaps[index];
        // A gap below the area moves it down to the gap's top; otherwise it moves up so its bottom
        // meets the gap's bottom.
        bool isMovingDown = gap.Top > area.Top;
        float dy = isMovingDown ? gap.Top - area.Top : gap.Bottom - area.Bottom;
        if (!marker.Move(new SizeF(0, dy))) {
          return false;
        }

        // The used part is removed from the gap. For gap top 100, height 50 and area top 80,
        // height 20, the area moves down 20 and the gap becomes top 120, height 30. Moving up
        // keeps the top and only shrinks the height.
        gaps[index] = new RectangleF(gap.Left, isMovingDown ? gap.Top + area.Height : gap.Top, gap.Width,
                                     gap.Height - area.Height);
        return true;
      }

      /// <summary>
      /// Searches downward from the area's own gap and upward from the one above it. If both find
      /// room the nearer wins and ties go downward; -1 means no gap is tall enough.
      /// </summary>
      private static int FindBestSetIndex(RectangleF area, int index, IList<RectangleF> setList) {
        float foundDown, foundUp;
        int indexDown = FindAvailableSet(area, index, true, setList, out foundDown);
        int indexUp = FindAvailableSet(area, index - 1, false, setList, out foundUp);
        if (indexDown == -1) {
          if (indexUp == -1) {
            return -1;
          }
        }

        if (indexUp == -1) {
          return indexDown;
        }

        if (indexDown == -1) {
          return indexUp;
        }

        return (foundUp < foundDown) ? indexUp : indexDown;
      }

      private static int FindAvailableSet(RectangleF area, int index, bool forward, IList<RectangleF> setList,
                                          out float distance) {
        int direction = forward ? 1 : -1;
        int count = setList.Count;
        while (index < count && index >= 0) {
          var set = setList[index];
          if (set.Height >= area.Height) {
            // Distance is how far the area would travel: from its top to the gap top going down,
            // or from its bottom to the gap bottom going up.
            distance = forward ? set.Top - area.Top : area.Bottom - set.Bottom;
            return index;
          }

          index += direction;
        }

        distance = 0;
        return -1;
      }
    }

    /// <summary>
    /// Treats every label as movable and arranges the left and right sides of the pie separately,
    /// stacking labels vertically.
    /// </summary>
    internal class OutsideLabelArranger : PieLabelArranger {
      public OutsideLabelArranger(ProjectionRenderer device, ChartSeries2 seriesView, int seriesNo)
        : base(device, seriesView, seriesNo) {
      }

      protected override LabelArea CreateArea(int pointIndex, PointF center, float holeSizeFactor, float explodeFactor,
                                              float calculatedRadius, float midAngle) {
        return new MovableLabelArea(CreateLabel(center, explodeFactor, calculatedRadius, midAngle, pointIndex));
      }

      protected override IEnumerable<PieLabel> LayoutCore(RectangleF availableArea) {
        var markerList = Areas.Cast<MovableLabelArea>().Select(marker => marker.Marker).ToList();
        // Grouping by IsLeftSide keeps the two sides from pushing each other.
        foreach (var list in GroupBy(markerList, marker => marker.IsLeftSide).Values) {
          ArrangeSide(availableArea, new List<PieLabel>(list));
        }

        return markerList.Where(marker => marker.IsPlaced);
      }

      static void ArrangeSide(RectangleF area, List<PieLabel> labels) {
        // Ties in junction Y fall back to point index, so the order is fixed.
        labels.Sort((m1, m2) => {
                 int rez = m1.JuncPoint.Y.CompareTo(m2.JuncPoint.Y);
                 if (rez == 0) {
                   rez = m1.PointIndex.CompareTo(m2.PointIndex);
                 }

                 return rez;
               });

        var previousBounds = RectangleF.Empty;
        
        // First pass: a label is kept only if it misses the last kept label; if all are kept,
        // nothing more is done.
        foreach (var marker in labels) {
          var labelBounds = marker.LabelBounds;
          if (!previousBounds.IsEmpty && labelBounds.IntersectsWith(previousBounds)) {
            marker.IsPlaced = false;
          }
          else {
            marker.IsPlaced = true;
            previousBounds = labelBounds;
          }
        }

        if (labels.All(m => m.IsPlaced))
          return;

        for (int index = 0; index < labels.Count; index++) {
          var labelBounds = labels[index].LabelBounds;
          PointF location = labelBounds.Location;
          int indexPrev = index > 0 ? index - 1 : -1;
          // The next index is -1 for the last label, so a lone label has no neighbours and is
          // skipped.
          int indexNext = index < labels.Count ? index + 1 == labels.Count ? -1 : index + 1 : -1;
          if (indexNext < 0 && indexPrev < 0)
            continue;
          RectangleF boundsNext = RectangleF.Empty;
          RectangleF boundsPrev = RectangleF.Empty;
          if (indexNext >= 0) {
            boundsNext = labels[indexNext].LabelBounds;
            // A label lower than its successor is lifted to just above it, but not above the
            // area's top.
            if (labelBounds.Y > boundsNext.Y) {
              labelBounds.Y = Math.Max(boundsNext.Y - labelBounds.Height, area.Y);
            }
          }

          if (indexPrev >= 0) {
            boundsPrev = labels[indexPrev].LabelBounds;
            // A label higher than its predecessor is pushed to the predecessor's bottom, but not
            // past the area's bottom.
            if (labelBounds.Y < boundsPrev.Y) {
              labelBounds.Y = Math.Min(boundsPrev.Bottom, area.Bottom - labelBounds.Height);
            }
          }

          if (location != labelBounds.Location) {
            labels[index].MoveLabel(new SizeF(labelBounds.Location) - new SizeF(location));
          }

          if (indexPrev >= 0) {
            var overHang = GetOverlap(labelBounds, boundsPrev).Height;
            // A negative overlap height means the two overlap with this label's top above the
            // previous label's bottom. The label is moved down to that bottom, then ShiftUp tries
            // to lift the previous labels by the same amount and bring this one back up. If the
            // chain cannot rise that far, this label stays lowered.
            if (overHang < 0) {
              labels[index].MoveLabel(new SizeF(0, -overHang));
              ShiftUp(labels, index, new SizeF(0, overHang), area);
              boundsPrev = labels[indexPrev].LabelBounds;
              labelBounds = labels[index].LabelBounds;
            }

            // Left-side labels are tried further left and right-side ones further right; the
            // sideways move is only taken when its vertical part is smaller than the label's
            // height.
            var dxdu = GetSideShift(labelBounds, boundsPrev, boundsNext, area, labels[index].IsLeftSide ? -1 : 1);
            if (!dxdu.IsEmpty && Math.Abs(dxdu.Height) < labelBounds.Height) {
              labels[index].MoveLabel(dxdu, PieLabel.MoveOption.KeepCalloutMidPointX);
              labelBounds = labels[index].LabelBounds;
            }
          }

          // The final check is made only against the previous label and the area, so labels that
          // still overlap it or stick out are not placed.
          labels[index].IsPlaced = !labelBounds.IntersectsWith(boundsPrev) && area.Contains(labelBounds);
        }
      }

      static SizeF GetSideShift(RectangleF bounds, RectangleF previous, RectangleF next, RectangleF area,
                                int direction) {
        // The target row straddles the previous label's bottom edge, or the next label's top edge
        // when there is no previous one; with neither, there is no shift.
        float y;
        if (!previous.IsEmpty)
          y = previous.Bottom - (bounds.Height / 2);
        else if (!next.IsEmpty)
          y = next.Top - (bounds.Height / 2);
        else {
          return SizeF.Empty;
        }

        RectangleF shifted;
        if (direction > 0) {
          // An empty neighbour contributes a Right of 0 to this maximum.
          float x = Math.Max(previous.Right, next.Right);
          shifted = new RectangleF(x + 1, y, bounds.Width, bounds.Height);
        } else {
          float x = float.MaxValue;
          if (!previous.IsEmpty)
            x = Math.Min(x, previous.Left);
          if (!next.IsEmpty)
            x = Math.Min(x, next.Left);
          shifted = new RectangleF(x - bounds.Width - 1, y, bounds.Width, bounds.Height);
        }

        // The shift is dropped unless the moved rectangle lies fully inside the area; a gap of 1
        // separates it from the neighbour.
        return !area.Contains(shifted) ? SizeF.Empty : new SizeF(shifted.X - bounds.X, shifted.Y - bounds.Y);
      }

      /// <summary>
      /// Moves labels[index] by offset, where negative means up, after first making room above it.
      /// Returns the offset actually applied, or SizeF.Empty when nothing moved.
      /// </summary>
      static SizeF ShiftUp(IList<PieLabel> labels,
                           int index, SizeF offset, RectangleF area) {
        RectangleF labelBounds = labels[index].LabelBounds;
        int indexPrev = index > 0 ? index - 1 : -1;
        if (indexPrev < 0) {
          // The first label is clamped at the area's top; if that leaves no upward movement,
          // nothing moves.
          if ((labelBounds.Y + offset.Height) < (area.Y)) {
            offset.Height = area.Y - labelBounds.Y;
          }

          if (offset.Height >= 0)
            return SizeF.Empty;
          labels[index].MoveLabel(offset);
          return offset;
        }

        RectangleF boundsPrev = labels[indexPrev].LabelBounds;
        // Any gap between this label and the previous one absorbs part of the shift: an offset of
        // -10 with a gap of 4 needs the previous label to rise 6.
        var overHang = labelBounds.Y - boundsPrev.Bottom;
        var delta = offset + new SizeF(0, overHang);
        if (delta.Height < 0) {
          // If the previous label cannot rise the full amount, including when it was clamped at
          // the top, this label is not moved either.
          if (ShiftUp(labels, indexPrev, delta, area).Height != delta.Height) {
            return SizeF.Empty;
          }
        }

        labels[index].MoveLabel(offset);
        return offset;
      }

      /// <summary>
      /// Signed overlap along each axis, zero where the rectangles do not overlap; the sign depends
      /// on which rectangle comes first.
      /// </summary>
      static SizeF GetOverlap(RectangleF first, RectangleF second) {
        var overlapX = first.Left < second.Right && second.Left < first.Right;
        var overlapY = first.Top < second.Bottom && second.Top < first.Bottom;
        var dx = !overlapX
                   ? 0
                   : first.X < second.X ? first.Right - second.Left : first.Left - second.Right;
        var dy = !overlapY
                   ? 0
                   : first.Y < second.Y
                     ? first.Bottom - second.Top
                     : first.Top - second.Bottom;
        return new SizeF(dx, dy);
      }

      /// <summary>
      /// Builds one list per key, keeping input order within each list, and throws on a null list
      /// or criteria.
      /// </summary>
      static IDictionary<TKey, IList<TItem>> GroupBy<TItem, TKey>(IEnumerable<TItem> list, Converter<TItem, TKey> criteria) {
        if (list == null) {
          throw new ArgumentNullException(nameof(list));
        }

        if (criteria == null) {
          throw new ArgumentNullException(nameof(criteria));
        }

        var groups = new Dictionary<TKey, IList<TItem>>();
        foreach (TItem item in list) {
          TKey key = criteria(item);
          IList<TItem> group;
          if (!groups.TryGetValue(key, out group)) {
            group = new List<TItem>();
            groups.Add(key, group);
          }

          group.Add(item);
        }

        return groups;
      }
    }

    /// <summary>
    /// Common view of a label position for the inner arranger. Move reports whether it moved, which
    /// MoveMarkerToSet uses to reject fixed areas.
    /// </summary>
    internal abstract class LabelArea {
      private bool isPlaced;
      public abstract RectangleF Bounds { get; }

      public virtual bool IsPlaced {
        get { return isPlaced; }
        set { isPlaced = value; }
      }

      protected virtual bool CanMove => true;

      /// <summary>
      /// For an area that cannot move, this does nothing and returns false.
      /// </summary>
      public bool Move(SizeF offset) {
        if (CanMove) {
          MoveCore(offset);
        }

        return CanMove;
      }

      protected virtual void MoveCore(SizeF offset) {
      }
    }

    /// <summary>
    /// Bounds of an inner label left at its natural spot; it never moves.
    /// </summary>
    internal sealed class FixedLabelArea : LabelArea {
      private readonly RectangleF bounds;

      public FixedLabelArea(RectangleF bounds) {
        this.bounds = bounds;
      }

      public override RectangleF Bounds => bounds;

      protected override bool CanMove => false;
    }

    /// <summary>
    /// Wraps a PieLabel. IsPlaced, Bounds and moves all go straight to the label, so placing the
    /// area places the label that Layout returns.
    /// </summary>
    internal sealed class MovableLabelArea : LabelArea {
      private readonly PieLabel marker;

      public MovableLabelArea(PieLabel marker) {
        this.marker = marker;
      }

      public override bool IsPlaced {
        get { return marker.IsPlaced; }
        set { marker.IsPlaced = value; }
      }

      public override RectangleF Bounds => marker.LabelBounds;

      protected override void MoveCore(SizeF offset) {
        marker.MoveLabel(offset);
      }

      public PieLabel Marker => marker;
    }
  }
}
