/*
 * Draws a panel to the right of the chart listing the gauge's custom labels as stacked buttons,
 * and outlines the selected one. A click on a button selects that custom label in the designer.
 * Paint and GetObjectAtPoint each fetch the label list from the designer and compute the row
 * positions themselves, with no stored layout shared between them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
  internal sealed class GaugeLabelsGlyph : BaseDataAdornerGlyph
  {
    /// <summary>
    /// The callback receives CustomLabel whenever a click selects a label.
    /// </summary>
    public GaugeLabelsGlyph(DvChartDesigner designer, Action<PlotGlyphType> action) : base(designer)
    {
      _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartLabelsHeaderText;
      _image = GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.Values_PointLabels_16.MakeTransparentCopy();
      _changeSelectedEncodingType = action;
    }

    public override Rectangle Bounds
    {
      get
      {
        if (_designer == null)
          return new Rectangle();

        // The strip is DataAdornerWidth wide and as tall as the client area, placed just right of
        // it.
        Rectangle clientRect = _designer.GetClientRectangle();
        Rectangle bounds = new Rectangle(clientRect.Left, clientRect.Top, DataAdornerWidth, clientRect.Height);
        bounds.X += clientRect.Width;
        return bounds;
      }
    }

    public override Guid UIContext => GrapeCity.ActiveReports.Design.Win.Internal.DvChartUIContexts.DvChartCustomLabelUIContext;

    /// <summary>
    /// Rebuilds the row rectangles from the glyph bounds, HeaderHeight and the padding constants
    /// instead of reading stored bounds, so a layout change in Paint must be repeated here. Rows
    /// follow one another at GetItemHeight: with an item height of 20 and the first row at y 50, a
    /// point at y 75 falls in row 1.
    /// </summary>
    internal override object GetObjectAtPoint(Point p)
    {
      int itemIdx = -1;

      Rectangle textableBounds = Bounds;
      textableBounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
      int x = textableBounds.Left + FieldItemsHorzPadding;
      int y = textableBounds.Top + HeaderHeight + FieldItemsVertPadding;
      int height = GetItemHeight();
      int width = textableBounds.Width - 2 * FieldItemsHorzPadding;
      var customLabelValue = _designer.GetPlotCustomLabel(out var customLabelIndex);
      for (int i = 0; i < customLabelValue.Count; i++)
      {
        Rectangle itemBounds = new Rectangle(x, y, width, height);
        if (itemBounds.Contains(p))
        {
          itemIdx = i;
          break;
        }
        y += height;
      }
      // A hit selects the designer's custom label object at that index and reports CustomLabel; a
      // miss moves the selection back to the chart component.
      if (itemIdx >= 0)
      {
        _designer.SelectedItem = _designer.GetPlotCustomLabelValue(itemIdx);
        _changeSelectedEncodingType(PlotGlyphType.CustomLabel);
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
      Rectangle bounds = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top,
        DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
      int totalItemHeight = GetItemHeight();
      e.Graphics.FillRectangle(AdornerBorderBrush, bounds); //draw outer border
      bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
      var customLabelValue = _designer.GetPlotCustomLabel(out var customIndex);
      bounds = DrawHeader(e.Graphics, bounds);
      e.Graphics.FillRectangle(AdornerBackgroundBrush, bounds);
      // When the list is null or empty, only the header and the background are drawn.
      if (customLabelValue != null && customLabelValue.Count > 0)
      {
        int itemX = bounds.Left + FieldItemsHorzPadding;
        int itemY = bounds.Top + FieldItemsVertPadding;
        int itemHeight = totalItemHeight;

        for (int i = 0; i < customLabelValue.Count; i++)
        {
          Rectangle itemBounds = new Rectangle(itemX, itemY, bounds.Width - (FieldItemsHorzPadding * 2),
            itemHeight);
          ControlPaint.DrawButton(e.Graphics, itemBounds, (ButtonState.Flat));
          // The label the designer reports as selected is outlined on the full button, before the
          // rectangle is shrunk for the text.
          if (customIndex == i)
            e.Graphics.DrawRectangle(SelectedAdornerPen, itemBounds);
          itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
          e.Graphics.DrawString(customLabelValue[i], AdornerFont, AdornerItemTextBrush, itemBounds,
            HorizontalTextFormat);
          itemY += totalItemHeight;
        }
      }
    }
    #endregion
  }
}
