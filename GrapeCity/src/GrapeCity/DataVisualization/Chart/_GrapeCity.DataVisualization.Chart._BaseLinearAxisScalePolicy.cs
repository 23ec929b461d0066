/*
 * Computes the value range, major unit and tick positions for a linear chart axis.
 * calculateCustomMinMax merges the data bounds with optional user bounds, calculateMajorUnit picks
 * a rounded step from the range and a tick count, calculateNiceMin and calculateNiceMax snap the
 * bounds outward to that step, and calculateTicks lists the tick values between them. No state is
 * kept between calls, so each method depends only on its arguments.
 */
namespace GrapeCity.DataVisualization.Chart {
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.TypeScript;
  /// <summary>
  /// Axis scale policy for linear axis.
  /// </summary>
  public class _BaseLinearAxisScalePolicy : ILinearAxisScalePolicy, IAxisScalePolicy, IQueryInterface {
    /// <summary>
    /// Non-positive and NaN inputs give 0. Otherwise the base-10 exponent is truncated toward zero;
    /// when the leading significand is below 3, the exponent is negated and shifted up by one, and
    /// shifted once more if the significand is still below 3.
    /// </summary>
    double calcExponent(double value) {
      if (value <= 0D) {
        return 0D;
      }
      if (Functions.isNaN(value)) {
        return 0D;
      }
      
      double exponent_1 = Math.log(value) / Math.LN10;
      double exp = default(double);
      if (exponent_1 >= 0D) {
        exp = Math.floor(exponent_1);
      } else {
        exp = Math.ceil(exponent_1);
      }
      
      if (value / Math.pow(10D, exp) < 3D) {
        exp = -exp + 1D;
        if (value / Math.pow(10D, exp) < 3D) {
          exp++;
        }
      }
      
      return exp;
    }
    
    /// <summary>
    /// Scales the absolute value to a significand by 10^exponent and maps it to 1, 2, 4, 5 or 10
    /// times that power. Round mode picks the nearest step by thresholds; otherwise it picks the
    /// smallest of 1, 2, 5 or 10 that is not below the significand. For 37 with exponent 1, round
    /// mode gives 40 and the other mode gives 50.
    /// </summary>
    double calcNiceValue(double value, double exponent, bool isRound) {
      if (value == 0D) {
        return value;
      }
      if (value < 0D) {
        value = -value;
      }
      
      double significand = value / Math.pow(10D, exponent);
      double niceValue = 10D;
      
      if (isRound) {
        if (significand < 1.5D) {
          niceValue = 1D;
        } else if (significand < 3D) {
          niceValue = 2D;
        } else if (significand < 4.5D) {
          niceValue = 4D;
        } else if (significand < 7D) {
          niceValue = 5D;
        }
      } else {
        if (significand <= 1D) {
          niceValue = 1D;
        } else if (significand <= 2D) {
          niceValue = 2D;
        } else if (significand <= 5D) {
          niceValue = 5D;
        }
      }
      
      return niceValue * Math.pow(10D, exponent);
    }
    
    /// <summary>
    /// Works like the non-round mode of calcNiceValue but derives its own exponent with
    /// floor(log10); for 0.37 the exponent is -1, the significand is 3.7, and the result is 0.5.
    /// </summary>
    double calcNiceValue2(double value) {
      if (value == 0D) {
        return value;
      }
      if (value < 0D) {
        value = -value;
      }
      
      double exp = Math.floor(Math.log(value) / Math.LN10);
      double significand = value / Math.pow(10D, exp);
      double niceValue = 10D;
      
      if (significand <= 1D) {
        niceValue = 1D;
      } else if (significand <= 2D) {
        niceValue = 2D;
      } else if (significand <= 5D) {
        niceValue = 5D;
      }
      
      return niceValue * Math.pow(10D, exp);
    }
    
    /// <summary>
    /// Returns [min, max], keeping the axis touching zero when the custom minimum and the data lie
    /// on different sides of it. For example, customMin 5 with dataMax 3 gives [0, 5].
    /// </summary>
    List<double> calcRangeByCustomMin(double customMin, double dataMax, bool useActualMax, double min, double max) {
      double retMin = min, retMax = max;
      
      if (dataMax <= 0D) {
        if (customMin > 0D) {
          retMin = 0D;
          retMax = customMin;
        } else if (customMin == 0D) {
          retMin = -0.5D;
          retMax = 0.5D;
        } else if (dataMax <= customMin) {
          retMin = customMin;
          retMax = 0D;
        } else {
          retMin = customMin;
          retMax = useActualMax ? max : dataMax;
        }
      } else {
        if (customMin < dataMax) {
          retMin = customMin;
          retMax = useActualMax ? max : dataMax;
        } else {
          retMin = 0D;
          retMax = customMin;
        }
      }
      
      return new List<double>() {retMin, retMax};
    }
    
    /// <summary>
    /// Mirrors calcRangeByCustomMin for an upper bound. For example, customMax -2 with dataMin 1
    /// gives [-2, 0].
    /// </summary>
    List<double> calcRangeByCustomMax(double customMax, double dataMin, bool useActualMin, double min, double max) {
      double retMin = min, retMax = max;
      
      if (dataMin >= 0D) {
        if (customMax < 0D) {
          retMin = customMax;
          retMax = 0D;
        } else if (customMax == 0D) {
          retMin = -0.5D;
          retMax = 0.5D;
        } else if (customMax <= dataMin) {
          retMin = 0D;
          retMax = customMax;
        } else {
          retMin = useActualMin ? min : dataMin;
          retMax = customMax;
        }
      } else {
        if (customMax > dataMin) {
          retMin = useActualMin ? min : dataMin;
          retMax = customMax;
        } else {
          retMin = customMax;
          retMax = 0D;
        }
      }
      
      return new List<double>() {retMin, retMax};
    }
    
    List<double> calcValueRange(double min, double max) {
      double retMin = default(double), retMax = default(double);
      
      // A zero-width range is widened to reach zero, or to ±0.5 when both ends are zero.
      if (min == max) {
        if (max > 0D) {
          retMin = 0D;
          retMax = max;
        } else if (min < 0D) {
          retMin = min;
          retMax = 0D;
        } else {
          retMin = -0.5D;
          retMax = 0.5D;
        }
      } else {
        retMin = min;
        retMax = max;
      }
      
      return new List<double>() {retMin, retMax};
    }
    
    public virtual IDataDomain calculateMinMax(double? min, double? max) {
      return new _DataDomain(min, max);
    }
    
    /// <summary>
    /// Widens the range so it contains the origin, unless the origin is NaN. For example, min 5,
    /// max 10 and origin 0 give [0, 10].
    /// </summary>
    public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin) {
      if (!Functions.isNaN(origin)) {
        if (origin < min) {
          min = origin;
        } else if (origin > max) {
          max = origin;
        }
      }
      return new _DataDomain(min, max);
    }
    
    public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax, bool useActualMin, bool useActualMax) {
      // The domain comes from the virtual calculateMinMax, so subclasses can change the data
      // bounds used below. When only one custom bound is given, min, max and the matching domain
      // bound must have values, or .Value throws.
      IDataDomain domain = calculateMinMax(min, max);
      
      if (customMin.HasValue && customMax.HasValue) {
        List<double> range = calcValueRange(customMin.Value, customMax.Value);
        min = range[0];
        max = range[1];
      } else if (customMin.HasValue) {
        List<double> range = calcRangeByCustomMin(customMin.Value, domain._max.Value, useActualMax, min.Value, max.Value);
        min = range[0];
        max = range[1];
      } else if (customMax.HasValue) {
        List<double> range = calcRangeByCustomMax(customMax.Value, domain._min.Value, useActualMin, min.Value, max.Value);
        min = range[0];
        max = range[1];
      } else {
        // With no custom bounds, each flag keeps the caller's value instead of the domain's.
        if (!useActualMin) {
          min = domain._min.Value;
        }
        if (!useActualMax) {
          max = domain._max.Value;
        }
      }
      
      return new _DataDomain(min, max);
    }
    
    /// <summary>
    /// Rounds max up to the next multiple of majorUnit; a zero unit is treated as 1. For example,
    /// max 23 with unit 5 gives 25, while 20 stays 20.
    /// </summary>
    public double calculateNiceMax(double max, double majorUnit) {
      if (majorUnit == 0D) {
        majorUnit = 1D;
      }
      if (Math.floor(max / majorUnit) * majorUnit == max) {
        return max;
      }
      return (Math.floor(max / majorUnit) + 1D) * majorUnit;
    }
    
    /// <summary>
    /// Rounds down. For example, min -7 with unit 5 gives floor(-1.4) × 5 = -10.
    /// </summary>
    public double calculateNiceMin(double min, double majorUnit) {
      if (majorUnit == 0D) {
        majorUnit = 1D;
      }
      return Math.floor(min / majorUnit) * majorUnit;
    }
    
    public double calculateMajorUnit(double range, double tickNumber) {
      double exponent = calcExponent(range);
      double unit = range / tickNumber;
      // The first try rounds twice the raw step. Each fallback runs only when the previous result
      // is smaller than the raw step, ending with a step that is rounded up to 1, 2, 5 or 10 times
      // a power of ten.
      double majorUnit = calcNiceValue(2D * unit, -exponent, true);
      if (majorUnit < unit) {
        majorUnit = calcNiceValue(unit, -exponent + 1D, false);
      }
      if (majorUnit < unit) {
        majorUnit = calcNiceValue2(unit);
      }
      return majorUnit;
    }
    
    public virtual List<double> calculateTicks(double? min, double? max, double unit, double precision) {
      List<double> ticks = new List<double>();
      
      if (!min.HasValue || !max.HasValue || Functions.isNaN(min) || Functions.isNaN(max)) {
        return ticks;
      }
      
      // When the range spans zero, ticks are anchored at 0, so 0 is always a tick. For example,
      // min -3, max 7, unit 2 and precision 0 give [-2, 0, 2, 4, 6].
      if (min.Value <= 0D && max.Value >= 0D) {
        double value = 0D;
        while (min.Value - value <= precision) {
          ArrayExtension.push<double>(ticks, new double[] {value});
          double next = value - unit;
          // Stops the loop when subtracting the unit no longer changes the value, as with a zero
          // unit.
          if (next == value) {
            break;
          }
          value = next;
        }
        // The downward walk collects values in descending order, so the list is reversed before
        // the positive ticks are appended.
        ArrayExtension.reverse<double>(ticks);
        
        value = unit;
        while (value - max.Value <= precision) {
          ArrayExtension.push<double>(ticks, new double[] {value});
          double next = value + unit;
          if (next == value) {
            break;
          }
          value = next;
        }
        return ticks;
      }
      
      // A zero-width range that does not contain zero yields no ticks.
      if (min.Value == max.Value) {
        return ticks;
      }
      
      double current = min.Value;
      while (current - max.Value <= precision) {
        ArrayExtension.push<double>(ticks, new double[] {current});
        double next = current + unit;
        if (next == current) {
          break;
        }
        current = next;
      }
      
      return ticks;
    }
    
    public IDataDomain calculateValueRange(double min, double max) {
      return new _DataDomain(min, max);
    }
    
    public virtual IQueryInterface queryInterface(string name) {
      // Only the exact interface name returns this instance; every other name gives null.
      if (name == "ILinearAxisScalePolicy") {
        return this;
      }
      return null;
    }
  }
}
