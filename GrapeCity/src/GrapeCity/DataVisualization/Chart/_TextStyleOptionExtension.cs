/*
 * Copies the text style properties that are set in a source style onto an internal style through
 * its setters. Wherever the source holds null, the destination keeps its own value.
 */
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using static GrapeCity.DataVisualization.TypeScript.StringExtension;
using GrapeCity.DataVisualization.TypeScript;
using System.Linq.Expressions;
using System.Text.Json;
using TypeOptions = GrapeCity.DataVisualization.Options;
using TypeChart = GrapeCity.DataVisualization.Chart;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports;

namespace GrapeCity.DataVisualization.Chart  {
  public class _TextStyleOptionExtension {
    public static void _mergeToInternalTextStyleOption(
      TypeOptions.IInternalTextStyleOption des,
      TypeOptions.ITextStyleOption src) {

      // Does nothing when either argument is null, and calls one setter per non-null source
      // property.
      if (des == null || src == null) {
        return;
      }

      if (src.fontFamily != null) {
        des._setFontFamily(src.fontFamily);
      }

      if (src.fontSize != null) {
        des._setFontSize(src.fontSize);
      }

      if (src.fontWeight != null) {
        des._setFontWeight(src.fontWeight);
      }

      if (src.fontStyle != null) {
        des._setFontStyle(src.fontStyle);
      }

      // A decoration is copied only when at least one of its three flags is set, so an all-null
      // decoration leaves des untouched. The value passed on is what _cloneOf returns, not src's
      // own object.
      if (src.textDecoration != null
        && (src.textDecoration.lineThrough != null
          || src.textDecoration.overline != null
          || src.textDecoration.underline != null)) {
        des._setTextDecoration(_TextDecorationOptionCloneMarker._textDecorationOptionCloneMarker._cloneOf(src.textDecoration));
      }

      if (src.overflow != null) {
        des._setOverflow(src.overflow);
      }

      if (src.writingMode != null) {
        des._setWritingMode(src.writingMode);
      }

      if (src.alignment != null) {
        des._setAlignment(src.alignment);
      }

      if (src.opacity != null) {
        des._setOpacity(src.opacity);
      }

      if (src.color != null) {
        des._setColor(src.color);
      }
    }
  }
}
