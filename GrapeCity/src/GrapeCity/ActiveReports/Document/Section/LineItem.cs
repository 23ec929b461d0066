/*
 * Holds a straight line as two endpoints in inches, and reads and writes it in the binary document
 * format. CreateRead constructs an empty item and has Read fill the endpoints from the body that
 * follows the item header. Write emits the base record, then the endpoints in the order X1, Y1,
 * X2, Y2 that Read expects. Files below version 3 store the coordinates as 32-bit twip counts
 * after a reserved 16-bit value, and later files store them as single-precision inches. Unlike the
 * shape items, a line's endpoints can be changed through setters after construction.
 */
using System;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents a line canvas item.
  /// </summary>
  [CLSCompliant(false)]
  public class LineItem : CanvasItem
  {
    /// <summary>
    /// Leaves every endpoint at zero; only CreateRead uses this constructor, and Read sets the
    /// endpoints right after.
    /// </summary>
    private LineItem()
      : base(CanvasType.LineItem)
    {
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public LineItem(float x1, float y1, float x2, float y2)
      : base(CanvasType.LineItem)
    {
      m_fX1 = x1;
      m_fY1 = y1;
      m_fX2 = x2;
      m_fY2 = y2;
    }

    /// <inheritdoc/>
    public override CanvasItem Clone()
    {
      return new LineItem(m_fX1, m_fY1, m_fX2, m_fY2);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture,
        "LineItem X1: {0:0.0000} Y1: {1:0.0000} X2: {2:0.0000} Y2: {3:0.0000}",
        m_fX1, m_fY1, m_fX2, m_fY2);
    }

    /// <summary>
    /// Creates and passes a new <see cref="LineItem"/> instance.
    /// </summary>
    /// <remarks>The method reads record data using the passed parameters.</remarks>
    /// <param name="reader">A reader object with which the instance should be read.</param>
    /// <param name="fileVersion">A secure document file version.</param>
    /// <returns>A new <see cref="LineItem"/> instance.</returns>
    public static LineItem CreateRead(System.IO.BinaryReader reader, short fileVersion)
    {
      var rl = new LineItem();
      rl.Read(reader, fileVersion);
      return rl;
    }

    internal override void Read(System.IO.BinaryReader reader, short fileVersion)
    {
      if (fileVersion < 3)
      {
        // A reserved value that old files carry and this code skips; Write stores a zero here.
        reader.ReadInt16();
        // X values go through the horizontal conversion and Y values through the vertical one, so
        // the pairs must keep this interleaved order to match Write.
        m_fX1 = Globals.TwipsToInchesX(reader.ReadInt32());
        m_fY1 = Globals.TwipsToInchesY(reader.ReadInt32());
        m_fX2 = Globals.TwipsToInchesX(reader.ReadInt32());
        m_fY2 = Globals.TwipsToInchesY(reader.ReadInt32());
      }
      else
      {
        m_fX1 = reader.ReadSingle();
        m_fY1 = reader.ReadSingle();
        m_fX2 = reader.ReadSingle();
        m_fY2 = reader.ReadSingle();
      }
    }
    internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
    {
      base.Write(writer, fileVersion);
      if (fileVersion < 3)
      {
        short unused = 0;
        writer.Write(unused);
        writer.Write(Globals.InchesToTwipsX(m_fX1));
        writer.Write(Globals.InchesToTwipsY(m_fY1));
        writer.Write(Globals.InchesToTwipsX(m_fX2));
        writer.Write(Globals.InchesToTwipsY(m_fY2));
      }
      else
      {
        writer.Write(m_fX1);
        writer.Write(m_fY1);
        writer.Write(m_fX2);
        writer.Write(m_fY2);
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public float X1
    {
      get
      {
        return m_fX1;
      }
      set
      {
        m_fX1 = value;
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public float Y1
    {
      get
      {
        return m_fY1;
      }
      set
      {
        m_fY1 = value;
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public float X2
    {
      get
      {
        return m_fX2;
      }
      set
      {
        m_fX2 = value;
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public float Y2
    {
      get
      {
        return m_fY2;
      }
      set
      {
        m_fY2 = value;
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public System.Drawing.RectangleF Bounds
    {
      get
      {
        // FromLTRB with min and max makes the box the same whichever endpoint comes first: a line
        // from (3, 1) to (1, 4) gives left 1, top 1, width 2 and height 3. A horizontal or
        // vertical line gives a zero height or width.
        return System.Drawing.RectangleF.FromLTRB(Math.Min(m_fX1, m_fX2), Math.Min(m_fY1, m_fY2),
          Math.Max(m_fX1, m_fX2), Math.Max(m_fY1, m_fY2));
      }
    }

    /// <summary>
    /// Endpoint coordinates in inches, with X1, Y1 as the first point and X2, Y2 as the second;
    /// Clone copies their current values, including any changes made through the setters.
    /// </summary>
    private float m_fX1;
    private float m_fY1;
    private float m_fX2;
    private float m_fY2;

  }
}
