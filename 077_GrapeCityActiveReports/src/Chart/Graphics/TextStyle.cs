using System;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
  /// <summary>
  /// Represents text style.
  /// </summary>
  public sealed class TextStyle : ICloneable, IDisposable
  {
    /// <summary>
    /// Clone copies by member, so a clone shares this Font; disposing either style disposes the
    /// font of both.
    /// </summary>
    private Font font = new Font("Arial", 10);
    private System.Drawing.Color color = System.Drawing.Color.Black;
    /// <summary>
    /// No bound is checked on any of these values; zero and negative sizes are stored as given.
    /// </summary>
    private int maxWidth;
    private int maxHeight;
    private bool isVertical;
    private TextAnchor anchor;
    private TextAlign align;
    private float angle;

    /// <summary>
    /// Represents maximum width.
    /// </summary>
    public int MaxWidth
    {
      get { return maxWidth; }
      set { maxWidth = value; }
    }

    /// <summary>
    /// Represents maximum height.
    /// </summary>
    public int MaxHeight
    {
      get { return maxHeight; }
      set { maxHeight = value; }
    }

    /// <summary>
    /// Returns font.
    /// </summary>
    public Font Font
    {
      get { return font; }
      set { font = value; }
    }

    /// <summary>
    /// Determines whether is the text vertical.
    /// </summary>
    public bool IsVertical
    {
      get { return isVertical; }
      set { isVertical = value; }
    }

    /// <summary>
    /// Returns text anchor.
    /// </summary>
    public TextAnchor Anchor
    {
      get { return anchor; }
      set { anchor = value; }
    }

    /// <summary>
    /// Returns text align.
    /// </summary>
    public TextAlign Align
    {
      get { return align; }
      set { align = value; }
    }

    /// <summary>
    /// Returns text color.
    /// </summary>
    public System.Drawing.Color Color
    {
      get { return color; }
      set { color = value; }
    }

    /// <summary>
    /// Represents text angle.
    /// </summary>
    public float Angle
    {
      get { return angle; }
      set { angle = value; }
    }

    #region Implementation of IDisposable

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // Font may be set to null, so the check is needed; Dispose never resets the field, so the
      // same font can be disposed again on a second call.
      if (font != null)
        font.Dispose();
    }
    #endregion

    #region Implementation of ICloneable

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>
    /// A new object that is a copy of this instance.
    /// </returns>
    public object Clone()
    {
      // Shallow copy: Font is a reference shared with the source, while Color, sizes and flags are
      // copied by value.
      return this.MemberwiseClone();
    }
    #endregion
  }
}
