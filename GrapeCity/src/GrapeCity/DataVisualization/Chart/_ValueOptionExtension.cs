/*
 * Builds value options typed Available, Pixel or Percentage, and parses text or numbers into them.
 * _parseValueWithUnit takes the number off a string only when the rest of the string equals a
 * given unit. The string parsers try "px", then "%", then a bare number. Bare numbers become
 * pixels, or go to a pixel-or-percentage choice that depends on an optional range. A null result
 * means the input matched no accepted form.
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
  public static class _ValueOptionExtension {
    public static TypeOptions.IValueOption _starValueOption(double value) {
      return new TypeOptions._ValueOption(default, false) {
        type = TypeOptions.ValueOptionType.Available,
        value = value,
      };
    }

    public static TypeOptions.IValueOption _pixelValueOption(double value) {
      return new TypeOptions._ValueOption(default, false) {
        type = TypeOptions.ValueOptionType.Pixel,
        value = value
      };
    }

    public static TypeOptions.IValueOption _percentageValueOption(double value) {
      return new TypeOptions._ValueOption(default, false) {
        type = TypeOptions.ValueOptionType.Percentage,
        value = value
      };
    }

    public static double _parseValueWithUnit(this string str, string unit) {
      // Trimming and lowercasing let "12PX" match unit "px" and return 12. The text after the
      // number must equal unit exactly, so "12 px" gives NaN, and with unit "" only a bare number
      // passes.
      str = str.trim().toLowerCase();

      var re = new RegExp("([+-]?\\d+)(\\.\\d+)?([eE][+-]?\\d+)?", "");
      var strArray = str.match(re);

      if (strArray == null) {
        return double.NaN;
      }

      if (str.slice(strArray.get(0).Length) == unit) { //font-size:12px 12pt 12%
        return Functions.parseFloat(strArray.get(0));
      }

      return double.NaN;
    }

    public static TypeOptions.IValueOption _parseNumberPixelPercentageValueOption(
      double num,
      double? minPercentage,
      double? maxPercentage,
      bool leftClose,
      bool rightClose) {
      if (Functions.isNaN(num)) {
        return null;
      }

      // Example with min 0, max 1, leftClose true and rightClose false: -3 is a pixel value, 0 and
      // 0.5 are percentages, and 1 and 2 are pixel values.
      if (minPercentage != null) {
        if (num < minPercentage.Value) {
          return _pixelValueOption(num);
        } else if (leftClose == false && num == minPercentage.Value) {
          return _pixelValueOption(num);
        }
      }

      if (maxPercentage != null) {
        if (num > maxPercentage.Value) {
          return _pixelValueOption(num);
        } else if (rightClose == false && num == maxPercentage.Value) {
          return _pixelValueOption(num);
        }
      }

      return _percentageValueOption(num);
    }
      
    public static TypeOptions.IValueOption _parseStringPixelPercentageValueOption(string str, double? minPercentage, double? maxPercentage, bool leftClose, bool rightClose) {
      var pixelValue = _parseValueWithUnit(str, "px");
      if (Functions.isNaN(pixelValue) == false) {
        return _pixelValueOption(pixelValue);
      }

      var percentage = _parseValueWithUnit(str, "%");
      if (Functions.isNaN(percentage) == false) {
        // A percent sign divides by 100, so "50%" becomes a 0.5 percentage, while a bare 0.5 stays
        // 0.5.
        return _percentageValueOption(percentage / 100);
      }

      var number = _parseValueWithUnit(str, "");
      if (Functions.isNaN(number) == false) {
        return _parseNumberPixelPercentageValueOption(number, minPercentage, maxPercentage, leftClose, rightClose);
      }

      return null;
    }

    /// <summary>
    /// Unlike the method above, a bare number is always treated as pixels.
    /// </summary>
    public static TypeOptions.IValueOption _parseStringPixelValueOption(string str) {
      var pixelValue = _parseValueWithUnit(str, "px");
      if (Functions.isNaN(pixelValue) == false) {
        return _pixelValueOption(pixelValue);
      }

      var number = _parseValueWithUnit(str, "");
      if (Functions.isNaN(number) == false) {
        return _pixelValueOption(number);
      }

      return null;
    }
  }
}
