/*
 * Draws a vertical panel to the right of the chart that lists encoding categories as stacked tabs,
 * expands the active tab to show its field entries, and turns clicks into designer selections.
 * Paint rebuilds the menu from the designer's current labels and records the rectangle of every
 * tab and every entry of the active tab. GetObjectAtPoint hit-tests against those recorded
 * rectangles, so it sees the layout of the most recent Paint. The active tab index is shared
 * state: clicks change it, Paint highlights and expands that tab, and ActiveMenu, UIContext and
 * the selection lookup all read it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
  internal sealed partial class EncodingsGlyph : BaseDataAdornerGlyph
  {
    /// <summary>
    /// The callback receives the active tab's type whenever a click selects one of that tab's
    /// entries.
    /// </summary>
    public EncodingsGlyph(DvChartDesigner designer, Action<PlotGlyphType> action) : base(designer)
    {
      _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartEncodingsHeaderText;
      _image = GrapeCity.ActiveReports.Design.Resources.CommonResources.DvChartEncodings.MakeTransparentCopy();
      _changeSelectedEncodingType = action;
    }

    /// <summary>
    /// Indexes the menu built by the latest Paint, so the result follows that build's tab order.
    /// </summary>
    public PlotGlyphType ActiveMenu => _menu[_activeMenuIndex].PlotEncodingsType;

    public override Rectangle Bounds
    {
      get
      {
        if (_designer == null)
          return new Rectangle();

        // A strip DataAdornerWidth wide and as tall as the client area, shifted by the client
        // width so it sits just right of it; for example, a client X of 10 and width of 300 give a
        // strip starting at X 310.
        Rectangle clientRect = _designer.GetClientRectangle();
        Rectangle bounds = new Rectangle(clientRect.Left, clientRect.Top, DataAdornerWidth, clientRect.Height);
        bounds.X += clientRect.Width;
        return bounds;
      }
    }

    /// <summary>
    /// Only the five encoding tab types map to a context; any other active type throws.
    /// </summary>
    public override Guid UIContext
    {
      get
      {
        switch (ActiveMenu)
        {
          case PlotGlyphType.Details:
            return GrapeCity.ActiveReports.Design.Win.Internal.DvChartUIContexts.DvChartDetailsUIContext;
          case PlotGlyphType.Color:
            return GrapeCity.ActiveReports.Design.Win.Internal.DvChartUIContexts.DvChartColorUIContext;
          case PlotGlyphType.Shape:
            return GrapeCity.ActiveReports.Design.Win.Internal.DvChartUIContexts.DvChartShapeUIContext;
          case PlotGlyphType.Size:
            return GrapeCity.ActiveReports.Design.Win.Internal.DvChartUIContexts.DvChartSizeUIContext;
          case PlotGlyphType.Text:
            return GrapeCity.ActiveReports.Design.Win.Internal.DvChartUIContexts.DvChartTextUIContext;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// A point inside a tab header makes that tab active and ends the scan; otherwise entries are
    /// tested against the rectangles Paint last assigned, and itemIdx holds a position within that
    /// tab's Items.
    /// </summary>
    internal override object GetObjectAtPoint(Point p)
    {
      int itemIdx = -1;
      for (int i = 0; i < _menu.Count; i++)
      {
        MainMenuItem menuItem = _menu[i];
        if (menuItem.Bounds.Contains(p))
        {
          _activeMenuIndex = i;
          break;
        }

        for (int n = 0; n < menuItem.Items.Count; n ++)
        {
          if (menuItem.Items[n].Bounds.Contains(p))
          {
            itemIdx = n;
            break;
          }
        }
      }
      // An entry hit selects the matching designer object for the active tab and reports the tab's
      // type through the callback. A click anywhere else, including on a tab header, puts the
      // selection back on the chart component. The invalidate redraws the panel so the new active
      // tab and highlight appear.
      if (_activeMenuIndex >= 0)
      {
        if (itemIdx >= 0)
        {
          _designer.SelectedItem = GetSelectedComponent(ActiveMenu, itemIdx);
          _changeSelectedEncodingType(ActiveMenu);
        }
        else
          _designer.SelectedItem = _designer.Component;
        _designer.BehaviorService.Invalidate();
      }

      // Returns the chart component when no entry was hit, otherwise the newly selected object.
      if (itemIdx < 0)
        return _designer.Component;
      else
        return _designer.SelectedItem;
    }

    private partial class MenuItem
    {
      public Rectangle Bounds { get; set; }
    }

    private partial class MainMenuItem : MenuItem
    {
      public List<MenuItem> Items { get; set; }
    }

    /// <summary>
    /// Maps a tab type and entry index to the designer object for that encoding entry; any type
    /// other than the five encoding tabs throws.
    /// </summary>
    private System.ComponentModel.IComponent GetSelectedComponent(PlotGlyphType type, int i)
    {
      switch (type)
      {
        case PlotGlyphType.Details:
          return _designer.GetPlotDetails(i);
        case PlotGlyphType.Color:
          return _designer.GetPlotColorValue(i);
        case PlotGlyphType.Shape:
          return _designer.GetPlotShapeValue(i);
        case PlotGlyphType.Size:
          return _designer.GetPlotSizeValue(i);
        case PlotGlyphType.Text:
          return _designer.GetPlotLabels(i);
        default:
          throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }

    #region Paint related

    public override void Paint(PaintEventArgs e)
    {
      Rectangle headerBounds = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top,
        DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
      e.Graphics.FillRectangle(AdornerBorderBrush, headerBounds); //draw outer border
      // Shrinking each side by half the border width leaves a border-colored frame around the
      // content.
      headerBounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
      // The menu is rebuilt on every paint so tab counts and selected indices follow the
      // designer's current state, and hit testing works on these fresh objects whose bounds are
      // set below.
      _menu = GetMenu();
      // DrawHeader returns the remaining area, which holds the tabs and entries.
      headerBounds = DrawHeader(e.Graphics, headerBounds);
      e.Graphics.FillRectangle(AdornerBackgroundBrush, headerBounds);
      if (_menu != null && _menu.Count > 0)
      {
        int totalItemHeight = GetItemHeight();
        int itemX = headerBounds.Left;
        int itemY = headerBounds.Top;
        int itemWidth = headerBounds.Width;
        for (int i = 0; i < _menu.Count; i++)
        {
          MainMenuItem menuItem = _menu[i];
          bool active = _activeMenuIndex == i;
          //main tabs background
          Rectangle bounds = new Rectangle(itemX, itemY, itemWidth, totalItemHeight);
          menuItem.Bounds = bounds;
          e.Graphics.FillRectangle(new SolidBrush(active ? SystemColors.ActiveCaption : Color.LightGray), bounds);
          //main tabs text
          bounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
          e.Graphics.DrawString($"{menuItem.Text} [{menuItem.Items.Count}]", AdornerFont, AdornerItemTextBrush, bounds, HorizontalTextFormat);
          itemY += totalItemHeight;

          // Only the active tab's entries are drawn and given bounds. They are inset by
          // FieldItemsHorzPadding on both sides and each takes one item height below the tab.
          if (active)
          {
            for (int j = 0; j < menuItem.Items.Count; j ++)
            {
              MenuItem subMenuItem = menuItem.Items[j];
              Rectangle itemBounds = new Rectangle(itemX + FieldItemsHorzPadding,
                itemY + FieldItemsVertPadding, itemWidth - (FieldItemsHorzPadding * 2),
                totalItemHeight);
              subMenuItem.Bounds = itemBounds;
              ControlPaint.DrawButton(e.Graphics, itemBounds, ButtonState.Flat);

              itemBounds.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
              e.Graphics.DrawString(subMenuItem.Text, AdornerFont, AdornerItemTextBrush, itemBounds,
                HorizontalTextFormat);

              itemY += totalItemHeight;
              if (menuItem.SelectedItemIndex == j)
                e.Graphics.DrawRectangle(SelectedAdornerPen, itemBounds);
            }
            // This pushes the tabs after the active one down to the bottom edge. For example, with
            // a height of 400, an item height of 20, five tabs and three entries, the gap is 400 -
            // 20 * 8 = 240, so the last tab ends exactly at the bottom. When the entries do not
            // fit, the value is negative.
            int extraEmptySpace = headerBounds.Height - totalItemHeight * (_menu.Count + menuItem.Items.Count);
            itemY += extraEmptySpace;
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Fetches every encoding's labels and selected index from the designer, including those of
    /// hidden tabs. Details, Color, Shape and Size tabs are added only when their Show flags allow.
    /// The Text tab is always added last, so the menu is never empty and the tab order is fixed.
    /// </summary>
    private List<MainMenuItem> GetMenu()
    {
      List<string> detailsValue = _designer.GetPlotDetailsLabel(out int idx);
      List<string> textValue = _designer.GetPlotTextLabel(out var textIndex);
      List<string> colorValue = _designer.GetPlotColorValueLabel(out var colorIndex);
      List<string> shapeValue = _designer.GetPlotShapeValueLabel(out var shapeIndex);
      List<string> sizevalue = _designer.GetPlotSizeValueLabel(out var sizeIndex);

      List<MainMenuItem> menu = new List<MainMenuItem>();
      if (ShowDetails)
      {
        menu.Add(new MainMenuItem(PlotGlyphType.Details)
        {
          Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartEncodingsDetails,
          Items = detailsValue.Select(a => new MenuItem { Text = a }).ToList(),
          SelectedItemIndex = idx
        }
        );
      }
      if (ShowColor)
      {
        menu.Add(new MainMenuItem(PlotGlyphType.Color)
        {
          Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartEncodingsColor,
          Items = colorValue.Select(a => new MenuItem { Text = a }).ToList(),
          SelectedItemIndex = colorIndex
        }
        );
      }
      if (ShowShape)
      {
        menu.Add(new MainMenuItem(PlotGlyphType.Shape)
        {
          Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartEncodingsShape,
          Items = shapeValue.Select(a => new MenuItem { Text = a }).ToList(),
          SelectedItemIndex = shapeIndex
        }
        );
      }
      if (ShowSize)
      {
        menu.Add(new MainMenuItem(PlotGlyphType.Size)
        {
          Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartEncodingsSize,
          Items = sizevalue.Select(a => new MenuItem { Text = a }).ToList(),
          SelectedItemIndex = sizeIndex
        }
        );
      }
      menu.Add(new MainMenuItem(PlotGlyphType.Text)
      {
        Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartEncodingsText,
        Items = textValue.Select(a => new MenuItem { Text = a }).ToList(),
        SelectedItemIndex = textIndex
      }
      );
      return menu;
    }
  }
}
