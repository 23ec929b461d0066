using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation.Unchecked;
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions {
  internal static partial class MathFunctions
  {
    private static partial class MathFunctions2
    {
      /// <summary>
      /// Picks the result type from the pair: Decimal on either side gives decimal, otherwise
      /// Double gives double, otherwise Float gives float, and integer pairs give long except
      /// Int32/Int32 and UInt64/UInt64, which stay in their own type. For example, Min(Int32 3,
      /// Double 2.5) compares 3.0 with 2.5 and returns double 2.5, and Min(Int32 5, Int64 7)
      /// returns long 5. Any operand type not listed, on either side, gives a "Math.Min" conversion
      /// error.
      /// </summary>
      public static Variant Min(Variant v0, Variant v1) => v0.Type switch
      {
        VariantType.Decimal => v1.Type switch
        {
          VariantType.Decimal => new Variant(Math.Min(v0.GetDecimalUnchecked(), v1.GetDecimalUnchecked())),
          VariantType.Int32 => new Variant(Math.Min(v0.GetDecimalUnchecked(), (decimal)v1.GetInt32Unchecked())),
          VariantType.Int64 => new Variant(Math.Min(v0.GetDecimalUnchecked(), (decimal)v1.GetInt64Unchecked())),
          VariantType.UInt64 => new Variant(Math.Min(v0.GetDecimalUnchecked(), (decimal)v1.GetUInt64Unchecked())),
          VariantType.Float => new Variant(Math.Min(v0.GetDecimalUnchecked(), (decimal)v1.GetFloatUnchecked())),
          VariantType.Double => new Variant(Math.Min(v0.GetDecimalUnchecked(), (decimal)v1.GetDoubleUnchecked())),
          _ => CreateCannotConvertError("Math.Min")
        },
        VariantType.Int32 => v1.Type switch
        {
          VariantType.Int32 => new Variant(Math.Min(v0.GetInt32Unchecked(), v1.GetInt32Unchecked())),
          VariantType.Int64 => new Variant(Math.Min((long)v0.GetInt32Unchecked(), v1.GetInt64Unchecked())),
          VariantType.UInt64 => new Variant(Math.Min((long)v0.GetInt32Unchecked(), (long)v1.GetUInt64Unchecked())),
          VariantType.Float => new Variant(Math.Min((float)v0.GetInt32Unchecked(), v1.GetFloatUnchecked())),
          VariantType.Double => new Variant(Math.Min((double)v0.GetInt32Unchecked(), v1.GetDoubleUnchecked())),
          VariantType.Decimal => new Variant(Math.Min((decimal)v0.GetInt32Unchecked(), v1.GetDecimalUnchecked())),
          _ => CreateCannotConvertError("Math.Min")
        },
        VariantType.Int64 => v1.Type switch
        {
          VariantType.Int32 => new Variant(Math.Min(v0.GetInt64Unchecked(), (long)v1.GetInt32Unchecked())),
          VariantType.Int64 => new Variant(Math.Min(v0.GetInt64Unchecked(), v1.GetInt64Unchecked())),
          VariantType.UInt64 => new Variant(Math.Min(v0.GetInt64Unchecked(), (long)v1.GetUInt64Unchecked())),
          VariantType.Float => new Variant(Math.Min((float)v0.GetInt64Unchecked(), v1.GetFloatUnchecked())),
          VariantType.Double => new Variant(Math.Min((double)v0.GetInt64Unchecked(), v1.GetDoubleUnchecked())),
          VariantType.Decimal => new Variant(Math.Min((decimal)v0.GetInt64Unchecked(), v1.GetDecimalUnchecked())),
          _ => CreateCannotConvertError("Math.Min")
        },
        VariantType.UInt64 => v1.Type switch
        {
          VariantType.Int32 => new Variant(Math.Min((long)v0.GetUInt64Unchecked(), (long)v1.GetInt32Unchecked())),
          VariantType.Int64 => new Variant(Math.Min((long)v0.GetUInt64Unchecked(), v1.GetInt64Unchecked())),
          VariantType.UInt64 => new Variant(Math.Min(v0.GetUInt64Unchecked(), v1.GetUInt64Unchecked())),
          VariantType.Float => new Variant(Math.Min((float)v0.GetUInt64Unchecked(), v1.GetFloatUnchecked())),
          VariantType.Double => new Variant(Math.Min((double)v0.GetUInt64Unchecked(), v1.GetDoubleUnchecked())),
          VariantType.Decimal => new Variant(Math.Min((decimal)v0.GetUInt64Unchecked(), v1.GetDecimalUnchecked())),
          _ => CreateCannotConvertError("Math.Min")
        },
        VariantType.Float => v1.Type switch
        {
          VariantType.Int32 => new Variant(Math.Min(v0.GetFloatUnchecked(), (float)v1.GetInt32Unchecked())),
          VariantType.Int64 => new Variant(Math.Min(v0.GetFloatUnchecked(), (float)v1.GetInt64Unchecked())),
          VariantType.UInt64 => new Variant(Math.Min(v0.GetFloatUnchecked(), (float)v1.GetUInt64Unchecked())),
          VariantType.Float => new Variant(Math.Min(v0.GetFloatUnchecked(), v1.GetFloatUnchecked())),
          VariantType.Double => new Variant(Math.Min((double)v0.GetFloatUnchecked(), v1.GetDoubleUnchecked())),
          VariantType.Decimal => new Variant(Math.Min((decimal)v0.GetFloatUnchecked(), v1.GetDecimalUnchecked())),
          _ => CreateCannotConvertError("Math.Min")
        },
        VariantType.Double => v1.Type switch
        {
          VariantType.Int32 => new Variant(Math.Min(v0.GetDoubleUnchecked(), (double)v1.GetInt32Unchecked())),
          VariantType.Int64 => new Variant(Math.Min(v0.GetDoubleUnchecked(), (double)v1.GetInt64Unchecked())),
          VariantType.UInt64 => new Variant(Math.Min(v0.GetDoubleUnchecked(), (double)v1.GetUInt64Unchecked())),
          VariantType.Float => new Variant(Math.Min(v0.GetDoubleUnchecked(), (double)v1.GetFloatUnchecked())),
          VariantType.Double => new Variant(Math.Min(v0.GetDoubleUnchecked(), v1.GetDoubleUnchecked())),
          VariantType.Decimal => new Variant(Math.Min((decimal)v0.GetDoubleUnchecked(), v1.GetDecimalUnchecked())),
          _ => CreateCannotConvertError("Math.Min")
        },
        _ => CreateCannotConvertError("Math.Min")
      };
      /// <summary>
      /// Out-of-range input is not rejected here: Math.Acos(2) yields NaN, which is returned as an
      /// ordinary double Variant.
      /// </summary>
      public static Variant Acos(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Acos(v.GetDoubleUnchecked()))) : default);
      public static Variant Asin(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Asin(v.GetDoubleUnchecked()))) : default);
      public static Variant Atan(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Atan(v.GetDoubleUnchecked()))) : default);
      /// <summary>
      /// DateTime, TimeSpan and Guid are refused by type before any conversion is tried, for either
      /// argument. Math.Atan2 takes y first, so v0 is the y coordinate: Atan2(1, 1) returns about
      /// 0.785, which is π/4.
      /// </summary>
      public static Variant Atan2(Variant v0, Variant v1) => 
        v0.Type is 
          VariantType.DateTime or VariantType.TimeSpan or VariantType.Guid 
        ? CreateCannotConvertError("Math.Atan2") : 
        v1.Type is 
          VariantType.DateTime or VariantType.TimeSpan or VariantType.Guid 
        ? CreateCannotConvertError("Math.Atan2") : 
        v0.ToDoubleVariant() is Variant v ? 
          v.IsError ? v : 
          v1.ToDoubleVariant() is Variant k ? 
            k.IsError ? k : 
            new Variant(Math.Atan2(v.GetDoubleUnchecked(), k.GetDoubleUnchecked())) : 
          default : 
        /// <summary>
        /// Reached when v0's conversion yields no value; the inner default above covers the same
        /// case for v1, and v1 is never converted if v0 already failed.
        /// </summary>
        default;
      /// <summary>
      /// Argument is taken in radians, as with Sin, so Cos(0) is 1.0.
      /// </summary>
      public static Variant Cos(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Cos(v.GetDoubleUnchecked()))) : default);
      public static Variant Cosh(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Cosh(v.GetDoubleUnchecked()))) : default);
      /// <summary>
      /// Large inputs overflow to positive infinity in Math.Exp instead of raising an error
      /// Variant.
      /// </summary>
      public static Variant Exp(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Exp(v.GetDoubleUnchecked()))) : default);
      /// <summary>
      /// Natural logarithm; zero gives negative infinity and negatives give NaN from Math.Log, both
      /// returned as values.
      /// </summary>
      public static Variant Log(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Log(v.GetDoubleUnchecked()))) : default);
      public static Variant Log(Variant v0, Variant v1) => 
        v0.ToDoubleVariant() is Variant v ? 
          v.IsError ? v : 
          v1.ToDoubleVariant() is Variant k ? 
            k.IsError ? k : 
            new Variant(Math.Log(v.GetDoubleUnchecked(), k.GetDoubleUnchecked())) : 
          default : 
        /// <summary>
        /// Same default fallback as in Atan2, applying when v0's conversion produces no value.
        /// </summary>
        default;
      /// <summary>
      /// Log10(1000) returns 3; zero and negative inputs follow the same infinity and NaN results
      /// as Log.
      /// </summary>
      public static Variant Log10(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Log10(v.GetDoubleUnchecked()))) : default);
      /// <summary>
      /// Performs no double conversion or error screening of its own; operand types and errors are
      /// handled entirely by Variant.Pow.
      /// </summary>
      public static Variant Pow(Variant v0, Variant v1) => Variant.Pow(v0, v1);
      public static Variant Sin(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Sin(v.GetDoubleUnchecked()))) : default);
      /// <summary>
      /// Like Cosh, overflows to infinity for large magnitudes rather than producing an error.
      /// </summary>
      public static Variant Sinh(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Sinh(v.GetDoubleUnchecked()))) : default);
      /// <summary>
      /// An Int32 9 is converted to 9.0 and returns double 3.0; negative input yields NaN rather
      /// than an error Variant.
      /// </summary>
      public static Variant Sqrt(Variant v0) => (v0.ToDoubleVariant() is (Variant v) ? (v.IsError ? v : new Variant(Math.Sqrt(v.GetDoubleUnchecked()))) : default);
    }
  }
}
