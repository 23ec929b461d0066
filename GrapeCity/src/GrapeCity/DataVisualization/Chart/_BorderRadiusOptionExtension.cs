/*
 * Turns a border-radius setting, given either as a space-separated string or as one number, into
 * an option with four corner values. The string path assigns tokens to corners by how many there
 * are, then parses each corner through _ValueOptionExtension's pixel/percentage parser. The number
 * path parses once and reuses the result for every corner. Both pass the serializer's strictMode
 * into the new option.
 */
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using static GrapeCity.DataVisualization.TypeScript.StringExtension;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using TypeOptions = GrapeCity.DataVisualization.Options;
using TypeChart = GrapeCity.DataVisualization.Chart;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports;

namespace GrapeCity.DataVisualization.Chart  {
  public class _BorderRadiusOptionExtension {
    /// <summary>
    /// A corner whose text matches no accepted form ends up null, because the pixel/percentage
    /// parser returns null in that case.
    /// </summary>
    public static TypeOptions.IBorderRadiusValueOption _parseString(string str, JsonSerializerSettings settings) {
      var instance = new TypeOptions._BorderRadiusValueOption(default, settings.strictMode == true);

      var values = str.trim().split(" ", 4);
      if (values == null) {
        return instance;
      }

      string topLeftStr, topRightStr, bottomLeftStr, bottomRightStr;
      switch (values.Count) {
        case 1:
          topLeftStr = topRightStr = bottomLeftStr = bottomRightStr = values.get(0);
          break;
        case 2: {
            // Two tokens pair diagonally: "4px 10%" gives top-left and bottom-right 4 pixels, and
            // top-right and bottom-left a 0.1 percentage.
            topLeftStr = bottomRightStr = values.get(0);
            topRightStr = bottomLeftStr = values.get(1);
            break;
          }
        case 3: {
            topLeftStr = values.get(0);
            topRightStr = bottomLeftStr = values.get(1);
            bottomRightStr = values.get(2);
            break;
          }
        case 4: {
            // Four tokens run clockwise from top-left, so the third token is bottom-right and the
            // fourth is bottom-left.
            topLeftStr = values.get(0);
            topRightStr = values.get(1);
            bottomRightStr = values.get(2);
            bottomLeftStr = values.get(3);
            break;
          }
        default:
          {
            // Any other token count, including zero, gives every corner an empty string.
            topLeftStr = topRightStr = bottomLeftStr = bottomRightStr = "";
            break;
          }
      }

      // A minimum of 0 with leftClose true means a unitless value of 0 or more becomes a
      // percentage, and a negative one becomes a pixel value.
      instance.topLeft = _ValueOptionExtension._parseStringPixelPercentageValueOption(topLeftStr, 0, null, true, false);
      instance.topRight = _ValueOptionExtension._parseStringPixelPercentageValueOption(topRightStr, 0, null, true, false);
      instance.bottomLeft = _ValueOptionExtension._parseStringPixelPercentageValueOption(bottomLeftStr, 0, null, true, false);
      instance.bottomRight = _ValueOptionExtension._parseStringPixelPercentageValueOption(bottomRightStr, 0, null, true, false);

      return instance;
    }
    
    public static TypeOptions.IBorderRadiusValueOption _parseNumber(double num, JsonSerializerSettings settings) {
      var instance = new TypeOptions._BorderRadiusValueOption(default, settings.strictMode == true);

      // The single parsed option is assigned to all four corners rather than being parsed four
      // times.
      var option = _ValueOptionExtension._parseNumberPixelPercentageValueOption(num, 0, null, true, false);
      instance.topLeft = option;
      instance.topRight = option;
      instance.bottomLeft = option;
      instance.bottomRight = option;

      return instance;
    }
  }
}
