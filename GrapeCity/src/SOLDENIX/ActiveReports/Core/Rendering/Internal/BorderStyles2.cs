/*
 * Works out the drawing style for each of the four borders of a layout area. ForArea prefers the
 * typed per-side values of an IStyleExtended style and falls back to parsing the plain string
 * properties. In both paths, a side with no value of its own takes the area's default border
 * style.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Helper class to provide border style for container or shape.
    /// </summary>
    internal struct BorderStyles2
  {
    #region static members
    /// <summary>
    /// Shared result for areas that have no style at all; every side is BorderDrawingStyle.None.
    /// </summary>
    public static readonly BorderStyles2 None = new BorderStyles2(
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle.None,
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle.None,
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle.None,
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle.None);

    /// <summary>
    /// Gives None when the area has no style. Otherwise each side falls back to the default style
    /// on its own: for example, default "Solid", top "Dashed" and the others empty yield Solid,
    /// Dashed, Solid, Solid.
    /// </summary>
    public static BorderStyles2 ForArea(ILayoutArea area)
    {
      IStyle style = LayoutAreaExtensionsPublic.GetStyle(area);
      if (style == null)
        return None;
      // Extended styles expose nullable typed values, so a missing side is a null here rather than
      // an empty string, and no parsing is needed.
      var styleExtended = style as IStyleExtended;
      if (styleExtended != null)
      {
        var def = styleExtended.DefaultBorderStyleValue;
        return new BorderStyles2(
          styleExtended.LeftBorderStyleValue ?? def,
          styleExtended.TopBorderStyleValue ?? def,
          styleExtended.RightBorderStyleValue ?? def,
          styleExtended.BottomBorderStyleValue ?? def);
      }

      string border = style.DefaultBorderStyle;
      string left = style.LeftBorderStyle;
      string top = style.TopBorderStyle;
      string right = style.RightBorderStyle;
      string bottom = style.BottomBorderStyle;

      // An empty or null side string is replaced by the default string before parsing, so a
      // default set once applies to all sides left blank.
      if (string.IsNullOrEmpty(left))
        left = border;
      if (string.IsNullOrEmpty(top))
        top = border;
      if (string.IsNullOrEmpty(right))
        right = border;
      if (string.IsNullOrEmpty(bottom))
        bottom = border;


      var leftStyle = StyleParser.ParseBorderStyle(left);
      var topStyle = StyleParser.ParseBorderStyle(top);
      var rightStyle = StyleParser.ParseBorderStyle(right);
      var bottomStyle = StyleParser.ParseBorderStyle(bottom);


      return new BorderStyles2(
        leftStyle,
        topStyle,
        rightStyle,
        bottomStyle);
    }
    #endregion

    #region constructor
    public BorderStyles2(
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle left,
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle top,
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle right,
      GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle bottom)
    {
      this.Left = left;
      this.Top = top;
      this.Right = right;
      this.Bottom = bottom;
    }
    #endregion

    #region public members
    /// <summary>
    /// Immutable once constructed; the fields are readonly and are only set by the constructor.
    /// </summary>
    public readonly GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle Left, Top, Right, Bottom;
        #endregion
    }
}
