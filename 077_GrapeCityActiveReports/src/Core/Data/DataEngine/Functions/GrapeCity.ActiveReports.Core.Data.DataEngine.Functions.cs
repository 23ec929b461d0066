using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation.Unchecked;
using D = GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant;
using VariantType = GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType;
using VB = GrapeCity.Enterprise.Data.VisualBasicReplacement;
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
  internal static partial class MathFunctions
  {
    private static partial class MathFunctions2
    {
      /// <summary>
      /// The angle is in radians, as Math.Tan expects; an error variant from the conversion is
      /// passed back unchanged so the error carries through the expression.
      /// </summary>
      public static D Tan(D v0)
      {
        var arg = v0.ToDoubleVariant();
        if (arg.IsError)
          return arg;
        else
          return new D(Math.Tan(arg.GetDoubleUnchecked()));
      }
      /// <summary>
      /// Same pattern as Tan: a failed double conversion becomes the result rather than being
      /// computed on.
      /// </summary>
      public static D Tanh(D v0)
      {
        var arg = v0.ToDoubleVariant();
        if (arg.IsError)
          return arg;
        else
          return new D(Math.Tanh(arg.GetDoubleUnchecked()));
      }
      /// <summary>
      /// Built once when the class is initialised and handed out as ready-made D values.
      /// </summary>
      public static D PI = new D(Math.PI);
      public static D EulerNumber = new D(Math.E);
      /// <summary>
      /// Math.BigMul(int, int) yields a long, so two Int32 operands cannot overflow: 2000000000 and
      /// 3 give 6000000000. The first argument's error is checked before the second is converted,
      /// so when both fail the first error is returned.
      /// </summary>
      public static D BigMul(D v0, D v1)
      {
        var arg0 = v0.ToIntVariant();
        if (arg0.IsError)
          return arg0;
        var arg1 = v1.ToIntVariant();
        if (arg1.IsError)
          return arg1;
        else
          return new D(Math.BigMul(arg0.GetInt32Unchecked(), arg1.GetInt32Unchecked()));
      }
      /// <summary>
      /// Unlike %, the quotient is rounded to the nearest integer: for 11 and 3, 3.67 rounds to 4,
      /// giving 11 - 12 = -1, where 11 % 3 would be 2.
      /// </summary>
      public static D IEEERemainder(D v0, D v1)
      {
        var arg0 = v0.ToDoubleVariant();
        if (arg0.IsError)
          return arg0;
        var arg1 = v1.ToDoubleVariant();
        if (arg1.IsError)
          return arg1;
        else
          return new D(Math.IEEERemainder(arg0.GetDoubleUnchecked(), arg1.GetDoubleUnchecked()));
      }
    }
    
    private static partial class BasicFunctions
    {
      /// <summary>
      /// No error-variant check is made here, unlike the Math wrappers; the value is cast to string
      /// and handed to VB.Strings.Asc.
      /// </summary>
      public static D Asc(D v0)
      {
        return new D(VB.Strings.Asc((string)v0));
      }
      public static D AscW(D v0)
      {
        return new D(VB.Strings.AscW((string)v0));
      }
      public static D Chr(D v0)
      {
        return new D(VB.Strings.Chr((int)v0));
      }
      public static D ChrW(D v0)
      {
        return new D(VB.Strings.ChrW((int)v0));
      }
      /// <summary>
      /// The two-argument form always keeps matching items (include is true) and uses binary
      /// comparison. A value that is not a string[] goes through the object[] overload.
      /// </summary>
      public static D Filter(D v0, D v1)
      {
        if (v0.ToObject() is string[] arr)
          return D.FromObject(VB.Strings.Filter(arr, (string)v1, true, VB.CompareMethod.Binary));
        else
          return D.FromObject(VB.Strings.Filter((object[])v0.ToObject(), (string)v1, true, VB.CompareMethod.Binary));
      }
      /// <summary>
      /// Argument order is source array, match text, include flag, then an optional compare method;
      /// elements after the fourth are never read.
      /// </summary>
      public static D Filter(D[] v)
      {
        if (v.Length < 3)
          throw new ArgumentException("Wrong arguments count");
        if (v[0].ToObject() is string[] arr)
        {
          var v2 = (string)v[1];
          var v3 = (bool)v[2];
          if (v.Length == 3)
            return D.FromObject(VB.Strings.Filter(arr, v2, v3, VB.CompareMethod.Binary));
          else
          {
            // The compare method is unboxed from the fourth argument's object, not converted from
            // text.
            var v4 = (VB.CompareMethod)v[3].ToObject();
            return D.FromObject(VB.Strings.Filter(arr, v2, v3, v4));
          }
        }
        else
        {
          var arr1 = (object[])v[0].ToObject();
          var v2 = (string)v[1];
          var v3 = (bool)v[2];
          if (v.Length == 3)
            return D.FromObject(VB.Strings.Filter(arr1, v2, v3, VB.CompareMethod.Binary));
          else
          {
            var v4 = (VB.CompareMethod)v[3].ToObject();
            return D.FromObject(VB.Strings.Filter(arr1, v2, v3, v4));
          }
        }
      }
      /// <summary>
      /// The value is passed as a raw object so VB.Strings.Format can choose formatting by its
      /// runtime type.
      /// </summary>
      public static D Format(D v0, D v1)
      {
        return new D(VB.Strings.Format(v0.ToObject(), (string)v1));
      }
      public static D FormatCurrency(D v0)
      {
        // Passes -1 for the digit count and UseDefault for all three tri-state options.
        return new D(VB.Strings.FormatCurrency(
            v0.ToObject(),
            -1,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault
          ));
      }
      public static D FormatCurrency(D v0, D v1)
      {
        return new D(VB.Strings.FormatCurrency(
            v0.ToObject(),
            (int)v1,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault
          ));
      }
      /// <summary>
      /// Arguments are value, digit count, then one to three TriState options; any tri-state
      /// omitted at the end becomes UseDefault, and elements past the fifth are ignored.
      /// </summary>
      public static D FormatCurrency(D[] v)
      {
        if (v.Length < 3)
          throw new ArgumentException("Wrong arguments count");
        var v0 = v[0].ToObject();
        var v1 = (int)v[1];
        var v2 = (VB.TriState)v[2].ToObject();
        if (v.Length == 3)
          return new D(
            VB.Strings.FormatCurrency(
              v0,
              v1,
              v2,
              VB.TriState.UseDefault,
              VB.TriState.UseDefault
            ));
        var v3 = (VB.TriState)v[3].ToObject();
        if (v.Length == 4)
          return new D(
            VB.Strings.FormatCurrency(
              v0,
              v1,
              v2,
              v3,
              VB.TriState.UseDefault
            ));
        var v4 = (VB.TriState)v[4].ToObject();
        return new D(
            VB.Strings.FormatCurrency(
              v0,
              v1,
              v2,
              v3,
              v4
            ));
      }
      public static D FormatDateTime(D v0)
      {
        // With one argument the GeneralDate format is used.
        return new D(VB.Strings.FormatDateTime((DateTime)v0, VB.DateFormat.GeneralDate));
      }
      public static D FormatDateTime(D v0, D v1)
      {
        // The format is unboxed from the second argument's object.
        return new D(VB.Strings.FormatDateTime((DateTime)v0, (VB.DateFormat)v1.ToObject()));
      }
      public static D FormatNumber(D v0)
      {
        return new D(VB.Strings.FormatNumber(
            v0.ToObject(),
            -1,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault
          ));
      }
      public static D FormatNumber(D v0, D v1)
      {
        return new D(VB.Strings.FormatNumber(
            v0.ToObject(),
            (int)v1,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault
          ));
      }
      /// <summary>
      /// Same argument layout and defaults as FormatCurrency(D[]): value, digits, then up to three
      /// TriState options.
      /// </summary>
      public static D FormatNumber(D[] v)
      {
        if (v.Length < 3)
          throw new ArgumentException("Wrong arguments count");
        var v0 = v[0].ToObject();
        var v1 = (int)v[1];
        var v2 = (VB.TriState)v[2].ToObject();
        if (v.Length == 3)
          return new D(
            VB.Strings.FormatNumber(
              v0,
              v1,
              v2,
              VB.TriState.UseDefault,
              VB.TriState.UseDefault
            ));
        var v3 = (VB.TriState)v[3].ToObject();
        if (v.Length == 4)
          return new D(
            VB.Strings.FormatNumber(
              v0,
              v1,
              v2,
              v3,
              VB.TriState.UseDefault
            ));
        var v4 = (VB.TriState)v[4].ToObject();
        return new D(
            VB.Strings.FormatNumber(
              v0,
              v1,
              v2,
              v3,
              v4
            ));
      }
      public static D FormatPercent(D v0)
      {
        return new D(VB.Strings.FormatPercent(
            v0.ToObject(),
            -1,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault
          ));
      }
      public static D FormatPercent(D v0, D v1)
      {
        return new D(VB.Strings.FormatPercent(
            v0.ToObject(),
            (int)v1,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault,
            VB.TriState.UseDefault
          ));
      }
      /// <summary>
      /// Same argument layout and defaults as FormatCurrency(D[]).
      /// </summary>
      public static D FormatPercent(D[] v)
      {
        if (v.Length < 3)
          throw new ArgumentException("Wrong arguments count");
        var v0 = v[0].ToObject();
        var v1 = (int)v[1];
        var v2 = (VB.TriState)v[2].ToObject();
        if (v.Length == 3)
          return new D(
            VB.Strings.FormatPercent(
              v0,
              v1,
              v2,
              VB.TriState.UseDefault,
              VB.TriState.UseDefault
            ));
        var v3 = (VB.TriState)v[3].ToObject();
        if (v.Length == 4)
          return new D(
            VB.Strings.FormatPercent(
              v0,
              v1,
              v2,
              v3,
              VB.TriState.UseDefault
            ));
        var v4 = (VB.TriState)v[4].ToObject();
        return new D(
            VB.Strings.FormatPercent(
              v0,
              v1,
              v2,
              v3,
              v4
            ));
      }
      public static D GetChar(D v0, D v1)
      {
        return new D(VB.Strings.GetChar((string)v0, (int)v1));
      }
      /// <summary>
      /// Two-argument form uses binary comparison and VB's default starting position.
      /// </summary>
      public static D InStr(D v0, D v1)
      {
        return new D(VB.Strings.InStr((string)v0, (string)v1, VB.CompareMethod.Binary));
      }
      /// <summary>
      /// Three arguments are ambiguous and are split on the first argument's type. An Int32 variant
      /// means (start, text, search) with binary comparison; any other type means (text, search,
      /// compareMethod). Because only VariantType.Int32 is tested, a start given as Int64 or Double
      /// takes the string branch. Four or more arguments always mean (start, text, search,
      /// compareMethod).
      /// </summary>
      public static D InStr(D[] v)
      {
        switch (v.Length)
        {
          case 0:
          case 1:
          case 2:
            throw new ArgumentException("Wrong arguments count");
          case 3:
            if (v[0].Type == VariantType.Int32)
              return new D(
                  VB.Strings.InStr(
                    (int)v[0],
                    (string)v[1],
                    (string)v[2],
                    VB.CompareMethod.Binary
                  )
                );
            else
              return new D(VB.Strings.InStr((string)v[0], (string)v[1], (VB.CompareMethod)v[2].ToObject()));
          default:
            return new D(
                VB.Strings.InStr(
                  (int)v[0],
                  (string)v[1],
                  (string)v[2],
                  (VB.CompareMethod)v[3].ToObject()
                )
              );
        }
      }
      public static D InStrRev(D v0, D v1)
      {
        // A start of -1 makes the backward search begin at the end of the string.
        return new D(VB.Strings.InStrRev((string)v0, (string)v1, -1, VB.CompareMethod.Binary));
      }
      /// <summary>
      /// Argument order is text, search, start position, then an optional compare method that
      /// defaults to binary.
      /// </summary>
      public static D InStrRev(D[] v)
      {
        if (v.Length < 3)
          throw new ArgumentException("Wrong arguments count");
        var v0 = (string)v[0];
        var v1 = (string)v[1];
        var v2 = (int)v[2];
        if (v.Length == 3)
          return new D(VB.Strings.InStrRev(v0, v1, v2, VB.CompareMethod.Binary));
        var v3 = (VB.CompareMethod)v[3].ToObject();
        return new D(VB.Strings.InStrRev(v0, v1, v2, v3));
      }
      public static D Join(D v0)
      {
        // The cast happens before any type check; a string[] still passes because arrays are
        // covariant, which lets the is string[] test below pick the string overload.
        var arr = (object[])v0.ToObject();
        if (v0.Type == VariantType.Array)
          if (arr is string[] strArr)
            return new D(VB.Strings.Join(strArr, " "));
        // Non-string arrays are joined through the object overload with a single space; a null
        // array yields JoinArgumentNullError instead of calling Join.
        if (arr != null)
          return new D(VB.Strings.Join(arr, " "));
        else
          return JoinArgumentNullError;
      }
      public static D Join(D v0, D v1)
      {
        var arr = (object[])v0.ToObject();
        // The string overload is used only when the array holds strings and the delimiter is a
        // String variant; otherwise the delimiter is cast to string for the object overload.
        if (v0.Type == VariantType.Array && v1.Type == VariantType.String)
          if (arr is string[] strArr)
            return new D(VB.Strings.Join(strArr, (string)v1));
        if (arr != null)
          return new D(VB.Strings.Join(arr, (string)v1));
        else
          return JoinArgumentNullError;
      }
      public static D LCase(D v0)
      {
        return new D(VB.Strings.LCase((string)v0));
      }
      public static D Left(D v0, D v1)
      {
        return new D(VB.Strings.Left((string)v0, (int)v1));
      }
      public static D Len(D v0)
      {
        // Dispatches on the variant's type so the matching typed overload of VB.Strings.Len is
        // called rather than the object one.
        switch (v0.Type)
        {
          case VariantType.Bool:
            return new D(VB.Strings.Len((bool)v0));
          case VariantType.Int32:
            return new D(VB.Strings.Len((int)v0));
          case VariantType.Int64:
            return new D(VB.Strings.Len((long)v0));
          case VariantType.UInt64:
            return new D(VB.Strings.Len((ulong)v0));
          case VariantType.Decimal:
            return new D(VB.Strings.Len((decimal)v0));
          case VariantType.Float:
            return new D(VB.Strings.Len((float)v0));
          case VariantType.Double:
            return new D(VB.Strings.Len((double)v0));
          case VariantType.Date:
            return new D(VB.Strings.Len((DateTime)v0));
          case VariantType.String:
            return new D(VB.Strings.Len((string)v0));
          default:
            // Types with no dedicated case are passed as their underlying object.
            return new D(VB.Strings.Len(v0.ToObject()));
        }
      }
      public static D LSet(D v0, D v1)
      {
        return new D(VB.Strings.LSet((string)v0, (int)v1));
      }
      public static D LTrim(D v0)
      {
        return new D(VB.Strings.LTrim((string)v0));
      }
      public static D Mid(D v0, D v1)
      {
        // Returns everything from the 1-based start position to the end of the string.
        return new D(VB.Strings.Mid((string)v0, (int)v1));
      }
      /// <summary>
      /// The third argument is the length taken from the start position; elements after the third
      /// are ignored.
      /// </summary>
      public static D Mid(D[] v)
      {
        if (v.Length < 3)
          throw new ArgumentException("Wrong arguments count");
        var v1 = (string)v[0];
        var v2 = (int)v[1];
        var v3 = (int)v[2];
        return new D(VB.Strings.Mid(v1, v2, v3));
      }
    }
  }
}
