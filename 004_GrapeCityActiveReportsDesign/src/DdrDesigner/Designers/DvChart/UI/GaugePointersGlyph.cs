/*
 * Draws a horizontal bar above the chart that lists the gauge's pointers as side-by-side buttons,
 * and turns a click on one into selection of that pointer in the designer. Paint computes each
 * button's width from the labels and caches the widths in _itemWidths. GetObjectAtPoint walks
 * those cached widths with the same start offset and spacing to find the clicked button, so hit
 * testing reflects the most recent Paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
  internal sealed class GaugePointersGlyph : BaseDataAdornerGlyph
  {
    public GaugePointersGlyph(DvChartDesigner designer, Action<PlotGlyphType> action) : base(designer)
    {
      _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartValuesHeaderText;
      _image = GrapeCity.ActiveReports.Design.Resources.CommonResources.DvChartValues.MakeTransparentCopy();
      // An empty cache means a click before the first paint hits nothing.
      _itemWidths = new int[0];
      _changeSelectedEncodingType = action;
    }

    public override Rectangle Bounds
    {
      get
      {
        if (_designer == null)
          return new Rectangle();

        // Full client width and DataAdornerHeight tall, moved up by its own height so its bottom
        // edge meets the top of the client rectangle.
        Rectangle clientRect = _designer.GetClientRectangle();
        Rectangle bounds = new Rectangle(clientRect.Left, clientRect.Top,
          clientRect.Width, DataAdornerHeight);
        bounds.Y -= bounds.Height;
        return bounds;
      }
    }

    public override Guid UIContext => GrapeCity.ActiveReports.Design.Win.Internal.DvChartUIContexts.DvChartPointerUIContext;

    internal override object GetObjectAtPoint(Point p)
    {
      int itemIdx = -1;

      Rectangle textableBounds = Bounds;
      textableBounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
      int x = textableBounds.Left + FieldItemsHorzPadding;
      int y = textableBounds.Top + FieldItemsVertPadding;
      int height = textableBounds.Height - 2 * FieldItemsVertPadding;
      // Rectangle.Contains excludes the right edge, and the FieldItemsHorzSpace gap between
      // buttons belongs to neither of them. With widths 60 and 80 starting at x 10 and a gap of 4,
      // button 0 covers 10 to 69 and button 1 starts at 74, so x 72 is a miss.
      for (int i = 0; i < _itemWidths.Length; i++)
      {
        Rectangle itemBounds = new Rectangle(x, y, _itemWidths[i], height);
        if (itemBounds.Contains(p))
        {
          itemIdx = i;
          break;
        }
        x += _itemWidths[i] + FieldItemsHorzSpace;
      }

      // A hit selects the designer's pointer object at that index and reports Pointer; a miss
      // restores the chart component as the selection.
      if (itemIdx >= 0)
      {
        _designer.SelectedItem = _designer.GetPlotPointerValue(itemIdx);
        _changeSelectedEncodingType(PlotGlyphType.Pointer);
      }
      else
        _designer.SelectedItem = _designer.Component;
      if (itemIdx < 0)
        return _designer.Component;
      else
        return _designer.SelectedItem;
    }

    #region Paint related
    public override void Paint(PaintEventArgs e)
    {
      // The painted height stops AdornerPaddingWidth short of the bar's full height, leaving a gap
      // between the panel and the chart.
      Rectangle bounds = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width,
        DataAdornerHeight - AdornerPaddingWidth);
      e.Graphics.FillRectangle(AdornerBorderBrush, bounds); //draw outer border
      bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
      var pointerValue = _designer.GetPlotPointerLabel(out var customIndex);
      bounds = DrawHeader(e.Graphics, bounds);
      e.Graphics.FillRectangle(AdornerBackgroundBrush, bounds);
      if (pointerValue != null && pointerValue.Count > 0)
      {
        // Widths are recomputed from the labels and the available width on every paint and kept
        // for hit testing.
        _itemWidths = GetItemWidths(pointerValue, bounds.Width);
        int itemX = bounds.Left + FieldItemsHorzPadding;
        int itemY = bounds.Top + FieldItemsVertPadding;
        int itemHeight = bounds.Height - 2 * FieldItemsVertPadding;

        for (int i = 0; i < _itemWidths.Length; i++)
        {
          Rectangle itemBounds = new Rectangle(itemX, itemY, _itemWidths[i], itemHeight);
          ControlPaint.DrawButton(e.Graphics, itemBounds, (ButtonState.Flat));
          if (customIndex == i)
            e.Graphics.DrawRectangle(SelectedAdornerPen, itemBounds);
          itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
          e.Graphics.DrawString(pointerValue[i], AdornerFont, AdornerItemTextBrush, itemBounds,
            HorizontalTextFormat);
          itemX += _itemWidths[i] + FieldItemsHorzSpace;
        }
      }
      else
        _itemWidths = new int[0];
    }
    #endregion
  }
}
