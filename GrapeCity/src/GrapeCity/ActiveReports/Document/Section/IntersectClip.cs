using System;
using System.Globalization;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents an intersect clip canvas item.
  /// </summary>
  [CLSCompliant(false)]
  public class IntersectClip : CanvasItem, IBordered
  {
    private IntersectClip()
      : base(CanvasType.IntersectClip)
    {
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IntersectClip(System.Drawing.RectangleF rcClip)
      : base(CanvasType.IntersectClip)
    {
      _left = rcClip.X;
      _top = rcClip.Y;
      _width = rcClip.Width;
      _height = rcClip.Height;
    }

    /// <inheritdoc/>
    public override CanvasItem Clone()
    {
      return new IntersectClip(_left, _top, _width, _height);
    }

    internal IntersectClip(float left, float top, float width, float height)
      : base(CanvasType.IntersectClip)
    {
      _left = left;
      _top = top;
      _width = width;
      _height = height;
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture,
        "IntersectClip Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000}",
        _left, _top, _width, _height);
    }

    /// <summary>
    /// Creates and passes a new <see cref="IntersectClip"/> instance.
    /// </summary>
    /// <remarks>The method reads record data using the passed parameters.</remarks>
    /// <param name="reader">A reader object with which the instance should be read.</param>
    /// <param name="fileVersion">A secure document file version.</param>
    /// <returns>A new <see cref="IntersectClip"/> instance.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IntersectClip CreateRead(System.IO.BinaryReader reader, short fileVersion)
    {
      var rl = new IntersectClip();
      rl.Read(reader, fileVersion);
      return rl;
    }

    /// <summary>
    /// For old versions the raw twip values are kept as well as the converted inches, so Write can
    /// emit them unchanged.
    /// </summary>
    internal override void Read(System.IO.BinaryReader reader, short fileVersion)
    {
      if (fileVersion < 3)
      {
        reader.ReadInt16();
        // The raw integers are stored before conversion; only these stored values let a
        // read-then-write of an old file keep its exact twips.
        m_nLeft = reader.ReadInt32();
        m_nTop = reader.ReadInt32();
        m_nWidth = reader.ReadInt32();
        m_nHeight = reader.ReadInt32();
        _left = Globals.TwipsToInchesX(m_nLeft);
        _top = Globals.TwipsToInchesY(m_nTop);
        _width = Globals.TwipsToInchesX(m_nWidth);
        _height = Globals.TwipsToInchesY(m_nHeight);
      }
      else
      {
        _left = reader.ReadSingle();
        _top = reader.ReadSingle();
        _width = reader.ReadSingle();
        _height = reader.ReadSingle();
      }
    }

    internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
    {
      base.Write(writer, fileVersion);
      if (fileVersion < 3)
      {
        short unused = 0;
        writer.Write(unused);
        // -1 means no raw twip value is stored (the item was built in code or read from a newer
        // file), so the value is derived from inches instead.
        if (-1 == m_nLeft)
          writer.Write(Globals.InchesToTwipsX(_left));
        else
          writer.Write(m_nLeft);
        if (-1 == m_nTop)
          writer.Write(Globals.InchesToTwipsY(_top));
        else
          writer.Write(m_nTop);
        if (-1 == m_nWidth)
          writer.Write(Globals.InchesToTwipsX(_width));
        else
          writer.Write(m_nWidth);
        if (-1 == m_nHeight)
          writer.Write(Globals.InchesToTwipsY(_height));
        else
          writer.Write(m_nHeight);
      }
      else
      {
        writer.Write(_left);
        writer.Write(_top);
        writer.Write(_width);
        writer.Write(_height);
      }
    }

    /// <summary>
    /// Same value as Bounds, exposed under a second name.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public System.Drawing.RectangleF Rectangle
    {
      get
      {
        return Bounds;
      }
    }

    /// <summary>
    /// Represents the left boundary of the clip rectangle.
    /// </summary>
    public float Left => _left;

    /// <summary>
    /// Represents the top boundary of the clip rectangle.
    /// </summary>
    public float Top => _top;

    /// <summary>
    /// Represents the width of the clip rectangle.
    /// </summary>
    public float Width => _width;

    /// <summary>
    /// Represents the height of the clip rectangle.
    /// </summary>
    public float Height => _height;

    /// <summary>
    /// Represents the clip bounds.
    /// </summary>
    public System.Drawing.RectangleF Bounds => new System.Drawing.RectangleF(_left, _top, _width, _height);

    // The left boundary of the clip rectangle, in twips.
    private int m_nLeft = -1;

    // The top boundary of the clip rectangle, in twips.
    private int m_nTop = -1;

    // The width of the clip rectangle, in twips.
    private int m_nWidth = -1;

    // The height of the clip rectangle, in twips.
    private int m_nHeight = -1;

    private float _left;
    private float _top;
    private float _width;
    private float _height;
  }
}
