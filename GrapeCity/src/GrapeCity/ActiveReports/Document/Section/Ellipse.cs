using System;
using System.Globalization;

using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents an ellipse canvas item.
  /// </summary>
  [CLSCompliant(false)]
  public class Ellipse : CanvasItem, IBordered
  {
    private Ellipse()
      : base(CanvasType.Ellipse)
    {
    }

    internal Ellipse(float left, float top, float width, float height)
      : base(CanvasType.Ellipse)
    {
      _left = left;
      _top = top;
      _width = width;
      _height = height;
    }

    /// <inheritdoc/>
    public override CanvasItem Clone()
    {
      return new Ellipse(_left, _top, _width, _height);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture,
        "Ellipse Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000}",
        _left, _top, _width, _height);
    }

    /// <summary>
    /// Creates and passes a new <see cref="Ellipse"/> instance.
    /// </summary>
    /// <remarks>The method reads record data using the passed parameters.</remarks>
    /// <param name="reader">A reader object with which the instance should be read.</param>
    /// <param name="fileVersion">A secure document file version.</param>
    /// <returns>A new <see cref="Ellipse"/> instance.</returns>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static Ellipse CreateRead(System.IO.BinaryReader reader, short fileVersion)
    {
      var rl = new Ellipse();
      rl.Read(reader, fileVersion);
      return rl;
    }

    /// <summary>
    /// Before version 3: a 16-bit filler and four twip integers converted to inches; from version
    /// 3: four floats already in inches.
    /// </summary>
    internal override void Read(System.IO.BinaryReader reader, short fileVersion)
    {
      if (fileVersion < 3)
      {
        // The filler carries nothing used here but must be consumed to keep the stream aligned.
        reader.ReadInt16();
        _left = Globals.TwipsToInchesX(reader.ReadInt32());
        _top = Globals.TwipsToInchesY(reader.ReadInt32());
        _width = Globals.TwipsToInchesX(reader.ReadInt32());
        _height = Globals.TwipsToInchesY(reader.ReadInt32());
      }
      else
      {
        _left = reader.ReadSingle();
        _top = reader.ReadSingle();
        _width = reader.ReadSingle();
        _height = reader.ReadSingle();
      }
    }

    /// <summary>
    /// Must write the same layout Read expects for this version, filler included for old files.
    /// </summary>
    internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
    {
      base.Write(writer, fileVersion);
      if (fileVersion < 3)
      {
        short unused = 0;
        writer.Write(unused);
        // Rounding to whole twips means an ellipse read back from an old-version file may differ
        // from the in-memory value by up to half a twip.
        writer.Write(Globals.InchesToTwipsX(_left));
        writer.Write(Globals.InchesToTwipsY(_top));
        writer.Write(Globals.InchesToTwipsX(_width));
        writer.Write(Globals.InchesToTwipsY(_height));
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
    /// Represents the left boundary of the ellipse.
    /// </summary>
    public float Left => _left;

    /// <summary>
    /// Represents the top boundary of the ellipse rectangle.
    /// </summary>
    public float Top => _top;

    /// <summary>
    /// Represents the width of the ellipse rectangle.
    /// </summary>
    public float Width => _width;

    /// <summary>
    /// Represents the height of the ellipse rectangle.
    /// </summary>
    public float Height => _height;

    /// <summary>
    /// Represents the ellipse bounds.
    /// </summary>
    public System.Drawing.RectangleF Bounds => new System.Drawing.RectangleF(_left, _top, _width, _height);

    /// <summary>
    /// Stored as the bounding box of the ellipse, in inches, whatever the file version.
    /// </summary>
    private float _left;
    private float _top;
    private float _width;
    private float _height;
  }
}
