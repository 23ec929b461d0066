using System;
using System.Globalization;

using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents a rectangle canvas item.
  /// </summary>
  [CLSCompliant(false)]
  public class Rect : CanvasItem, IBordered
  {
    private Rect()
      : base(CanvasType.Rect)
    {
    }

    /// <exclude/>
    public Rect(float left, float top, float width, float height)
      : base(CanvasType.Rect)
    {
      _left = left;
      _top = top;
      _width = width;
      _height = height;
    }

    /// <inheritdoc/>
    public override CanvasItem Clone()
    {
      return new Rect(_left, _top, _width, _height);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture,
        "Rect Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000}",
        _left, _top, _width, _height);
    }

    /// <summary>
    /// Creates and passes a new <see cref="Rect"/> instance.
    /// </summary>
    /// <remarks>The method reads record data using the passed parameters.</remarks>
    /// <param name="reader">A reader object with which the instance should be read.</param>
    /// <param name="fileVersion">A secure document file version.</param>
    /// <returns>A new <see cref="Rect"/> instance.</returns>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static Rect CreateRead(System.IO.BinaryReader reader, short fileVersion)
    {
      var rl = new Rect();
      rl.Read(reader, fileVersion);
      return rl;
    }

    /// <summary>
    /// Old versions hold a 16-bit filler and four twip integers; version 3 and later hold four inch
    /// floats.
    /// </summary>
    internal override void Read(System.IO.BinaryReader reader, short fileVersion)
    {
      if (fileVersion < 3)
      {
        // The filler must still be read so the coordinates start at the right offset.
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
    /// This must stay the exact inverse of Read for each version.
    /// </summary>
    internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
    {
      base.Write(writer, fileVersion);
      if (fileVersion < 3)
      {
        short unused = 0;
        writer.Write(unused);
        // Inches are turned back into whole twips, so old-version output can differ slightly from
        // the values held in memory.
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
    /// Represents the rectangle bounds.
    /// </summary>
    public System.Drawing.RectangleF Bounds => new System.Drawing.RectangleF(_left, _top, _width, _height);

    private float _left;
    private float _top;
    private float _width;
    private float _height;
  }
}
