using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents a SVG canvas item.
  /// </summary>
  [CLSCompliant(false)]
  public class SVG : CanvasItem
  {
    private SVG()
      : base(CanvasType.SVG)
    {
    }

    internal SVG(float left, float top, float width, float height, string svg)
      : base(CanvasType.SVG)
    {
      _left = left;
      _top = top;
      _width = width;
      _height = height;
      _svg = svg;
    }

    /// <summary>
    /// Defaults to -1; a clone resets it to -1 instead of copying the key.
    /// </summary>
    public int InnerKey { get; set; } = -1;

    /// <inheritdoc/>
    public override CanvasItem Clone()
    {
      return new SVG(_left, _top, _width, _height, _svg) { InnerKey = -1 };
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture,
        "SVG Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} Data:{4}",
        _left, _top, _width, _height, _svg);
    }

    /// <summary>
    /// Creates and passes a new <see cref="SVG"/> instance.
    /// </summary>
    /// <remarks>The method reads record data using the passed parameters.</remarks>
    /// <param name="reader">A reader object with which the instance should be read.</param>
    /// <param name="fileVersion">A secure document file version.</param>
    /// <returns>A new <see cref="SVG"/> instance.</returns>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static SVG CreateRead(System.IO.BinaryReader reader, short fileVersion)
    {
      var rl = new SVG();
      rl.Read(reader, fileVersion);
      return rl;
    }

    /// <summary>
    /// Unlike the shape records, SVG data has no twips layout: it is always four floats then a
    /// string, whatever the file version.
    /// </summary>
    internal override void Read(System.IO.BinaryReader reader, short fileVersion)
    {
      _left = reader.ReadSingle();
      _top = reader.ReadSingle();
      _width = reader.ReadSingle();
      _height = reader.ReadSingle();
      // Order must match Write: left, top, width, height, then the length-prefixed string.
      _svg = reader.ReadString() ?? string.Empty;
    }

    internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
    {
      base.Write(writer, fileVersion);
      writer.Write(_left);
      writer.Write(_top);
      writer.Write(_width);
      writer.Write(_height);
      // A null string is written as empty so the length prefix is always present and Read stays
      // aligned.
      writer.Write(_svg ?? string.Empty);
    }


    /// <summary>
    /// Represents the image bounds.
    /// </summary>
    public System.Drawing.RectangleF Bounds
    {
      get
      {
        return new System.Drawing.RectangleF(_left, _top, _width, _height);
      }
    }

    /// <summary>
    /// The image converted to SVG
    /// </summary>
    public string SvgData => _svg;

    private float _left;
    private float _top;
    private float _width;
    private float _height;

    private string _svg = string.Empty;
  }
}
