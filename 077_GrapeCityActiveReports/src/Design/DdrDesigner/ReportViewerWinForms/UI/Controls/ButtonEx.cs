/*
 * Paints a WinForms button entirely by hand. OnPaint passes the full bounds to DrawButton, which
 * layers an optional shadow, a vertical gradient fill, an antialiased rounded border and a focus
 * rectangle. It then hands layout to CalcRectangles and drawing to DrawImage and DrawText. Colors
 * come either from the theme held by ControlRendering or, when UseCustomRenderer is set, from the
 * BackStart/BackEnd, ShadowStart/ShadowEnd and BorderColor properties. Mouse and focus handlers
 * only flip the _isMouseOver and _isPressed flags and invalidate, so all visual state is read back
 * during the next paint. GetStringFormat is shared by measuring and drawing, so both use the same
 * alignment and wrapping.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    // The rounded-shape and twips helpers are Win.Internal's GraphicsDrawingExtensions.
    using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ToolboxItem(false)]
  public class ButtonEx : Button, ILayoutControl, ILayoutIndentable
  {
    #region Fields

    /// <summary>
    /// Source of theme colors, the control info and disabled-image drawing. It is created per
    /// button from the service provider and the optional theme manager.
    /// </summary>
    private readonly ControlRendering _controlRendering;
    private bool _isMouseOver;
    private bool _isPressed;
    /// <summary>
    /// Set to false in the constructor and readonly, so text is always laid out on one line and
    /// trimmed with an ellipsis.
    /// </summary>
    private readonly bool _wordWrap;
    private int _indentions;
    private readonly ControlInfo _controlInfo;

    private Color _borderColor;
    /// <summary>
    /// Face gradient (clStart/clEnd) and shadow gradient (clBorderStart/clBorderEnd). Their
    /// properties expose setters outside the class, while the getters stay private.
    /// </summary>
    private Color clStart;
    private Color clEnd;
    private Color clBorderStart;
    private Color clBorderEnd;

    #endregion Fields 

    #region Constructors

    public ButtonEx(IServiceProvider serviceProvider, GrapeCity.ActiveReports.Viewer.Win.Theming.IThemeManager themeManager = null)
    {
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      SetStyle(ControlStyles.Opaque, false); //to allow grab background image.
      // A transparent back color is allowed by SupportsTransparentBackColor. Only inset rectangles
      // are filled, so the parent shows through at the rounded corners and in the outer pixel
      // ring.
      BackColor = Color.Transparent;
      _wordWrap = false;
      _controlRendering = new ControlRendering(serviceProvider, themeManager);
      // The rendering helper must return a ButtonInfo for this type. Any other ControlInfo makes
      // the as-cast yield null, and the Font read on the next line then throws.
      _controlInfo = _controlRendering.ControlInfo(typeof(ButtonEx)) as ButtonInfo;
      Font = _controlInfo.Font;
      this.UseShadow = true;
      this.CornerRadius = 4;
      this.clStart = _controlRendering.Colors.ControlStart;
      this.clEnd = _controlRendering.Colors.ControlEnd;
      this.clBorderStart = _controlRendering.Colors.ControlStartDark;
      this.clBorderEnd = _controlRendering.Colors.ControlEndDark;
      this._borderColor = _controlRendering.Colors.ControlStartDark;
    }
    #endregion Constructors 

    #region Properties

    /// <summary>
    /// Used for the outline only when UseCustomRenderer is true; the theme path ignores it.
    /// </summary>
    public Color BorderColor
    {
      private get { return _borderColor; }
      set { _borderColor = value; Invalidate(); }
    }

    /// <summary>
    /// Shadow gradient colors, painted only while UseShadow is true.
    /// </summary>
    internal Color ShadowStartColor
    {
      private get { return clBorderStart; }
      set { this.clBorderStart = value; Invalidate(); }
    }

    internal Color ShadowEndColor
    {
      private get { return clBorderEnd; }
      set { this.clBorderEnd = value; Invalidate(); }
    }

    /// <summary>
    /// Face gradient colors. In custom-renderer mode, hover and press derive lighter or darker
    /// variants from these.
    /// </summary>
    internal Color BackStartColor
    {
      private get { return clStart; }
      set { this.clStart = value; Invalidate(); }
    }

    internal Color BackEndColor
    {
      private get { return clEnd; }
      set { this.clEnd = value; Invalidate(); }
    }

    /// <summary>
    /// Unlike the color setters, these auto-properties do not invalidate, so changes appear only at
    /// the next repaint.
    /// </summary>
    internal int CornerRadius { get; set; }

    internal bool UseShadow { get; set; }

    internal bool UseCustomRenderer { get; set; }
    #endregion Properties 

    #region Methods

    /// <summary>
    /// Works inward from the bounds. tRect is inset 1 px on every side and carries the border, the
    /// shadow and fill sit 1 px further in, and text and image get a 4 px inset. For a 75x23
    /// button, tRect is 1,1,73,21, the shadow is 2,2,72,20, the theme fill is 2,2,71,19 and the
    /// content area is 4,4,67,15.
    /// </summary>
    private void DrawButton(Graphics graphics, Rectangle rect, string text, Font font)
    {
      Rectangle tRect = new Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 2, rect.Height - 2);
      Color bStartColor = BackStartColor;
      Color bEndColor = BackEndColor;
      if (UseCustomRenderer)
      {
        if (_isMouseOver)
        {
          bStartColor = ControlColors.Light(BackStartColor, 30);
          bEndColor = ControlColors.Light(BackEndColor, 30);
        }
        // Checked after hover, so a pressed button shows the pressed colors even while the pointer
        // is still over it.
        if (_isPressed)
        {
          bStartColor = ControlColors.Dark(BackStartColor, 30);
          bEndColor = ControlColors.Dark(BackEndColor, 30);
        }
      }
      else
      {
        if (_isMouseOver)
        {
          bStartColor = _controlRendering.Colors.ControlStartLight;
          bEndColor = _controlRendering.Colors.ControlEndLight;
        }
        if (_isPressed)
        {
          bStartColor = _controlRendering.Colors.ControlStartDark;
          bEndColor = _controlRendering.Colors.ControlEndDark;
        }
      }
      if (UseShadow)
      {
        var shadowRect = new Rectangle(tRect.X + 1, tRect.Y + 1, tRect.Width - 1, tRect.Height - 1);
        using (var shadowBrush = new LinearGradientBrush(shadowRect, ShadowStartColor, ShadowEndColor, 90f))
        {
          graphics.FillRectangle(shadowBrush, shadowRect);
        }
      }
      // The custom path fills the same rectangle as the shadow and paints over it. The theme path
      // fills one pixel narrower and shorter, which leaves a strip of shadow at the right and
      // bottom.
      var fillRect = UseCustomRenderer ? new Rectangle(tRect.X + 1, tRect.Y + 1, tRect.Width - 1, tRect.Height - 1) : new Rectangle(tRect.X + 1, tRect.Y + 1, tRect.Width - 2, tRect.Height - 2);
      using (var fillBrush = new LinearGradientBrush(fillRect, bStartColor, bEndColor, 90f))
      {
        graphics.FillRectangle(fillBrush, fillRect);
      }
      // Antialiasing is switched on only for the rounded border and then restored, so the focus
      // rectangle and text keep the incoming smoothing mode.
      var oldSmoothMode = graphics.SmoothingMode;
      graphics.SmoothingMode = SmoothingMode.AntiAlias;
      using (Pen borderPen = new Pen(UseCustomRenderer ? BorderColor : ControlColors.Dark(_controlRendering.Colors.ControlDark, 30)))
      {
        GraphicsUnitConverter.DrawRoundedRectangle(graphics, borderPen, tRect, new Size(CornerRadius, CornerRadius));
        // In theme mode, a default button gets a second, square outline just inside the rounded
        // one.
        if (IsDefault && !UseCustomRenderer)
        {
          graphics.DrawRectangle(borderPen, new Rectangle(tRect.X + 1, tRect.Y + 1, tRect.Width - 2, tRect.Height - 2));
        }
      }
      graphics.SmoothingMode = oldSmoothMode;
      // The focus cue is drawn at a 4 px inset, for example 4,4,68,16 on a 75x23 button.
      if (Focused && !UseCustomRenderer)
      {
        Rectangle r = new Rectangle(rect.X + 4, rect.Y + 4, rect.Width - 7, rect.Height - 7);
        ControlPaint.DrawFocusRectangle(graphics, r, _controlRendering.Colors.ControlDark, _controlRendering.Colors.ControlBackground);
      }

      Rectangle textRect, imgRect;
      // Layout is computed from the same text and font that DrawText receives, so the measured and
      // drawn sizes match.
      CalcRectangles(out textRect, out imgRect, new Rectangle(rect.X + 4, rect.Y + 4, rect.Width - 8, rect.Height - 8), graphics, ImageList, ImageIndex, Image, text, _wordWrap, RightToLeft, font, ImageAlign, TextAlign, _isPressed);
      DrawImage(graphics, Enabled, imgRect, ImageList, ImageIndex, Image);
      DrawText(graphics, text, _wordWrap, RightToLeft, Enabled, ForeColor, textRect, font, TextAlign, ImageAlign);
    }

    /// <summary>
    /// Produces the image and text rectangles inside rect. The image size comes from the
    /// ImageList's ImageSize when the index is valid, otherwise from Image itself. It stays empty
    /// when neither applies, which gives a zero-size image rectangle.
    /// </summary>
    private static void CalcRectangles(out Rectangle textRect, out Rectangle imgRect, Rectangle rect, Graphics dc, ImageList imgs, int imgIndex, Image img, string text, bool wordWrap, RightToLeft rtl, Font font, ContentAlignment imgAlign, ContentAlignment textAlign, bool isButtonPressed)
    {
      Size imgSize = Size.Empty;
      if (imgs != null && imgIndex >= 0)
      {
        if (imgIndex < imgs.Images.Count)
        {
          imgSize = imgs.ImageSize;
        }
      }
      if (imgSize.IsEmpty && img != null)
      {
        imgSize = new Size(img.Width, img.Height);
      }
      SizeF textSize;
      // Measuring with the same StringFormat as DrawText keeps wrapping, trimming and hotkey
      // handling identical between layout and drawing.
      using (var sf = GetStringFormat(wordWrap, rtl, textAlign, imgAlign))
      {
        textSize = dc.MeasureString(text, font, new SizeF(rect.Width, rect.Height), sf);
      }
      textRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
      imgRect = new Rectangle(rect.X, rect.Y, imgSize.Width, imgSize.Height);

      // When both alignments are centered, image and text are centered as a pair. The space left
      // after the image and the measured text is split evenly. For example, width 67, image 16 and
      // text 30 give left = (67-16-30)/2 = 10 after truncating 10.5. The text rectangle then
      // starts after the image width, and GetStringFormat centers the text inside it.
      if (imgAlign == ContentAlignment.MiddleCenter && textAlign == ContentAlignment.MiddleCenter)
      {
        // special case
        textRect.X += imgSize.Width;
        textRect.Width -= imgSize.Width;
        int left = (int)((rect.Width - imgSize.Width - textSize.Width) / 2);
        imgRect.X = rect.X + left;
        imgRect.Y = rect.Y + (rect.Height - imgSize.Height) / 2;
      }
      else
      {
        // Otherwise only the image is positioned. The text keeps the full rect and is aligned by
        // the StringFormat, so image and text can overlap.
        switch (imgAlign)
        {
          case ContentAlignment.TopLeft:
            imgRect.X = rect.X;
            imgRect.Y = rect.Y;
            break;
          case ContentAlignment.TopCenter:
            imgRect.X = rect.X + (rect.Width - imgSize.Width) / 2;
            imgRect.Y = rect.Y;
            break;
          case ContentAlignment.TopRight:
            imgRect.X = rect.Right - imgSize.Width;
            imgRect.Y = rect.Y;
            break;
          case ContentAlignment.MiddleLeft:
            imgRect.X = rect.X;
            imgRect.Y = rect.Y + (rect.Height - imgSize.Height) / 2;
            break;
          case ContentAlignment.MiddleCenter:
            imgRect.X = rect.X + (rect.Width - imgSize.Width) / 2;
            imgRect.Y = rect.Y + (rect.Height - imgSize.Height) / 2;
            break;
          case ContentAlignment.MiddleRight:
            imgRect.X = rect.Right - imgSize.Width;
            imgRect.Y = rect.Y + (rect.Height - imgSize.Height) / 2;
            break;
          case ContentAlignment.BottomLeft:
            imgRect.X = rect.X;
            imgRect.Y = rect.Bottom - imgSize.Height;
            break;
          case ContentAlignment.BottomCenter:
            imgRect.X = rect.X + (rect.Width - imgSize.Width) / 2;
            imgRect.Y = rect.Bottom - imgSize.Height;
            break;
          case ContentAlignment.BottomRight:
            imgRect.X = rect.Right - imgSize.Width;
            imgRect.Y = rect.Bottom - imgSize.Height;
            break;
        }
      }
      // Pressing shifts both rectangles one pixel right and down to give a pushed-in look.
      if (isButtonPressed)
      {
        // shift
        textRect.X++;
        textRect.Y++;
        imgRect.X++;
        imgRect.Y++;
      }
    }

    /// <summary>
    /// An ImageList entry with a valid index takes precedence over Image. When disabled, images are
    /// drawn through ControlRendering.DrawImageDisabled instead of directly.
    /// </summary>
    private void DrawImage(Graphics dc, bool enabled, Rectangle imgRect, ImageList imgs, int imgIndex, Image img)
    {
      if ((imgs != null && imgIndex >= 0 && imgIndex < imgs.Images.Count) || img != null)
      {
        if (imgs != null && imgIndex >= 0 && imgIndex < imgs.Images.Count)
        {
          if (enabled) // draw image
          {
            imgs.Draw(dc, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, imgIndex);
          }
          else
          {
            _controlRendering.DrawImageDisabled(dc, imgs.Images[imgIndex], imgRect);
          }
        }
        else
        {
          if (enabled) // draw image
          {
            dc.DrawImage(img, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height);
          }
          else
          {
            _controlRendering.DrawImageDisabled(dc, img, imgRect);
          }
        }
      }
    }

    /// <summary>
    /// Returns a new StringFormat that the caller must dispose; both callers do so with using.
    /// </summary>
    private static StringFormat GetStringFormat(bool wordWrap, RightToLeft rtl, ContentAlignment textAlign, ContentAlignment imgAlign)
    {
      StringFormat sf = new StringFormat();
      // Text that does not fit is cut with an ellipsis, and with NoWrap it stays on one line.
      sf.Trimming = StringTrimming.EllipsisCharacter;
      // word wrap
      sf.FormatFlags = 0;
      if (!wordWrap)
      {
        sf.FormatFlags = StringFormatFlags.NoWrap;
      }
      // Show draws an ampersand-marked mnemonic as an underlined character instead of drawing the
      // ampersand.
      sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
      if (rtl == RightToLeft.Yes)
      {
        sf.FormatFlags = sf.FormatFlags | StringFormatFlags.DirectionRightToLeft;
      }
      // Must mirror the special case in CalcRectangles, which narrows the text rectangle so it
      // sits beside a centered image.
      if (imgAlign == ContentAlignment.MiddleCenter && textAlign == ContentAlignment.MiddleCenter)
      {
        sf.Alignment = StringAlignment.Center;
        sf.LineAlignment = StringAlignment.Center;
        return sf;
      }
      // Each ContentAlignment maps to a horizontal Alignment and a vertical LineAlignment: Left or
      // Top becomes Near, Center or Middle becomes Center, and Right or Bottom becomes Far.
      switch (textAlign)
      {
        case ContentAlignment.TopLeft:
          sf.Alignment = StringAlignment.Near;
          sf.LineAlignment = StringAlignment.Near;
          break;
        case ContentAlignment.TopCenter:
          sf.Alignment = StringAlignment.Center;
          sf.LineAlignment = StringAlignment.Near;
          break;
        case ContentAlignment.TopRight:
          sf.Alignment = StringAlignment.Far;
          sf.LineAlignment = StringAlignment.Near;
          break;
        case ContentAlignment.MiddleLeft:
          sf.Alignment = StringAlignment.Near;
          sf.LineAlignment = StringAlignment.Center;
          break;
        case ContentAlignment.MiddleCenter:
          sf.Alignment = StringAlignment.Center;
          sf.LineAlignment = StringAlignment.Center;
          break;
        case ContentAlignment.MiddleRight:
          sf.Alignment = StringAlignment.Far;
          sf.LineAlignment = StringAlignment.Center;
          break;
        case ContentAlignment.BottomLeft:
          sf.Alignment = StringAlignment.Near;
          sf.LineAlignment = StringAlignment.Far;
          break;
        case ContentAlignment.BottomCenter:
          sf.Alignment = StringAlignment.Center;
          sf.LineAlignment = StringAlignment.Far;
          break;
        case ContentAlignment.BottomRight:
          sf.Alignment = StringAlignment.Far;
          sf.LineAlignment = StringAlignment.Far;
          break;
      }
      return sf;
    }

    private void DrawText(Graphics dc, string text, bool wordWrap, RightToLeft rtl, bool enabled, Color c, Rectangle textRect, Font font, ContentAlignment textAlign, ContentAlignment imgAlign)
    {
      // Null or empty text draws nothing, while the image has already been drawn by the caller.
      if (string.IsNullOrEmpty(text))
      {
        return;
      }

      // Disabled text always uses the theme's GrayText and ignores ForeColor.
      if (!enabled)
      {
        c = _controlRendering.Colors.GrayText;
      }
      using (var sf = GetStringFormat(wordWrap, rtl, textAlign, imgAlign))
      {
        using (SolidBrush sb = new SolidBrush(c))
        {
          dc.DrawString(text, font, sb, textRect, sf);
        }
      }
    }

    /// <summary>
    /// Does not call base.OnPaint, so none of the standard Button painting happens; the full
    /// control bounds go to DrawButton.
    /// </summary>
    protected override void OnPaint(PaintEventArgs pe)
    {
      Graphics g = pe.Graphics;
      Rectangle r = new Rectangle(0, 0, Width, Height);
      DrawButton(g, r, this.Text, this.Font);
    }

    /// <summary>
    /// Focus decides whether the focus rectangle is drawn, so the whole control repaints.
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

    /// <summary>
    /// The hover and press flags are read only by DrawButton, and each change invalidates so the
    /// new colors appear.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      _isMouseOver = true;
      Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      _isMouseOver = false;
      Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Only the left button toggles the pressed look, though every button still gets the base
      // handling.
      if ((e.Button & MouseButtons.Left) > 0)
      {
        _isPressed = true;
        Invalidate();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if ((e.Button & MouseButtons.Left) > 0)
      {
        _isPressed = false;
        Invalidate();
      }
    }
    #endregion Methods 

    #region ILayoutControl Members

    public ControlInfo ControlInfo
    {
      get { return _controlInfo; }
    }
    #endregion

    #region ILayoutIndentable Members

    /// <summary>
    /// Stored for the layout interface; nothing in this class reads it.
    /// </summary>
    public int Indentions
    {
      get { return _indentions; }
      set { _indentions = value; }
    }

    #endregion
  }
}
