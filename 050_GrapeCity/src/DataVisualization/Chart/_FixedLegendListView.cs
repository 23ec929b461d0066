/*
 * Sizes one legend group and places it against one edge of a container rectangle. The constructor
 * stores the dock side, and that side does two jobs. Through _isVertical it picks the axis the
 * legends stack along. In _layoutRectangle it picks which edge the computed rectangle is pinned
 * to, before the rectangle goes to _updateRectangle.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
  public class _FixedLegendListView : _BaseLegendListView
  {
    private Options.LegendPosition legendPosition;

    public _FixedLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews, Options.LegendPosition position) : base(legendLayerView, legendViews)
    {
      _position = position;
    }

    public Options.LegendPosition _position
    {
      get
      {
        return this.legendPosition;
      }
      set
      {
        this.legendPosition = value;
      }
    }

    /// <summary>
    /// Left and Right docking stack legends vertically; every other position, including Top and
    /// Bottom, counts as horizontal.
    /// </summary>
    protected override bool _isVertical()
    {
      var position = _position;
      switch (position)
      {
        case Options.LegendPosition.Left:
        case Options.LegendPosition.Right:
          return true;
      }
      return false;
    }

    protected override void _layoutRectangle(List<ISize> originalSizes, List<ISize> sizes, List<ILegendView> views, IRectangle containerRect, double allSpace)
    {
      // The loop adds each view's size along the stacking axis to allSpace, and keeps the largest
      // cross-axis extent with its margins included. For example, vertical views of 50x20 and
      // 60x30 with margins of 5 on each side, and allSpace 10, give space 60 and thickness max(60,
      // 70) = 70.
      double space = allSpace;
      double thickness = 0.0;
      int length = views.Count;
      for (int index = 0; index < length; index++)
      {
        ILegendView legendView = ArrayExtension.@get<ILegendView>(views, index);
        ISize viewSize = ArrayExtension.@get<ISize>(sizes, index);
        Options.IMarginOption margin = legendView._margin();
        if (_isVertical())
        {
          space += viewSize.height;
          thickness = Math.max(viewSize.width + margin.left + margin.right, thickness);
        }
        else
        {
          space += viewSize.width;
          thickness = Math.max(viewSize.height + margin.top + margin.bottom, thickness);
        }
      }

      ISize size;
      if (_isVertical())
      {
        // When scrollable, a group max width caps the thickness; otherwise a fixed group width
        // replaces it. With neither set, the measured value stands.
        if (_scrollable())
        {
          double? maxWidth = _groupMaxWidth();
          double? width = _groupWidth();
          if (maxWidth.HasValue)
            thickness = Math.min(maxWidth.Value, thickness);
          else if (width.HasValue)
            thickness = width.Value;
        }
        // The stacking-axis length never exceeds the container, so in the example above a
        // container 40 tall yields a 70x40 size.
        size = new Size(thickness, Math.min(space, containerRect.height));
      }
      else
      {
        if (_scrollable())
        {
          double? maxHeight = _groupMaxHeight();
          double? height = _groupHeight();
          if (maxHeight.HasValue)
            thickness = Math.min(maxHeight.Value, thickness);
          else if (height.HasValue)
            thickness = height.Value;
        }
        size = new Size(Math.min(space, containerRect.width), thickness);
      }

      // Starts from the whole container so the untouched axis keeps its full extent. Right and
      // Bottom move the origin so the rectangle ends flush with the far edge, and any position
      // outside the four cases leaves the full container rectangle.
      IRectangle rect = containerRect.clone();
      var position = _position;
      switch (position)
      {
        case Options.LegendPosition.Left:
          rect.width = size.width;
          break;
        case Options.LegendPosition.Right:
          rect.left = containerRect.right - size.width;
          rect.width = size.width;
          break;
        case Options.LegendPosition.Top:
          rect.height = size.height;
          break;
        case Options.LegendPosition.Bottom:
          rect.height = size.height;
          rect.top = containerRect.bottom - size.height;
          break;
      }
      _updateRectangle(rect);
    }
  }
}
