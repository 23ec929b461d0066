/*
 * Resolves an expression function name to a delegate over an array of Variant arguments, and
 * implements array search and single-value conversions on Variant. The name is upper-cased with
 * invariant rules before matching, so lookup ignores case, and each function answers to a bare
 * name plus one or more qualified aliases. An unknown name returns null rather than throwing. Each
 * conversion helper reads the Variant's type tag, hands a typed value to the matching Misc
 * overload where one is picked, otherwise falls back to the boxed ToObject value, and wraps the
 * result in a new Variant.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Misc = GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion;
namespace GrapeCity.Data.DataEngine.Functions2 {
    internal partial class FunctionLookup {
        /// <summary>
        /// The name is mapped to a method group converted to the delegate type. For example
        /// "system.convert.changetype" becomes "SYSTEM.CONVERT.CHANGETYPE" and yields
        /// ConversionFunctions2.ChangeType. A null fn throws NullReferenceException on the
        /// upper-casing call below.
        /// </summary>
        public static Func<Variant[], Variant> FindMultipleArgumentsFunction(string fn) {
            // Invariant casing keeps matching independent of the current culture, so names with
            // the letter i still match under a Turkish culture.
            string a = fn.ToUpperInvariant();
            switch (a) {
                // Default sits first, but case order has no effect in a C# switch; any name not
                // listed below falls here.
                default:
                    return null;
                // Alias sets differ per group: the Convert functions also accept a SYSTEM.CONVERT
                // prefix, while the remaining groups accept only the bare name and one prefixed
                // form.
                case "ARRAY.INDEXOF":
                case "INDEXOF":
                    return ArrayFunctions.@IndexOf;
                case "CONVERT.CHANGETYPE":
                case "CHANGETYPE":
                case "SYSTEM.CONVERT.CHANGETYPE":
                    return ConversionFunctions2.ChangeType;
                case "CONVERT.TOBASE64STRING":
                case "TOBASE64STRING":
                case "SYSTEM.CONVERT.TOBASE64STRING":
                    return ConversionFunctions2.ToBase64String;
                case "CONVERT.TOBASE64CHARARRAY":
                case "TOBASE64CHARARRAY":
                case "SYSTEM.CONVERT.TOBASE64CHARARRAY":
                    return ConversionFunctions2.ToBase64CharArray;
                case "CONVERT.FROMBASE64CHARARRAY":
                case "FROMBASE64CHARARRAY":
                case "SYSTEM.CONVERT.FROMBASE64CHARARRAY":
                    return ConversionFunctions2.FromBase64CharArray;
                case "DATESERIAL":
                case "DATEANDTIME.DATESERIAL":
                    return DateFunctions.DateSerial;
                case "DATEADD":
                case "DATEANDTIME.DATEADD":
                    return DateFunctions.DateAdd;
                case "DATEDIFF":
                case "DATEANDTIME.DATEDIFF":
                    return DateFunctions.DateDiff;
                case "DATEPART":
                case "DATEANDTIME.DATEPART":
                    return DateFunctions.DatePart;
                case "WEEKDAYNAME":
                case "DATEANDTIME.WEEKDAYNAME":
                    return DateFunctions.WeekdayName;
                case "TIMESERIAL":
                case "DATEANDTIME.TIMESERIAL":
                    return DateFunctions.TimeSerial;
                case "IIF":
                case "INTERACTION.IIF":
                    return InteractionFunctions.IIf;
                case "PARTITION":
                case "INTERACTION.PARTITION":
                    return InteractionFunctions.Partition;
                case "FILTER":
                case "STRINGS.FILTER":
                    return StringFunctions.Filter;
                case "INSTR":
                case "STRINGS.INSTR":
                    return StringFunctions.InStr;
                case "INSTRREV":
                case "STRINGS.INSTRREV":
                    return StringFunctions.InStrRev;
                case "MID":
                case "STRINGS.MID":
                    return StringFunctions.Mid;
                case "REPLACE":
                case "STRINGS.REPLACE":
                    return StringFunctions.Replace;
                case "SPLIT":
                case "STRINGS.SPLIT":
                    return StringFunctions.Split;
                case "FORMATCURRENCY":
                case "STRINGS.FORMATCURRENCY":
                    return StringFunctions.FormatCurrency;
                case "FORMATNUMBER":
                case "STRINGS.FORMATNUMBER":
                    return StringFunctions.FormatNumber;
                case "FORMATPERCENT":
                case "STRINGS.FORMATPERCENT":
                    return StringFunctions.FormatPercent;
                case "STRCOMP":
                case "STRINGS.STRCOMP":
                    return StringFunctions.StrComp;
                case "STRCONV":
                case "STRINGS.STRCONV":
                    return StringFunctions.StrConv;
                case "STRLIKE":
                case "STRINGS.STRLIKE":
                    return StringFunctions.StrLike;
            }
        }
        /// <summary>
        /// Single shared instance, created during type initialization; the static lookup above does
        /// not depend on it.
        /// </summary>
        public static readonly FunctionLookup Instance = new FunctionLookup();
        private static class ArrayFunctions
        {
            /// <summary>
            /// Arguments are array, value, then an optional start index and an optional count.
            /// Fewer than two arguments throws ArgumentException. For a zero-based array the result
            /// is -1 when the value is not found.
            /// </summary>
            public static Variant @IndexOf(Variant[] arguments) {
                if (arguments.Length < 2)
                throw new ArgumentException("Wrong arguments count");
                switch (arguments.Length) {
                case 2:
                {
                    // ToObject must produce an Array; any other value makes this cast throw
                    // InvalidCastException.
                    var array = (Array)arguments[0].ToObject();
                    var value = arguments[1].ToObject();
                    return new Variant((int)Array.IndexOf(array,value));
                }
                case 3:
                {
                    var array = (Array)arguments[0].ToObject();
                    var value = arguments[1].ToObject();
                    // The start index goes through the Variant's explicit int conversion, so it
                    // need not be stored as Int32.
                    var startIndex = (int)arguments[2];
                    return new Variant((int)Array.IndexOf(array,value,startIndex));
                }
                // Handles four or more arguments; anything past the fourth is ignored. For example
                // [arr, 5, 2, 3] searches only indexes 2, 3 and 4 of arr.
                default:
                {
                    var array = (Array)arguments[0].ToObject();
                    var value = arguments[1].ToObject();
                    var startIndex = (int)arguments[2];
                    var count = (int)arguments[3];
                    return new Variant((int)Array.IndexOf(array,value,startIndex,count));
                }
                }
            }
        }
        private static partial class ConversionFunctions
        {
            /// <summary>
            /// A String-tagged value is converted to string and sent to the string overload; every
            /// other tag goes through the boxed ToObject value. The short result is cast to int, so
            /// the int constructor builds the returned Variant.
            /// </summary>
            public static Variant @CShort(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant((int)Misc.CShort((string)v0));
                else
                R = new Variant((int)Misc.CShort(v0.ToObject()));
                return R;
            }
            /// <summary>
            /// Same string-or-boxed split as CShort, but the char result is wrapped directly
            /// without widening.
            /// </summary>
            public static Variant @CChar(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant(Misc.CChar((string)v0));
                else
                R = new Variant(Misc.CChar(v0.ToObject()));
                return R;
            }
            /// <summary>
            /// As with CShort, the byte result is cast to int before wrapping.
            /// </summary>
            public static Variant @CByte(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant((int)Misc.CByte((string)v0));
                else
                R = new Variant((int)Misc.CByte(v0.ToObject()));
                return R;
            }
            /// <summary>
            /// Uses the same string-or-boxed dispatch; only the Misc overload and the wrapped
            /// result type differ.
            /// </summary>
            public static Variant @CBool(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant(Misc.CBool((string)v0));
                else
                R = new Variant(Misc.CBool(v0.ToObject()));
                return R;
            }
            /// <summary>
            /// Uses the same string-or-boxed dispatch, with the date result wrapped directly.
            /// </summary>
            public static Variant @CDate(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant(Misc.CDate((string)v0));
                else
                R = new Variant(Misc.CDate(v0.ToObject()));
                return R;
            }
            public static Variant @CDbl(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant(Misc.CDbl((string)v0));
                else
                R = new Variant(Misc.CDbl(v0.ToObject()));
                return R;
            }
            /// <summary>
            /// Unlike most helpers here, Bool gets its own typed overload in addition to String;
            /// all other tags fall back to the boxed value.
            /// </summary>
            public static Variant @CDec(Variant v0) {
                switch (v0.Type) {
                case VariantType.Bool:
                    return new Variant(Misc.CDec((bool)v0));
                case VariantType.String:
                    return new Variant(Misc.CDec((string)v0));
                default:
                    return new Variant(Misc.CDec(v0.ToObject()));
                }
            }
            /// <summary>
            /// Uses the same string-or-boxed dispatch, with the result wrapped unchanged.
            /// </summary>
            public static Variant @CInt(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant(Misc.CInt((string)v0));
                else
                R = new Variant(Misc.CInt(v0.ToObject()));
                return R;
            }
            public static Variant @CLng(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant(Misc.CLng((string)v0));
                else
                R = new Variant(Misc.CLng(v0.ToObject()));
                return R;
            }
            /// <summary>
            /// Casts the Variant itself to object, not its ToObject value, before passing it to
            /// Misc.CObj. Variant.FromObject then wraps the result, because its runtime type is not
            /// known in advance.
            /// </summary>
            public static Variant @CObj(Variant v0) {
                return Variant.FromObject(Misc.CObj((object)v0));
            }
            /// <summary>
            /// Uses the same string-or-boxed dispatch as the numeric converters above.
            /// </summary>
            public static Variant @CSng(Variant v0) {
                Variant R;
                if (v0.Type == VariantType.String)
                R = new Variant(Misc.CSng((string)v0));
                else
                R = new Variant(Misc.CSng(v0.ToObject()));
                return R;
            }
            /// <summary>
            /// Each listed tag reads the Variant as that exact type and calls the typed CStr
            /// overload. Strings and unlisted tags fall through to the object overload on the boxed
            /// value.
            /// </summary>
            public static Variant @CStr(Variant v0) {
                switch (v0.Type) {
                case VariantType.Bool:
                    return new Variant(Misc.CStr((bool)v0));
                case VariantType.Int32:
                    return new Variant(Misc.CStr((int)v0));
                case VariantType.Int64:
                    return new Variant(Misc.CStr((long)v0));
                case VariantType.UInt64:
                    return new Variant(Misc.CStr((ulong)v0));
                case VariantType.Float:
                    return new Variant(Misc.CStr((float)v0));
                case VariantType.Double:
                    return new Variant(Misc.CStr((double)v0));
                case VariantType.Date:
                    return new Variant(Misc.CStr((DateTime)v0));
                case VariantType.Decimal:
                    return new Variant(Misc.CStr((decimal)v0));
                default:
                    return new Variant(Misc.CStr(v0.ToObject()));
                }
            }
            /// <summary>
            /// Int32 and Int64 values are already whole, so the same Variant is returned unchanged.
            /// Double, Float and Decimal use their typed overloads. Other tags go through
            /// FromObject, since the object overload's result type depends on its input.
            /// </summary>
            public static Variant @Fix(Variant v0) {
                switch (v0.Type) {
                case VariantType.Int32:
                case VariantType.Int64:
                    return v0;
                case VariantType.Double:
                    return new Variant(Misc.Fix((double)v0));
                case VariantType.Float:
                    return new Variant(Misc.Fix((float)v0));
                case VariantType.Decimal:
                    return new Variant(Misc.Fix((decimal)v0));
                default:
                    return Variant.FromObject(Misc.Fix(v0.ToObject()));
                }
            }
            /// <summary>
            /// Only the three integer tags get typed overloads; Float, Double, String and all other
            /// tags pass the boxed value to the object overload.
            /// </summary>
            public static Variant @Hex(Variant v0) {
                switch (v0.Type) {
                case VariantType.Int32:
                    return new Variant(Misc.Hex((int)v0));
                case VariantType.Int64:
                    return new Variant(Misc.Hex((long)v0));
                case VariantType.UInt64:
                    return new Variant(Misc.Hex((ulong)v0));
                default:
                    return new Variant(Misc.Hex(v0.ToObject()));
                }
            }
        }
    }
}
