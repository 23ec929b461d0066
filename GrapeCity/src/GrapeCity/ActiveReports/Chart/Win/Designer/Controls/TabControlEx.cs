/*
 * Tab control that draws itself entirely, with tabs as slanted outlined shapes above a framed page
 * area in configurable colors and font. Each color and font setter invalidates, as does a change
 * of the selected tab, so the next paint shows the new state. paintTabs fills everything outside
 * DisplayRectangle, outlines the frame, draws the unselected tabs from last to first, then draws
 * the selected tab on top and opens its bottom edge into the page area. GetTabPoints reads
 * tabsHeight, which paintTabs sets first, so tab shapes follow the layout as of the latest paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using Graphics = System.Drawing.Graphics;

internal class TabControlEx : TabControl
{
    private Color inactiveColor = ChartColors.NormalEndColor;

    private Color outlineColor = ChartColors.BorderColor;

    private Color activeFrameColor = Color.AliceBlue;

    private Color inactiveFrameColor = ChartColors.NormalStartColor;

    private Color textColor = Color.Black;

    private Font tabFont = DefaultFontFactory.DefaultTabsFont;

    /// <summary>
    /// Top of DisplayRectangle, stored at the start of each paint; used as the bottom of every tab
    /// shape and the height of the tab text box.
    /// </summary>
    private int tabsHeight;

    public Color TextColor
    {
        get
        {
            return textColor;
        }
        set
        {
            textColor = value;
            Invalidate();
        }
    }

    public Color InactiveColor
    {
        get
        {
            return inactiveColor;
        }
        set
        {
            inactiveColor = value;
            Invalidate();
        }
    }

    public Color OutlineColor
    {
        get
        {
            return outlineColor;
        }
        set
        {
            outlineColor = value;
            Invalidate();
        }
    }

    public Color ActiveFrameColor
    {
        get
        {
            return activeFrameColor;
        }
        set
        {
            activeFrameColor = value;
            Invalidate();
        }
    }

    public Color InactiveFrameColor
    {
        get
        {
            return inactiveFrameColor;
        }
        set
        {
            inactiveFrameColor = value;
            Invalidate();
        }
    }

    public Font TabFont
    {
        get
        {
            return tabFont;
        }
        set
        {
            tabFont = value;
            Invalidate();
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new TabAppearance Appearance
    {
        get
        {
            return base.Appearance;
        }
        set
        {
            // The value is ignored and the Buttons look is kept; the property is also hidden from
            // the property grid and from designer serialization.
            if (base.Appearance != TabAppearance.Buttons)
            {
                base.Appearance = TabAppearance.Buttons;
            }
        }
    }

    public TabControlEx()
    {
        SetStyle(ControlStyles.DoubleBuffer, value: true);
        SetStyle(ControlStyles.UserPaint, value: true);
        SetStyle(ControlStyles.AllPaintingInWmPaint, value: true);
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
        base.OnSelectedIndexChanged(e);
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // An exception while drawing tabs is swallowed so it does not escape the paint handler.
        try
        {
            paintTabs(e.Graphics);
        }
        catch
        {
        }
    }

    internal void paintTabs(Graphics g)
    {
        tabsHeight = DisplayRectangle.Top;
        // Clips to everything outside the page area so the fill below does not cover the tab
        // pages.
        Region clipRegion = new Region(new Rectangle(Point.Empty, Size));
        clipRegion.Exclude(DisplayRectangle);
        g.Clip = clipRegion;
        Rectangle rect = new Rectangle(Point.Empty, Size);
        using (Brush b = new SolidBrush(activeFrameColor))
        {
            g.FillRectangle(b, rect);
        }
        using Pen blackPen = new Pen(outlineColor);
        using Pen activePen = new Pen(activeFrameColor);
        using Pen pen = new Pen(inactiveFrameColor);
        // The frame starts 2 pixels above the page area and 2 in from the left; e.g. a 300x200
        // control with page top 24 gives a rectangle at (2,22) sized 295x175.
        Rectangle frameRect = new Rectangle(2, DisplayRectangle.Top - 2, rect.Width - 5, rect.Height - DisplayRectangle.Top - 1);
        g.DrawRectangle(blackPen, frameRect);
        Brush textBrush = new SolidBrush(textColor);
        int i = base.TabCount;
        // Tabs go from last to first, so each covers the slanted right side of the tab after it,
        // and all come before the selected tab, which ends up on top.
        while (i-- > 0)
        {
            if (i != base.SelectedIndex)
            {
                DrawTab(g, i, TabFont, textBrush, blackPen, pen);
            }
        }
        frameRect.Inflate(-1, -1);
        // The inner top edge of the frame is redrawn in the active color before the selected tab
        // is painted over it.
        g.DrawLine(activePen, frameRect.X, frameRect.Y, frameRect.Width, frameRect.Y);
        if (base.SelectedIndex >= 0)
        {
            DrawTab(g, base.SelectedIndex, TabFont, textBrush, blackPen, activePen);
            Point[] currentTabPoints = GetTabPoints(base.SelectedIndex);
            // Drawing the selected tab's bottom edge in the active color hides the frame line
            // under it and joins the tab to the page area.
            g.DrawLine(activePen, currentTabPoints[0].X + 1, currentTabPoints[0].Y - 2, currentTabPoints[3].X - 3, currentTabPoints[0].Y - 2);
        }
        textBrush.Dispose();
    }

    /// <summary>
    /// Points run bottom-left, top-left, top-right, bottom-right, with the top at y 2 and the
    /// bottom at tabsHeight; adjust pulls the top-right corner in and the bottom-right slants out
    /// by tabsHeight - 2, e.g. X 10, Width 60 and tabsHeight 24 give (10,24), (10,2), (58,2),
    /// (80,24).
    /// </summary>
    protected Point[] GetTabPoints(int index)
    {
        Point[] points = new Point[4];
        Rectangle rect = GetTabRect(index);
        int adjust = -tabsHeight / 4;
        points[0] = new Point(rect.X, tabsHeight);
        points[1] = new Point(rect.X, 2);
        points[2] = new Point(rect.X + adjust + rect.Width + adjust, 2);
        points[3] = new Point(rect.X + adjust + rect.Width + adjust + tabsHeight - 2, tabsHeight);
        return points;
    }

    protected void DrawTab(Graphics g, int index, Font font, Brush textBrush, Pen blackPen, Pen whitePen)
    {
        TabPage tabPage = base.TabPages[index];
        Point[] tabPoints = GetTabPoints(index);
        // The left edge moves 2 pixels right only for the fill and moves back before the outline
        // is drawn.
        tabPoints[0].X += 2;
        tabPoints[1].X += 2;
        using (Brush b = new SolidBrush((index == base.SelectedIndex) ? activeFrameColor : inactiveColor))
        {
            g.FillPolygon(b, tabPoints);
        }
        tabPoints[0].X -= 2;
        tabPoints[1].X -= 2;
        // Raising the bottom points by 2 puts the outline's base on the frame's top line, which is
        // also 2 pixels above the page area.
        tabPoints[0].Y -= 2;
        tabPoints[3].Y -= 2;
        tabPoints[3].X -= 2;
        // A highlight in whitePen runs 1 pixel inside the outline along the left, top and right
        // sides.
        g.DrawLines(whitePen, new Point[4]
        {
            new Point(tabPoints[0].X + 1, tabPoints[0].Y + 1),
            new Point(tabPoints[1].X + 1, tabPoints[1].Y + 1),
            new Point(tabPoints[2].X, tabPoints[2].Y + 1),
            new Point(tabPoints[3].X, tabPoints[3].Y + 1)
        });
        g.DrawPolygon(blackPen, tabPoints);
        Rectangle tabRect = GetTabRect(index);
        // Here adjust comes from the tab rectangle's height rather than tabsHeight; e.g. Height 20
        // and Width 60 give a text box 60 - 10 + 9 = 59 wide.
        int adjust = -tabRect.Height / 4;
        tabRect = new Rectangle(4 + tabRect.X, 1, adjust + tabRect.Width + adjust + 9, tabsHeight);
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Near;
        format.LineAlignment = StringAlignment.Center;
        // Text is drawn in the disabled style when either the whole control or that tab page is
        // disabled, otherwise with textBrush.
        if (!base.Enabled)
        {
            ControlPaint.DrawStringDisabled(g, tabPage.Text, font, textColor, tabRect, format);
        }
        else if (TabPages[index].Enabled)
        {
            g.DrawString(tabPage.Text, font, textBrush, tabRect, format);
        }
        else
        {
            ControlPaint.DrawStringDisabled(g, tabPage.Text, font, textColor, tabRect, format);
        }
    }
}
