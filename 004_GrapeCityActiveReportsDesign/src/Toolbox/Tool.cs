/*
 * Holds the state of one toolbox entry that a parent control draws. That state covers its text,
 * enabled and visible flags, colors, font, padding and image ids, plus the rectangles the parent
 * uses for drawing and hit testing. Most property setters ignore unchanged values. Some then
 * repaint only this tool's area through Invalidate; others, whose change can alter the tool's
 * size, ask the parent to lay out and repaint. State persists two ways: ISerializable stores the
 * scalar fields by name, while Save and Load write a binary stream that also carries the flat-look
 * flag and an optional font.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
  using System;
  using System.Drawing;
  using System.IO;
  using System.Windows.Forms;
  using System.Runtime.Serialization;
  using System.ComponentModel;

  [Serializable]
  [ToolboxItem(false), DesignTimeVisible(false)]
  internal abstract partial class Tool : Control, ISerializable
  {
    #region Constructors

    /// <summary>
    /// Sets the defaults that the change checks in the setters compare against; no font is set, so
    /// Font falls back to the parent's.
    /// </summary>
    protected Tool()
    {
      _text = "Tool";
      _enabled = true;
      _visible = true;
      _foreColor = Color.Empty;
      _horizontalPadding = 2;
      _verticalPadding = 2;
      _smallImageId = -1;
      _largeImageId = -1;
      _colors = new ToolColors();
    }

    /// <summary>
    /// Resets every field to the same defaults as the parameterless constructor first, so _colors
    /// exists even though it is not stored, then overwrites the stored fields by the keys
    /// GetObjectData writes; FlatLook and font are not restored here.
    /// </summary>
    protected Tool(SerializationInfo info, StreamingContext context)
    {
      _text = "Tool";
      _enabled = true;
      _visible = true;
      _foreColor = Color.Empty;
      _horizontalPadding = 2;
      _verticalPadding = 2;
      _smallImageId = -1;
      _largeImageId = -1;
      _colors = new ToolColors();
      _text = info.GetString("text");
      _enabled = info.GetBoolean("enabled");
      _visible = info.GetBoolean("visible");
      int foreColorArgb = info.GetInt32("forecolor");
      // Color.Empty writes as ARGB 0, so 0 maps back to Empty and the color again inherits from
      // the parent; any other value becomes an explicit color.
      _foreColor = foreColorArgb == 0 ? Color.Empty : Color.FromArgb(foreColorArgb);
      _horizontalPadding = info.GetInt32("horizontalPadding");
      _verticalPadding = info.GetInt32("verticalPadding");
      _smallImageId = info.GetInt32("toolSmallImageId");
      _largeImageId = info.GetInt32("toolLargeImageId");
    }

    #endregion

    #region Explicit Interface Implementation

    /// <summary>
    /// Key names here must stay in step with the deserialization constructor, which reads each one
    /// back by name.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("text", _text);
      info.AddValue("enabled", _enabled);
      info.AddValue("visible", _visible);
      info.AddValue("forecolor", _foreColor.ToArgb());
      info.AddValue("horizontalPadding", _horizontalPadding);
      info.AddValue("verticalPadding", _verticalPadding);
      info.AddValue("toolSmallImageId", _smallImageId);
      info.AddValue("toolLargeImageId", _largeImageId);
    }

    #endregion

    #region Internal Properties

    internal PointF PointHitTest
    {
      get { return _hitTestPoint; }
      set { _hitTestPoint = value; }
    }

    internal SizeF SizeHitTest { get; set; }

    internal PointF Location
    {
      get { return _location; }
      // Each assignment also moves the hit-test point by the new coordinates, adding to what it
      // already held; e.g. hit-test (0,0) with location (10,5) gives (10,5), and assigning (10,5)
      // again gives (20,10).
      set
      {
        _location = value;
        _hitTestPoint.X += _location.X;
        _hitTestPoint.Y += _location.Y;
      }
    }

    internal SizeF Size { get; set; }

    internal RectangleF ToolBounds
    {
      get
      {
        return new RectangleF(_location, Size);
      }
    }

    internal RectangleF HitTestBounds
    {
      get
      {
        return new RectangleF(_hitTestPoint, SizeHitTest);
      }
    }

    internal bool Pressed
    {
      get
      {
        return _isPressed;
      }
      // Repaints only when the state really changes, so repeated mouse events with the same state
      // cause no redraw.
      set
      {
        if (_isPressed == value) return;
        _isPressed = value;
        Invalidate();
      }
    }

    internal bool Hover
    {
      get
      {
        return _isHover;
      }
      set
      {
        if (_isHover == value) return;
        _isHover = value;
        Invalidate();
      }
    }

    internal bool ScrollButtonVisible
    {
      get
      {
        return _scrollButtonVisible;
      }
      set
      {
        _scrollButtonVisible = value;
      }
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Does nothing until a parent is attached.
    /// </summary>
    internal void Invalidate()
    {
      if (ParentControl == null) return;

      // Shifts the bounds by the parent's offset into parent coordinates and grows them one pixel
      // per side; e.g. (10,20,30,40) with offset (5,0) becomes (14,19,32,42) before rounding.
      var rect = ToolBounds;
      rect.Offset(ParentControl.Offset);
      rect.Inflate(1, 1);
      ParentControl.Invalidate(Rectangle.Round(rect));
    }

    /// <summary>
    /// The write order is the stream format, and Load must read in exactly this order.
    /// </summary>
    internal virtual void Save(BinaryWriter writer)
    {
      writer.Write(_text);
      writer.Write(_enabled);
      writer.Write(_visible);
      writer.Write(_foreColor.ToArgb());
      writer.Write(_horizontalPadding);
      writer.Write(_verticalPadding);
      writer.Write(_smallImageId);
      writer.Write(_largeImageId);
      writer.Write(_colors.FlatLook);
      // A flag precedes the font so a tool without its own font costs one byte and Load knows
      // whether to read one.
      bool isFont = _font != null;
      writer.Write(isFont);
      if (isFont)
        FontSerializer.Save(writer, _font);
    }

    /// <summary>
    /// Mirrors Save field for field; when the font flag is false, _font keeps whatever it held
    /// before.
    /// </summary>
    internal virtual void Load(BinaryReader reader)
    {
      _text = reader.ReadString();
      _enabled = reader.ReadBoolean();
      _visible = reader.ReadBoolean();
      int foreColorArgb = reader.ReadInt32();
      _foreColor = foreColorArgb == 0 ? Color.Empty : Color.FromArgb(foreColorArgb);
      _horizontalPadding = reader.ReadInt32();
      _verticalPadding = reader.ReadInt32();
      _smallImageId = reader.ReadInt32();
      _largeImageId = reader.ReadInt32();
      // Unlike the other flags, FlatLook lives inside _colors, so _colors must already exist when
      // this runs.
      _colors.FlatLook = reader.ReadBoolean();
      if (reader.ReadBoolean())
        _font = FontSerializer.Load(reader);
    }

    #endregion
    #region Public Properties

    [Category("Behavior"), DefaultValue(true)]
    public bool Enabled
    {
      get
      {
        return _enabled;
      }
      set
      {
        if (_enabled == value) return;
        _enabled = value;
        Invalidate();
      }
    }

    [Category("Appearance"), DefaultValue(false)]
    public bool FlatLook
    {
      get
      {
        return _colors.FlatLook;
      }
      // Unlike the other appearance setters, this one triggers no repaint.
      set
      {
        _colors.FlatLook = value;
      }
    }

    [Category("Appearance"), DefaultValue(typeof(Color), "Empty")]
    public new Color ForeColor
    {
      // Resolves in order: own color, then the parent's, then Empty when no parent is attached.
      get
      {
        if (Color.Empty != _foreColor)
          return _foreColor;

        if (ParentControl == null)
          return Color.Empty;

        return ParentControl.ForeColor;
      }
      set
      {
        if (_foreColor == value) return;
        _foreColor = value;
        Invalidate();
      }
    }

    [Category("Appearance"), DefaultValue(typeof(Color), "Empty")]
    public Color HighLightColor
    {
      get
      {
        return _colors.Hover;
      }
      set
      {
        if (_colors.Hover == value) return;
        _colors.Hover = value;
        Invalidate();
      }
    }

    [Category("Appearance"), DefaultValue(typeof(Color), "Empty")]
    public Color PressedColor
    {
      get
      {
        return _colors.Pressed;
      }
      set
      {
        if (_colors.Pressed == value) return;
        _colors.Pressed = value;
        Invalidate();
      }
    }

    [Category("Appearance"), DefaultValue(null)]
    public new Font Font
    {
      // Same fallback as ForeColor: own font, then the parent's, then null when detached.
      get
      {
        if (_font != null)
          return _font;

        if (ParentControl == null)
          return null;

        return ParentControl.Font;
      }
      // Font, padding, visibility and text can change the tool's size, so these setters ask the
      // parent for a full layout and repaint instead of calling Invalidate.
      set
      {
        if (_font == value) return;
        _font = value;
        if (ParentControl == null) return;
        ParentControl.PerformLayout();
        ParentControl.Invalidate();
      }
    }

    [Category("Appearance"), DefaultValue(2)]
    public int HorizontalPadding
    {
      get { return _horizontalPadding; }
      set
      {
        if (_horizontalPadding == value) return;
        _horizontalPadding = value;
        if (ParentControl == null) return;
        ParentControl.PerformLayout();
        ParentControl.Invalidate();
      }
    }

    [Category("Appearance"), DefaultValue(2)]
    public int VerticalPadding
    {
      get { return _verticalPadding; }
      set
      {
        if (_verticalPadding == value) return;
        _verticalPadding = value;
        if (ParentControl == null) return;
        ParentControl.PerformLayout();
        ParentControl.Invalidate();
      }
    }

    [Category("Behavior"), DefaultValue(true)]
    public virtual bool Visible
    {
      get
      {
        return _visible;
      }
      set
      {
        if (_visible == value) return;
        _visible = value;
        if (ParentControl == null) return;
        ParentControl.PerformLayout();
        ParentControl.Invalidate();
      }
    }

    [Category("Behavior"), DefaultValue("Text")]
    public string Text
    {
      get
      {
        return _text;
      }
      set
      {
        if (_text == value) return;
        _text = value;
        if (ParentControl == null) return;
        ParentControl.PerformLayout();
        ParentControl.Invalidate();
      }
    }

    [Category("Images"), DefaultValue(-1)]
    public int SmallImageId
    {
      get
      {
        return _smallImageId;
      }
      // Image ids do not change layout here, so only this tool's area is repainted.
      set
      {
        if (_smallImageId == value) return;
        _smallImageId = value;
        Invalidate();
      }
    }

    [Category("Images"), DefaultValue(-1)]
    public int LargeImageId
    {
      get
      {
        return _largeImageId;
      }
      set
      {
        if (_largeImageId == value) return;
        _largeImageId = value;
        Invalidate();
      }
    }
    #endregion

    /// <summary>
    /// Requires a parent control; hands this tool to the caption editor before showing it, so the
    /// editor has its target when it appears.
    /// </summary>
    public void Edit()
    {
      ParentControl.EditCaption.Tool(this);
      ParentControl.EditCaption.ShowEdit();
    }
  }
}
