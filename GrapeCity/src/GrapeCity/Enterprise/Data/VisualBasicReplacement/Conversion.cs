using System;
using VB = Microsoft.VisualBasic;
using VBConversions = Microsoft.VisualBasic.CompilerServices.Conversions;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The conversion functions of Visual Basic (CBool ... CStr, Fix, Int, Hex, Oct, Str, Val) as
    /// expressions call them, with the rules of the Visual Basic runtime, to which each one hands
    /// on. Written from its callers.
    /// </summary>
    public static class Conversion
    {
        public static bool CBool(string value) => VBConversions.ToBoolean(value);

        public static bool CBool(object value) => VBConversions.ToBoolean(value);

        public static byte CByte(string value) => VBConversions.ToByte(value);

        public static byte CByte(object value) => VBConversions.ToByte(value);

        public static char CChar(string value) => VBConversions.ToChar(value);

        public static char CChar(object value) => VBConversions.ToChar(value);

        public static DateTime CDate(string value) => VBConversions.ToDate(value);

        public static DateTime CDate(object value) => VBConversions.ToDate(value);

        public static double CDbl(string value) => VBConversions.ToDouble(value);

        public static double CDbl(object value) => VBConversions.ToDouble(value);

        public static decimal CDec(bool value) => VBConversions.ToDecimal(value);

        public static decimal CDec(string value) => VBConversions.ToDecimal(value);

        public static decimal CDec(object value) => VBConversions.ToDecimal(value);

        public static int CInt(string value) => VBConversions.ToInteger(value);

        public static int CInt(object value) => VBConversions.ToInteger(value);

        public static long CLng(string value) => VBConversions.ToLong(value);

        public static long CLng(object value) => VBConversions.ToLong(value);

        public static object CObj(object value) => value;

        public static short CShort(string value) => VBConversions.ToShort(value);

        public static short CShort(object value) => VBConversions.ToShort(value);

        public static float CSng(string value) => VBConversions.ToSingle(value);

        public static float CSng(object value) => VBConversions.ToSingle(value);

        public static string CStr(bool value) => VBConversions.ToString(value);

        public static string CStr(int value) => VBConversions.ToString(value);

        public static string CStr(long value) => VBConversions.ToString(value);

        public static string CStr(ulong value) => VBConversions.ToString(value);

        public static string CStr(float value) => VBConversions.ToString(value);

        public static string CStr(double value) => VBConversions.ToString(value);

        public static string CStr(decimal value) => VBConversions.ToString(value);

        public static string CStr(DateTime value) => VBConversions.ToString(value);

        public static string CStr(object value) => VBConversions.ToString(value);

        public static float Fix(float value) => VB.Conversion.Fix(value);

        public static double Fix(double value) => VB.Conversion.Fix(value);

        public static decimal Fix(decimal value) => VB.Conversion.Fix(value);

        public static object Fix(object value) => VB.Conversion.Fix(value);

        public static float Int(float value) => VB.Conversion.Int(value);

        public static double Int(double value) => VB.Conversion.Int(value);

        public static decimal Int(decimal value) => VB.Conversion.Int(value);

        public static object Int(object value) => VB.Conversion.Int(value);

        public static string Hex(int value) => VB.Conversion.Hex(value);

        public static string Hex(long value) => VB.Conversion.Hex(value);

        public static string Hex(ulong value) => VB.Conversion.Hex(value);

        public static string Hex(object value) => VB.Conversion.Hex(value);

        public static string Oct(int value) => VB.Conversion.Oct(value);

        public static string Oct(long value) => VB.Conversion.Oct(value);

        public static string Oct(ulong value) => VB.Conversion.Oct(value);

        public static string Oct(object value) => VB.Conversion.Oct(value);

        public static string Str(object value) => VB.Conversion.Str(value);

        public static double Val(string value) => VB.Conversion.Val(value);

        public static double Val(object value) => VB.Conversion.Val(value);
    }
}
