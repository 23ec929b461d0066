/*
 * Draws a check box by hand whenever FlatStyle is Flat, which the constructor sets; otherwise
 * painting and hover handling go to CheckBox. The box rectangle is computed lazily from the
 * current size, RightToLeft and CheckBoxInfo.BoxSize. It is cached in _checkBoxArea and cleared on
 * resize and on direction change. Text height follows the width: SetBoundsCore and
 * GetPreferredSize both use SizeControlBasedOffOfText, which measures with the same indent,
 * offsets and string format as DrawCheckBox.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ToolboxItem(false)]
  public class CheckBoxEx : CheckBox, ILayoutControl, ILayoutIndentable
  {
    #region Fields

    /// <summary>
    /// Empty means not yet computed. CheckBoxArea fills it on demand, and OnResize and
    /// OnRightToLeftChanged reset it.
    /// </summary>
    private Rectangle _checkBoxArea = Rectangle.Empty;
    private bool _isMouseOver;

    private readonly ControlRendering _controlRendering;

    /// <summary>
    /// DPI-scaled gaps between box and text. The offset of 10 moves left-to-right text clear of the
    /// box. The offset of 16 shortens right-to-left text so it ends before a box on the right.
    /// </summary>
    private readonly int _leftToRightTextRectOffset;
    private readonly int _rightToLeftTextRectOffset;
    #endregion Fields 

    #region Constructors
    public CheckBoxEx(IServiceProvider serviceProvider)
    {
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      // Left false so the background is still erased in its own step before OnPaint; DoubleBuffer
      // hides the flicker between the two.
      SetStyle(ControlStyles.AllPaintingInWmPaint, false);
      SetStyle(ControlStyles.Opaque, false); //to allow grab background image.
      _controlRendering = new ControlRendering(serviceProvider, null);
      // Must resolve to a CheckBoxInfo. Otherwise the as-cast yields null, and reading Font on the
      // next line throws.
      CheckBoxInfo = _controlRendering.ControlInfo(typeof(CheckBoxEx)) as CheckBoxInfo;
      Font = CheckBoxInfo.Font;
      // Flat is what turns on the custom painting below; choosing another FlatStyle later brings
      // back the stock rendering.
      FlatStyle = FlatStyle.Flat;

      _leftToRightTextRectOffset = _controlRendering.ScaleToCurrentDpiX(10);
      _rightToLeftTextRectOffset = _controlRendering.ScaleToCurrentDpiX(16);
    }
    #endregion Constructors 

    #region ILayoutControl Members

    public ControlInfo ControlInfo => CheckBoxInfo;
    #endregion

    #region ILayoutIndentable Members

    public int Indentions { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// Set once in the constructor and also exposed as ControlInfo.
    /// </summary>
    private CheckBoxInfo CheckBoxInfo { get; }

    private Rectangle CheckBoxArea
    {
      get
      {
        // The box is centered vertically and then raised by 1 px. For example, height 20 with a 13
        // px box gives Y = (20 - 13) / 2 - 1 = 2. Left-to-right puts the box at X 0, and
        // right-to-left puts it at Width - 15.
        if (_checkBoxArea.IsEmpty)
        {
          Rectangle paintRectangle = new Rectangle(0, 0, Width, Height);
          if (RightToLeft == RightToLeft.No)
          {
            _checkBoxArea = new Rectangle(paintRectangle.X, paintRectangle.Y + (paintRectangle.Height - CheckBoxInfo.BoxSize.Height) / 2 - 1, CheckBoxInfo.BoxSize.Width, CheckBoxInfo.BoxSize.Height);
          }
          else
          {
            _checkBoxArea = new Rectangle(paintRectangle.Right - 15, paintRectangle.Y + (paintRectangle.Height - CheckBoxInfo.BoxSize.Height) / 2 - 1, CheckBoxInfo.BoxSize.Width, CheckBoxInfo.BoxSize.Height);
          }
        }
        return _checkBoxArea;
      }
    }
    #endregion Properties 

    #region Methods

    /// <summary>
    /// Fills the background, then draws the box, border, check and text. The box or text is skipped
    /// when it falls outside the visible clip. With an Appearance other than Normal, only the
    /// background is painted.
    /// </summary>
    private void DrawCheckBox(Graphics graphics, Rectangle rect, string text, Font f, Color textColor, Color possibleBGColor, RightToLeft rtl, bool enabled, bool isHot, bool isFocus, bool isChecked, CheckState state, Appearance appearance)
    {
      using (Brush backBrush = new SolidBrush(possibleBGColor))
      {
        // An empty visible clip falls back to the full rect; otherwise only the clip bounds are
        // filled.
        graphics.FillRectangle(backBrush, graphics.IsVisibleClipEmpty ? rect : graphics.VisibleClipBounds);
      }
      var drawBox = CheckBoxArea;
      if (graphics.IsVisibleClipEmpty || graphics.IsVisible(drawBox))
      {
        if (appearance == Appearance.Normal)
        {
          //Draw the Checkbox Background HotState
          if (enabled)
          {
            using (Brush b = new LinearGradientBrush(drawBox, _controlRendering.Colors.ContentDark, _controlRendering.Colors.ControlLightLight, 45f))
            {
              graphics.FillRectangle(b, drawBox);
            }
          }
          else
          {
            graphics.FillRectangle(_controlRendering.Brushes.ControlBackground, drawBox);
          }

          // draw outer border
          if ((enabled && (isHot || isFocus)))
          {
            // The highlighted border appears only when the control is enabled and either hovered
            // or focused.
            graphics.DrawRectangle(_controlRendering.Pens.SelectedText, drawBox);
          }
          else
          {
            graphics.DrawRectangle(_controlRendering.Pens.ControlDark, drawBox);
          }

          // draw check
          int checkSize = CheckBoxInfo.BoxSize.Height / 2;
          // Half the box height puts the reference point at the box center, which DrawCheck
          // offsets from.
          if (isChecked || state == CheckState.Indeterminate)
          {
            DrawCheck(graphics, drawBox.X + checkSize, drawBox.Y + checkSize, enabled);
          }

          // An indeterminate box draws the check and then veils it with a mostly opaque background
          // fill inside the border, so it reads as a faded check.
          if (state == CheckState.Indeterminate)
          {
            using (Brush bgBrush = new SolidBrush(Color.FromArgb(200, _controlRendering.Colors.ControlBackground)))
            {
              graphics.FillRectangle(bgBrush, drawBox.X + 1, drawBox.Y + 1, drawBox.Width - 2, drawBox.Height - 2);
            }
          }
        }
      }
      if (appearance == Appearance.Normal)
      {
        // Text starts after the padding. For left-to-right the box offset also moves it right,
        // while right-to-left keeps the start and trims the width so the text ends before the box.
        int indent = ControlInfo.TextPadingLeft + 1;
        Rectangle textRect = new Rectangle(rect.X + indent, rect.Y, rect.Width - indent, rect.Height);
        if (rtl == RightToLeft.No)
        {
          textRect.X += _leftToRightTextRectOffset;
          textRect.Width -= _leftToRightTextRectOffset;
        }
        else
        {
          textRect.Width -= _rightToLeftTextRectOffset;
        }
        if (graphics.IsVisibleClipEmpty || graphics.IsVisible(textRect))
        {
          using (StringFormat sf = new StringFormat())
          {
            using (Brush b = new SolidBrush(textColor))
            {
              sf.LineAlignment = StringAlignment.Center;
              sf.Trimming = StringTrimming.EllipsisCharacter;
              sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
              if (rtl == RightToLeft.Yes)
              {
                sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
              }
              if (enabled)
              {
                graphics.DrawString(text, f, b, textRect, sf);
              }
              else
              {
                // Disabled text takes the etched look from the background color, not from
                // textColor.
                ControlPaint.DrawStringDisabled(graphics, text, f, possibleBGColor, textRect, sf);
              }
            }
            // The focus rectangle hugs the measured text. Its width comes from MeasureString and
            // its height is the measured height plus 2, centered in textRect's height. For
            // right-to-left it is aligned to textRect's right edge.
            if (isFocus) //draw focus rectangle
            {
              var strRect = textRect;
              var strSize = graphics.MeasureString(text, f, strRect.Width, sf);
              strRect.Width = (int)strSize.Width;
              strRect.Y = (strRect.Height - ((int)strSize.Height + 2)) / 2;
              strRect.Height = (int)strSize.Height + 2;
              if (rtl == RightToLeft.Yes)
              {
                strRect.X = textRect.Right - strRect.Width;
              }
              ControlPaint.DrawFocusRectangle(graphics, strRect);
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws a tick three pixels thick from a center point. The point moves up and left by 3, then
    /// the same two-segment line is drawn three times, one pixel lower each time. With center 6,6
    /// the first pass runs from 3,5 to 5,7 to 9,3.
    /// </summary>
    private void DrawCheck(Graphics graphics, int x, int y, bool enabled)
    {
      x -= 3;
      y -= 3;
      Point pt1 = new Point(x, y + 2);
      Point pt2 = new Point(x + 2, y + 4);
      Point pt3 = new Point(x + 6, y);

      //Draw the outside Checkmark
      Color color = Color.Black;
      if (!enabled)
      {
        color = _controlRendering.Colors.ControlDark;
      }
      using (var pen = new Pen(color))
      {
        graphics.DrawLine(pen, pt1, pt2);
        graphics.DrawLine(pen, pt2, pt3);
        pt1.Y++; pt2.Y++; pt3.Y++;
        graphics.DrawLine(pen, pt1, pt2);
        graphics.DrawLine(pen, pt2, pt3);
        pt1.Y++; pt2.Y++; pt3.Y++;
        graphics.DrawLine(pen, pt1, pt2);
        graphics.DrawLine(pen, pt2, pt3);
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      if (FlatStyle != FlatStyle.Flat)
      {
        base.OnMouseEnter(e);
        return;
      }
      _isMouseOver = true;
      // Inflated by 1 px because DrawRectangle paints the border one pixel past the rectangle's
      // Right and Bottom. Only the box repaints, since only its border reacts to hover.
      Invalidate(Rectangle.Inflate(this.CheckBoxArea, 1, 1));
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      if (FlatStyle != FlatStyle.Flat)
      {
        base.OnMouseLeave(e);
        return;
      }
      _isMouseOver = false;
      Invalidate(Rectangle.Inflate(this.CheckBoxArea, 1, 1));

    }

    /// <summary>
    /// Focus affects both the box border and the text focus rectangle, so the whole control
    /// repaints.
    /// </summary>
    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
    }
    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (FlatStyle != FlatStyle.Flat)
      {
        base.OnPaint(e);
        return;
      }

      Graphics g = e.Graphics;
      Rectangle bounds = new Rectangle(0, 0, this.Width, this.Height);
      DrawCheckBox(g, bounds, this.Text, this.Font, this.ForeColor, this.BackColor, this.RightToLeft, Enabled, _isMouseOver, Focused, Checked, CheckState, Appearance);
    }

    /// <summary>
    /// Keeps the base preferred width and replaces the height with the text-based height for that
    /// width.
    /// </summary>
    public override Size GetPreferredSize(Size proposedSize)
    {
      Size preferredSize = base.GetPreferredSize(proposedSize);
      int height = SizeControlBasedOffOfText(preferredSize.Height, preferredSize.Width);
      preferredSize.Height = height;
      return preferredSize;
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      // A width change can rewrap the text, so the height is recomputed and marked as specified so
      // the base applies it.
      if (Width != width)
      {
        specified |= BoundsSpecified.Height;
        height = SizeControlBasedOffOfText(height, width);
      }
      base.SetBoundsCore(x, y, width, height, specified);
    }
    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      // Clears the cached box so the next CheckBoxArea read recomputes it for the new size.
      _checkBoxArea = Rectangle.Empty;
    }

    protected override void OnRightToLeftChanged(EventArgs e)
    {
      base.OnRightToLeftChanged(e);
      // The box switches sides with direction, so the cached position is dropped.
      _checkBoxArea = Rectangle.Empty;
    }

    /// <summary>
    /// Returns the measured text height plus 1, never below ControlInfo.Height. The width is
    /// reduced by the same indent and direction offset that DrawCheckBox uses. Empty text returns
    /// proposedHeight unchanged. For example, a measured 31.4 rounds to 31 and gives 32 against a
    /// minimum of 20.
    /// </summary>
    private int SizeControlBasedOffOfText(int proposedHeight, int proposedWidth)
    {
      if (Text.Length == 0)
      {
        return proposedHeight;
      }
      using (StringFormat sf = new StringFormat())
      {
        // A 1x1 bitmap supplies a Graphics for measuring without needing the control's window
        // handle.
        using (Bitmap b = new Bitmap(1, 1))
        {
          using (Graphics g = Graphics.FromImage(b))
          {
            sf.LineAlignment = StringAlignment.Center;
            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            if (RightToLeft == RightToLeft.Yes)
            {
              sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            int indent = ControlInfo.TextPadingLeft + 1;
            int controlWidth = proposedWidth - indent;
            if (RightToLeft == RightToLeft.No)
            {
              controlWidth -= _leftToRightTextRectOffset;
            }
            else
            {
              controlWidth -= _rightToLeftTextRectOffset;
            }
            proposedHeight = Math.Max(Convert.ToInt32(g.MeasureString(Text, Font, controlWidth, sf).Height) + 1, ControlInfo.Height);
          }

        }
      }
      return proposedHeight;
    }
    #endregion Methods 
  }
}
