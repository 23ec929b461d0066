/*
 * Holds a filled rectangle as left, top, width and height in inches, and moves it to and from a
 * binary document stream. CreateRead builds an empty instance and lets Read fill the four fields
 * from the item body. Write emits the base record through base.Write and then the same fields in
 * the order Read consumes them. The file version picks the encoding: below 3 it is a reserved
 * 16-bit value plus four 32-bit twip counts, and from 3 on it is four single-precision inch
 * values.
 */
using System;
using System.Globalization;

using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents a fill rectangle canvas item.
  /// </summary>
  [CLSCompliant(false)]
  public class FillRect : CanvasItem, IBordered
  {
    /// <summary>
    /// Only CreateRead uses this constructor, and it fills the fields through Read right after
    /// construction; until then all four are zero.
    /// </summary>
    private FillRect()
      : base(CanvasType.FillRect)
    {
    }

    internal FillRect(float left, float top, float width, float height)
      : base(CanvasType.FillRect)
    {
      _left = left;
      _top = top;
      _width = width;
      _height = height;
    }

    /// <inheritdoc/>
    public override CanvasItem Clone()
    {
      return new FillRect(_left, _top, _width, _height);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture,
        "FillRect Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000}",
        _left, _top, _width, _height);
    }

    /// <summary>
    /// Creates and passes a new <see cref="FillRect"/> instance.
    /// </summary>
    /// <remarks>The method reads record data using the passed parameters.</remarks>
    /// <param name="reader">A reader object with which the instance should be read.</param>
    /// <param name="fileVersion">A secure document file version.</param>
    /// <returns>A new <see cref="FillRect"/> instance.</returns>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static FillRect CreateRead(System.IO.BinaryReader reader, short fileVersion)
    {
      var rl = new FillRect();
      rl.Read(reader, fileVersion);
      return rl;
    }

    /// <summary>
    /// Reads only the item body, because the caller consumes the type and length that come before
    /// it before CreateRead is reached. Both branches must read exactly what Write writes for the
    /// same version, or every later item in the stream is read from the wrong position.
    /// </summary>
    internal override void Read(System.IO.BinaryReader reader, short fileVersion)
    {
      if (fileVersion < 3)
      {
        // A reserved 16-bit value that is read and discarded; Write puts a zero in its place.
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

    internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
    {
      base.Write(writer, fileVersion);
      if (fileVersion < 3)
      {
        short unused = 0;
        writer.Write(unused);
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
    public System.Drawing.RectangleF Bounds
    {
      get
      {
        // Width and height are used as stored, with no normalizing, so left 1, top 2, width 3,
        // height 0.5 gives a right edge of 4 and a bottom of 2.5.
        return new System.Drawing.RectangleF(_left, _top, _width, _height);
      }
    }

    private float _left;
    private float _top;
    private float _width;
    private float _height;
  }
}
