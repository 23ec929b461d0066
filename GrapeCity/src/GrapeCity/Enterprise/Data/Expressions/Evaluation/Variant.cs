/*
 * Provides a compact, dynamically typed value for expression evaluation. A reference slot either
 * tags the kind or holds a string, enum or object, and overlapping payload fields hold bool,
 * integer, unsigned, floating, decimal, date and time span values. Values enter through the typed
 * constructors, through FromObject for boxed CLR values, or through Array. They leave through
 * ToObject, the ToString overloads and the explicit conversion operators. Every arithmetic, shift,
 * logical and comparison member switches on the left operand's kind and then on the right
 * operand's kind. Mixed numbers are widened to long, double or decimal, text is parsed, and Null
 * is treated as zero, false, empty or the default value. Equality and the nested VariantComparer
 * are built on CompareTo, so Int32 1, Double 1.0 and the text "1" are equal, and pairs with no
 * rule throw InvalidVariantOperationException.
 */
namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Fields overlap: the reference slot at offset 0 says what kind of value this is, and all
    /// payload fields share offset 8. Only the payload field that matches Type holds a meaningful
    /// value.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit)]
    [DebuggerDisplay("{Type}({ToString()})")]
    public struct Variant : IEquatable<Variant>, IComparable<Variant>, IComparable, IFormattable
    {
        /// <summary>
        /// Holds a shared VariantTypeClass marker for payload kinds. For String, Enum, Object and
        /// Array it holds the value itself. It is null only in default(Variant), because the
        /// constructors store the Null marker instead.
        /// </summary>
        [FieldOffset(0)]
        private object _objectOrType;
        /// <summary>
        /// Offset 8 leaves room for the reference slot in a 64-bit process. Bool, Int32, Int64,
        /// Date and TimeSpan all keep their value here: 0 or -1 for Bool, ticks for Date and
        /// TimeSpan.
        /// </summary>
        [FieldOffset(8)]
        private readonly long Int64;
        /// <summary>
        /// The same eight bytes as Int64, read as unsigned. It holds a meaningful value only for
        /// the UInt64 kind. For Null the payload is zero, which is why the Null and Bool rows of
        /// the operators can read Int64 and get 0.
        /// </summary>
        [FieldOffset(8)]
        private readonly ulong UInt64;
        /// <summary>
        /// Uses only the first four bytes of the payload. Each constructor chains to this(), which
        /// zeroes all fields, so the bytes after the float are zero and hold nothing from another
        /// kind.
        /// </summary>
        [FieldOffset(8)]
        private readonly float Float;
        /// <summary>
        /// Eight-byte double over the same storage. Only the Double constructor writes it, and it
        /// is read only when Type is Double.
        /// </summary>
        [FieldOffset(8)]
        private readonly double Double;
        /// <summary>
        /// Sixteen bytes starting at offset 8, so decimal is the widest payload and sets the struct
        /// size. Because it overlaps Int64, reading a decimal value through Int64 gives a
        /// meaningless number, which is why every switch reads only the field that matches Type.
        /// </summary>
        [FieldOffset(8)]
        private readonly decimal Decimal;
        /// <summary>
        /// Shares storage with the payload. It is set only through the Array factory, where the
        /// payload is otherwise unused.
        /// </summary>
        [FieldOffset(8)]
        private readonly bool IsArray;

        /// <summary>
        /// The order of checks matters. The marker comes first, then null (a default-constructed
        /// struct), then string, then enum. Any other object is Object, or Array when it was
        /// created through Array(...).
        /// </summary>
        public VariantType Type
        {
            // Recomputed on every read from the reference slot and, for objects, the array flag.
            // Nothing caches the kind, so each operator call repeats these tests, including one
            // reflection call for non-string objects.
            get
            {
                // Payload kinds and Variant.Null carry a marker, so most values are classified by
                // this first test.
                if (_objectOrType is VariantTypeClass type)
                {
                    return type.Type;
                }
                else if (_objectOrType is null)
                {
                    // Reached only when the reference slot is empty. default(Variant) is therefore
                    // classified like Variant.Null, and every operator treats the two the same
                    // way.
                    return VariantType.Null;
                }
                else if (_objectOrType is string)
                {
                    // Strings are stored without a marker: the text itself is the tag, and Str
                    // reads it back. Both the char and the string constructors land here.
                    return VariantType.String;
                }
                else if (_objectOrType.GetType().GetTypeInfo().IsEnum)
                {
                    // Enum instances reach the slot through FromObject, which keeps the boxed enum
                    // so that EnumValue and the ToString overloads can use it.
                    return VariantType.Enum;
                }
                else
                {
                    // IsArray reads the shared payload. For an object stored by the
                    // single-argument private constructor, this() zeroed the payload, so the flag
                    // is false and the kind is Object.
                    return IsArray ? VariantType.Array : VariantType.Object;
                }
            }
        }

        /// <summary>
        /// The raw reference slot. For payload kinds it returns the marker, so callers use it only
        /// after Type has shown String, Enum, Object or Array.
        /// </summary>
        private object Object => _objectOrType;

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// A non-empty string is read as "True" or "False" text; any other text throws
        /// FormatException. For other kinds, any nonzero payload is true.
        /// </summary>
        private bool Bool
#pragma warning restore IDE1006 // Naming Styles
        {
            get
            {
                // Empty text skips this branch and reads the zero payload below, so it gives false
                // instead of throwing.
                if (!string.IsNullOrEmpty(_objectOrType as string))
                {
                    // Convert.ToBoolean on a string accepts only the Boolean true and false texts.
                    // Numeric text such as "1" throws FormatException here, unlike ParseBoolean,
                    // which tries a number first.
                    return Convert.ToBoolean(_objectOrType, CultureInfo.InvariantCulture);
                }
                // Convert.ToBoolean(long) is true for any nonzero value. A stored true (-1) reads
                // back as true, and Null, whose payload is zero, reads as false.
                return Convert.ToBoolean(Int64, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Only ticks are stored, so the DateTime comes back with DateTimeKind.Unspecified,
        /// whatever kind the constructor received.
        /// </summary>
        private DateTime Date => new DateTime(Int64);

        /// <summary>
        /// Rebuilds the span from the stored tick count. It is meaningful only for the TimeSpan
        /// kind.
        /// </summary>
        private TimeSpan TimeSpan => new TimeSpan(Int64);

        /// <summary>
        /// Null for every kind except String, because the as-cast fails on markers and on other
        /// objects.
        /// </summary>
        private string Str => _objectOrType as string;

        /// <summary>
        /// Widens any enum's underlying value to long, so an enum can take part in integer
        /// arithmetic and comparison.
        /// </summary>
        private long EnumValue => Convert.ToInt64(Object, CultureInfo.InvariantCulture);

        /// <summary>
        /// Also true for default(Variant), since Type reports Null for an empty reference slot.
        /// </summary>
        public bool IsNull => Type == VariantType.Null;

        /// <summary>
        /// Whitespace-only text does not count as empty here.
        /// </summary>
        public bool IsNullOrEmptyString => IsNull || (Type == VariantType.String && Str == string.Empty);

        /// <summary>
        /// Chaining to this() zeroes every overlapping field first. That satisfies the struct
        /// definite-assignment rule and leaves no stale bytes beside the payload that is written
        /// next.
        /// </summary>
        public Variant(bool value)
            : this()
        {
            _objectOrType = VariantTypeClass.Bool;
            // True is stored as -1 (all bits set), not 1. So true compares lower than 0, for
            // example Variant(true).CompareTo(Variant(0)) is -1, and unary plus of true yields
            // Int32 -1.
            Int64 = value ? -1 : 0;
        }

        /// <summary>
        /// Int32 and Int64 share the same 64-bit slot and differ only in the marker. The int is
        /// sign-extended, so Variant(-5) stores -5L, and the integer operators read it without any
        /// conversion.
        /// </summary>
        public Variant(int value)
            : this()
        {
            _objectOrType = VariantTypeClass.Int32;
            Int64 = value;
        }

        /// <summary>
        /// Stored unchanged in the 64-bit slot under the Int64 marker. Every integer operator reads
        /// Int32 and Int64 through this same field.
        /// </summary>
        public Variant(long value)
            : this()
        {
            _objectOrType = VariantTypeClass.Int64;
            Int64 = value;
        }

        /// <summary>
        /// Written through the unsigned view, so values above long.MaxValue keep all their bits.
        /// Reading them through Int64 gives a negative number, which several casts below rely on or
        /// run into.
        /// </summary>
        public Variant(ulong value)
            : this()
        {
            _objectOrType = VariantTypeClass.UInt64;
            UInt64 = value;
        }

        /// <summary>
        /// The Double marker tells every operator to read the payload as an IEEE double, with NaN
        /// and infinities stored as they are.
        /// </summary>
        public Variant(double value)
            : this()
        {
            _objectOrType = VariantTypeClass.Double;
            Double = value;
        }

        public Variant(float value)
            : this()
        {
            _objectOrType = VariantTypeClass.Float;
            Float = value;
        }

        /// <summary>
        /// Fills all sixteen bytes from offset 8, the whole payload area.
        /// </summary>
        public Variant(decimal value)
            : this()
        {
            _objectOrType = VariantTypeClass.Decimal;
            Decimal = value;
        }

        /// <summary>
        /// A char becomes a one-character string, so its Type is String, not a separate kind.
        /// </summary>
        public Variant(char value)
            : this(new string(value, 1))
        {
        }

        /// <summary>
        /// The cast to object selects the private constructor. A null string therefore becomes the
        /// Null kind, not a String holding null, so Str is never null when Type is String.
        /// </summary>
        public Variant(string value)
            : this((object)value)
        {
        }

        /// <summary>
        /// Only the tick count is kept. A negative span keeps its sign in the signed slot.
        /// </summary>
        public Variant(TimeSpan value)
            : this()
        {
            _objectOrType = VariantTypeClass.TimeSpan;
            Int64 = value.Ticks;
        }

        /// <summary>
        /// Storing ticks drops DateTimeKind, so a UTC value and a local value with the same ticks
        /// become identical Variants.
        /// </summary>
        public Variant(DateTime value)
            : this()
        {
            _objectOrType = VariantTypeClass.Date;
            Int64 = value.Ticks;
        }

        /// <summary>
        /// Used for strings, enums, DBNull and other objects. Type later works out the kind from
        /// the stored reference.
        /// </summary>
        private Variant(object value)
            : this()
        {
            // A null value is replaced by the Null marker, so Type reports Null through the marker
            // path.
            _objectOrType = value ?? VariantTypeClass.Null;
        }

        /// <summary>
        /// Holds the Null marker, not an empty slot. Type gives Null for both, so Variant.Null and
        /// default(Variant) behave alike.
        /// </summary>
        public static readonly Variant Null = new Variant((object)null);
        /// <summary>
        /// An Int32 zero. Many operators return it when Null meets a number, so Decimal 2.5 * Null
        /// gives Int32 0, not Decimal 0.
        /// </summary>
        public static readonly Variant Zero = new Variant(0);
        /// <summary>
        /// Stores -1 in the payload. That is the value And, Or, Xor, the shifts and the integer
        /// conversions see for true.
        /// </summary>
        public static readonly Variant True = new Variant(true);
        /// <summary>
        /// Stores 0. And, Or and Xor return this instance or True when both operands are bools.
        /// </summary>
        public static readonly Variant False = new Variant(false);

        /// <summary>
        /// The array object is kept as is; only the flag distinguishes Array from Object.
        /// </summary>
        public static Variant Array(object arr)
        {
            // Any object can be wrapped, not only System.Array instances, and Type then reports
            // Array for it.
            return new Variant(arr, true);
        }

        /// <summary>
        /// Passing false here gives the same result as the single-argument constructor.
        /// </summary>
        private Variant(object obj, bool arr)
            : this(obj)
        {
            // Runs after the chained constructor has stored the object, so the flag is the last
            // write to the shared payload.
            IsArray = arr;
        }

        /// <summary>
        /// The one message shared by every InvalidVariantOperationException this struct throws. The
        /// operands are passed alongside it so the caller can see which values failed.
        /// </summary>
        private const string evaluationErrorMessage = "The operation is not applicable for the given argument(s).";

        /// <summary>
        /// Maps a boxed CLR value to the matching kind. The order of checks matters. DBNull is kept
        /// as an Object value and does not become Null, so it compares and converts as an object.
        /// An existing Variant is returned unchanged, not wrapped again.
        /// </summary>
        public static Variant FromObject(object value)
        {
            // DBNull.Value is not a null reference, so this test must come before the null test
            // for DBNull to stay an Object value.
            if (value is DBNull)
            {
                return new Variant(value);
            }
            else if (value is null)
            {
                // Returns the shared Null instance, which holds the Null marker.
                return Null;
            }
            else if (value is Variant v)
            {
                // A boxed Variant is unwrapped, so converting an already converted value again
                // gives the same value, not a Variant wrapped in an Object.
                return v;
            }
            else
            {
                // Read once, for both the enum test and the TypeCode switch below.
                var type = value.GetType();

                // Enums are checked before GetTypeCode, which would otherwise report the
                // underlying integer type and lose the enum.
                if (type.GetTypeInfo().IsEnum)
                {
                    return new Variant(value);
                }

                // System.Type is spelled out because, inside this struct, the name Type would
                // resolve to the struct's own Type property.
                switch (System.Type.GetTypeCode(type))
                {
                    case TypeCode.Boolean:
                        // Goes through the bool constructor, so true is stored as -1.
                        return new Variant((bool)value);
                    case TypeCode.Char:
                        // Gives the same result as the char constructor: a one-character String.
                        return new Variant(new string((char)value, 1));
                    // sbyte, byte, short and ushort widen implicitly and pick the Int32
                    // constructor.
                    case TypeCode.SByte:
                        return new Variant((sbyte)value);
                    case TypeCode.Byte:
                        return new Variant((byte)value);
                    case TypeCode.Int16:
                        return new Variant((short)value);
                    case TypeCode.UInt16:
                        return new Variant((ushort)value);
                    case TypeCode.Int32:
                        return new Variant((int)value);
                    // uint widens implicitly to long and so becomes an Int64 kind.
                    case TypeCode.UInt32:
                        return new Variant((uint)value);
                    case TypeCode.Int64:
                        return new Variant((long)value);
                    case TypeCode.UInt64:
                        // The only TypeCode that produces the UInt64 kind. A ulong keeps its full
                        // unsigned range.
                        return new Variant((ulong)value);
                    case TypeCode.Single:
                        return new Variant((float)value);
                    case TypeCode.Double:
                        return new Variant((double)value);
                    case TypeCode.Decimal:
                        return new Variant((decimal)value);
                    case TypeCode.DateTime:
                        // Only the ticks survive, as in the DateTime constructor.
                        return new Variant((DateTime)value);
                    case TypeCode.String:
                        // A boxed string is never null here, so this always yields the String
                        // kind.
                        return new Variant((string)value);
                    // Types with no matching TypeCode come here. TimeSpan reports TypeCode.Object,
                    // so it must be recognised explicitly before falling back to an opaque object.
                    default:
                        if (value is TimeSpan)
                        {
                            return new Variant((TimeSpan)value);
                        }
                        // Arrays passed to FromObject land here and become the Object kind, not
                        // Array, because only Array(...) sets the flag. DBNull never reaches this
                        // point.
                        return new Variant(value);
                }
            }
        }

        /// <summary>
        /// Widens a float through decimal so the result keeps the float's short decimal form. For
        /// example, 0.1f becomes 0.1 and not 0.100000001490116. NaN and infinities cannot pass
        /// through decimal, so they map directly.
        /// </summary>
        private static double ToDouble(float value)
        {
            // The special values are tested first because Convert.ToDecimal throws
            // OverflowException for NaN and infinities.
            if (float.IsNaN(value))
            {
                return double.NaN;
            }
            else if (float.IsPositiveInfinity(value))
            {
                return double.PositiveInfinity;
            }
            else if (float.IsNegativeInfinity(value))
            {
                return double.NegativeInfinity;
            }

            // The bounds keep the value inside decimal's range, about ±7.92E+28, where
            // Convert.ToDecimal would overflow. Values outside it widen directly.
            return value > -7.9228163E+28F && value < 7.9228163E+28F ? Convert.ToDouble(Convert.ToDecimal(value)) : value;
        }

        private static decimal ToDecimal(float value)
        {
            return (decimal)ToDouble(value);
        }

        /// <summary>
        /// Returns a boxed CLR value of the stored kind. Bool is rebuilt from nonzero, so stored -1
        /// comes back as true. Int32 is narrowed back from the shared 64-bit slot.
        /// </summary>
        public object ToObject()
        {
            // Boxes the field that matches Type, so the boxed CLR type follows the kind: Int64
            // comes back as long, UInt64 as ulong and Float as float. Date comes back with
            // DateTimeKind.Unspecified, and default(Variant) returns null like Variant.Null.
            return Type switch
            {
                VariantType.Null => null,
                VariantType.Bool => Int64 != 0,
                VariantType.Int32 => (int)Int64,
                VariantType.Int64 => Int64,
                VariantType.UInt64 => UInt64,
                VariantType.Double => Double,
                VariantType.Float => Float,
                VariantType.Decimal => Decimal,
                VariantType.Date => Date,
                VariantType.TimeSpan => TimeSpan,
                VariantType.Enum or VariantType.Object or VariantType.String or VariantType.Array => Object,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        /// <summary>
        /// Goes through Equals and so through CompareTo. Variant(1) == Variant("1") is true, and
        /// comparing a Date with an Int32 throws InvalidVariantOperationException instead of
        /// returning false.
        /// </summary>
        public static bool operator ==(Variant a, Variant b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// The negation of Equals, with the same parsing and the same exceptions.
        /// </summary>
        public static bool operator !=(Variant a, Variant b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// The argument is first converted with FromObject, so a boxed 1 equals Variant(1.0) under
        /// the mixed-kind rules of CompareTo.
        /// </summary>
        public override bool Equals(object other)
        {
            // A null argument becomes Variant.Null, which compares equal to zero and to empty
            // text. Variant(0).Equals(null) and Variant("").Equals(null) are both true.
            return Equals(FromObject(other));
        }

        /// <summary>
        /// Equality is defined as CompareTo returning 0. So Variant(1) equals Variant(1.0) and
        /// equals the string "1". Pairs that CompareTo rejects throw
        /// InvalidVariantOperationException here too, and a string that will not parse throws
        /// FormatException.
        /// </summary>
        public bool Equals(Variant b)
        {
            // Because Null counts as 0, false or empty text, Variant.Null equals Variant(0),
            // Variant(false) and Variant("").
            return CompareTo(b) == 0;
        }

        /// <summary>
        /// Numeric kinds, including Bool and Enum, hash their value widened to double, so values
        /// that compare equal across kinds share a hash. Date and TimeSpan use the low 32 bits of
        /// their ticks.
        /// </summary>
        public override int GetHashCode()
        {
            // Picks the hash from the kind, reading only the payload field that matches it.
            switch (Type)
            {
                case VariantType.Null:
                    // default(Variant) and Variant.Null both hash to 0, which matches their
                    // equality.
                    return 0;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // Widening to double gives Variant(1), Variant(1L), Variant(1.0) and Decimal 1
                    // the same hash as 1.0. True hashes as -1.0.
                    return ((double)Int64).GetHashCode();
                case VariantType.TimeSpan:
                case VariantType.Date:
                    // A Date and a TimeSpan with the same ticks get the same hash. Comparing them
                    // throws, so this only makes a collision.
                    return (int)Int64;
                case VariantType.UInt64:
                    // Widened to double like the signed kinds, so UInt64 5 and Int32 5 share a
                    // hash.
                    return ((double)UInt64).GetHashCode();
                case VariantType.Double:
                    // Hashed directly. The Float and Decimal cases below widen to double, so the
                    // same number hashes alike across the three kinds.
                    var d = Double;
                    return d.GetHashCode();
                case VariantType.Float:
                    var f = ToDouble(Float);
                    return f.GetHashCode();
                case VariantType.Decimal:
                    // The decimal is narrowed to double, so decimals that differ only beyond
                    // double precision share a hash.
                    var m = (double)Decimal;
                    return m.GetHashCode();
                case VariantType.Enum:
                    // Hashes the numeric value, not the enum object. An enum member therefore
                    // hashes like the integer it compares equal to.
                    return ((double)EnumValue).GetHashCode();
                case VariantType.Object:
                case VariantType.String:
                    // Delegates to the stored object: strings hash their text, and DBNull and
                    // other objects use their own hash code.
                    return Object.GetHashCode();
                default:
                    // Every Array value hashes to 0.
                    return 0;
            };
        }

        /// <summary>
        /// Null prints as an empty string. Bool always prints "True" or "False" whatever the
        /// provider. Enum prints its member name.
        /// </summary>
        public string ToString(IFormatProvider formatProvider)
        {
            // Uses the same kind dispatch as ToObject, but produces text. Only the numeric, date,
            // time span and object cases pass the provider on.
            switch (Type)
            {
                case VariantType.Null:
                    // This is also the result for default(Variant).
                    return String.Empty;
                case VariantType.Bool:
                    return Int64 == 0 ? Boolean.FalseString : Boolean.TrueString;
                case VariantType.Int32:
                case VariantType.Int64:
                    // Int32 values are formatted from the 64-bit slot, which gives the same text
                    // as formatting the int.
                    return Convert.ToString((Int64), formatProvider);
                case VariantType.UInt64:
                    return Convert.ToString((UInt64), formatProvider);
                case VariantType.Double:
                    // Uses the provider's decimal separator, so Double 1.5 prints as "1,5" under a
                    // culture that uses a comma.
                    return Convert.ToString((Double), formatProvider);
                case VariantType.Float:
                    return Convert.ToString((Float), formatProvider);
                case VariantType.Decimal:
                    return Convert.ToString((Decimal), formatProvider);
                case VariantType.String:
                    // The text is returned unchanged, whatever the provider.
                    return Str;
                case VariantType.Date:
                    // Formats with the provider's general date and time pattern. DateToString is
                    // the helper that drops a midnight time.
                    return Convert.ToString((Date), formatProvider);
                case VariantType.TimeSpan:
                    // There is no Convert.ToString overload for TimeSpan, so the value is boxed
                    // and formatted through the object overload.
                    return Convert.ToString(TimeSpan, formatProvider);
                case VariantType.Enum:
                    // Enum.ToString gives the member name, or the number when no member has that
                    // value. The provider is not used.
                    return Object.ToString();
                case VariantType.Object:
                    // DBNull prints as an empty string through this path, the same as Null.
                    return Convert.ToString(Object, formatProvider);
                default:
                    // Only the Array kind reaches here, so ToString on an Array value throws
                    // ArgumentOutOfRangeException. That includes the debugger display and
                    // concatenation with text.
                    throw new ArgumentOutOfRangeException();
            };
        }

        public override string ToString()
        {
            // The current culture is read at call time, so the same value can print differently on
            // threads with different cultures.
            return ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A null or empty format behaves like ToString(provider). Bool ignores the format.
        /// TimeSpan ignores both the format and the provider. Enum uses Enum format strings such as
        /// "G", "D" or "X".
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // An empty format is handed to the provider-only overload, so output for Null, Bool
            // and String stays identical to plain ToString.
            if (string.IsNullOrEmpty(format))
            {
                return ToString(formatProvider);
            }

            switch (Type)
            {
                case VariantType.Null:
                    return String.Empty;
                case VariantType.Bool:
                    return Int64 == 0 ? Boolean.FalseString : Boolean.TrueString;
                case VariantType.Int32:
                case VariantType.Int64:
                    // Int32 values are formatted as long, so hexadecimal output is sign-extended.
                    // Variant(-1) with "X" gives FFFFFFFFFFFFFFFF, sixteen digits and not eight.
                    return Int64.ToString(format, formatProvider);
                case VariantType.UInt64:
                    return UInt64.ToString(format, formatProvider);
                case VariantType.Double:
                    return Double.ToString(format, formatProvider);
                case VariantType.Float:
                    return Float.ToString(format, formatProvider);
                case VariantType.Decimal:
                    return Decimal.ToString(format, formatProvider);
                case VariantType.String:
                    return Str;
                case VariantType.Date:
                    // Date formats apply to the rebuilt DateTime. Its kind is Unspecified, so the
                    // "K" specifier writes nothing.
                    return Date.ToString(format, formatProvider);
                case VariantType.TimeSpan:
                    return TimeSpan.ToString();
                case VariantType.Enum:
                    // Enum format strings are not numeric ones: "D" gives the number, "X" gives
                    // hexadecimal, and an unknown format throws FormatException. The provider is
                    // ignored.
                    return ((Enum)Object).ToString(format);
                case VariantType.Object:
                    // The format is not passed on; only the provider reaches the object.
                    return Convert.ToString(Object, formatProvider);
                default:
                    // Reached only by the Array kind, as in the provider-only overload.
                    throw new ArgumentOutOfRangeException();
            };
        }

        /// <summary>
        /// Converts the argument with FromObject first, so boxed CLR values follow the same
        /// mixed-kind rules.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Lets Variant sort inside non-generic collections. An argument of a CLR type is
            // wrapped first, so comparing with a boxed 3 works like comparing with Variant(3).
            return CompareTo(FromObject(obj));
        }

        /// <summary>
        /// Orders values across kinds. Null acts as the zero, default or empty value of the other
        /// kind. Numeric kinds compare after widening to double or decimal. A string compared with
        /// a number, bool, date or time span is parsed in the invariant culture, and unparsable
        /// text throws FormatException. Kind pairs with no rule throw
        /// InvalidVariantOperationException.
        /// </summary>
        public int CompareTo(Variant b)
        {
            // Dispatches on this value's kind, then on b's kind. Each inner switch picks a common
            // representation for the pair, and most inner switches end with a default that throws
            // for pairs with no rule.
            switch (Type)
            {
                case VariantType.Null:
                    // Null takes the zero, empty or default value of b's kind. The result is the
                    // sign of comparing that neutral value with b.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return 0;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Null counts as 0, so Null compared with true (-1) returns 1.
                            return ((long)0).CompareTo(b.Int64);
                        case VariantType.UInt64:
                            // Returns 0 only for UInt64 0. Any other unsigned value makes Null
                            // compare lower.
                            return ((ulong)0).CompareTo(b.UInt64);
                        case VariantType.Double:
                            // double.CompareTo ranks NaN below every number, so Null compared with
                            // NaN returns 1.
                            return ((double)0).CompareTo(b.Double);
                        case VariantType.Float:
                            return ((float)0).CompareTo(b.Float);
                        case VariantType.Decimal:
                            return decimal.Zero.CompareTo(b.Decimal);
                        case VariantType.Date:
                            // default(DateTime) is DateTime.MinValue, so Null is lower than every
                            // date except MinValue itself.
                            return default(DateTime).CompareTo(b.Date);
                        case VariantType.TimeSpan:
                            return default(TimeSpan).CompareTo(b.TimeSpan);
                        case VariantType.String:
                            // String.CompareTo uses the current culture and is not clamped. The
                            // String-to-String branch below uses the invariant culture and clamps
                            // its result to -1, 0 or 1.
                            return string.Empty.CompareTo(b.Str);
                        case VariantType.Enum:
                            // Compares against the enum's widened number, so a member whose value
                            // is 0 equals Null.
                            return ((long)0).CompareTo(b.EnumValue);
                        // Null sorts before Object and Array values.
                        default:
                            return -1;
                    }
                case VariantType.Bool:
                    // Bool is compared as its stored number, 0 or -1, against numeric kinds, and
                    // as a boolean only against text.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // When b is Null, its zero payload makes it act as false.
                            return Int64.CompareTo(b.Int64);
                        case VariantType.Enum:
                            return Int64.CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            // The cast reinterprets unsigned values above long.MaxValue as
                            // negative, so true (-1) equals UInt64 18446744073709551615.
                            return Int64.CompareTo((long)b.UInt64);
                        case VariantType.Double:
                            return ((double)Int64).CompareTo(b.Double);
                        case VariantType.Float:
                            return ((double)Int64).CompareTo(ToDouble(b.Float));
                        case VariantType.Decimal:
                            // The long widens exactly to decimal, so no precision is lost on the
                            // left side.
                            return ((decimal)Int64).CompareTo(b.Decimal);
                        case VariantType.String:
                            // The string is parsed as a boolean. A numeric string counts as true
                            // when nonzero.
                            return Bool.CompareTo(b.ParseBoolean());
                        default:
                            // Date, TimeSpan, Object and Array have no rule with Bool. The
                            // exception records the shared message, the name of the method on the
                            // current stack frame, and the operand list, here just b.
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.Int32:
                case VariantType.Int64:
                    // Int32 and Int64 share one row because both read the signed 64-bit payload.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // All four kinds hold a long, so this is an exact integer comparison.
                            // Int32 7 equals Int64 7 and is greater than true (-1).
                            return Int64.CompareTo(b.Int64);
                        case VariantType.Enum:
                            return Int64.CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            // The same reinterpretation as the Bool row: UInt64 values above
                            // long.MaxValue compare as negative numbers.
                            return Int64.CompareTo((long)b.UInt64);
                        case VariantType.Double:
                            // A long above 2^53 rounds when widened. Int64 9007199254740993
                            // therefore equals Double 9007199254740992.
                            return ((double)Int64).CompareTo(b.Double);
                        case VariantType.Float:
                            return ((double)Int64).CompareTo(ToDouble(b.Float));
                        case VariantType.Decimal:
                            return ((decimal)Int64).CompareTo(b.Decimal);
                        case VariantType.String:
                            // The string is parsed as a double, so 10 compared with "9.5" returns
                            // 1.
                            return ((double)Int64).CompareTo(b.ParseDouble());
                        default:
                            // Date, TimeSpan, Object and Array throw against integers.
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.Enum:
                    // Enum values compare by their number widened to long, whatever the enum type.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // An enum member with underlying value 2 equals Variant(2) and
                            // Variant(2L).
                            return EnumValue.CompareTo(b.Int64);
                        case VariantType.Enum:
                            // Enums of different types compare by number only, so members of two
                            // unrelated enums with the same value are equal.
                            return EnumValue.CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            return EnumValue.CompareTo((long)b.UInt64);
                        case VariantType.Double:
                            return ((double)EnumValue).CompareTo(b.Double);
                        case VariantType.Float:
                            return ((double)EnumValue).CompareTo(ToDouble(b.Float));
                        case VariantType.Decimal:
                            return ((decimal)EnumValue).CompareTo(b.Decimal);
                        case VariantType.String:
                            // Text is parsed as a number, not as a member name, so comparing an
                            // enum with the text of its own name throws FormatException.
                            return ((double)EnumValue).CompareTo(b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.UInt64:
                    // UInt64 on the left mirrors the signed rows, except when b is another UInt64.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // The cast to long turns values above long.MaxValue negative, so
                            // UInt64 18446744073709551615 compares lower than Int32 0.
                            return ((long)UInt64).CompareTo(b.Int64);
                        case VariantType.Enum:
                            return ((long)UInt64).CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            // This is the only branch that compares across the full unsigned
                            // range.
                            return UInt64.CompareTo(b.UInt64);
                        case VariantType.Double:
                            // Widening to double keeps large unsigned values positive, unlike the
                            // long casts above.
                            return ((double)UInt64).CompareTo(b.Double);
                        case VariantType.Float:
                            return ((double)UInt64).CompareTo(ToDouble(b.Float));
                        case VariantType.Decimal:
                            return ((decimal)UInt64).CompareTo(b.Decimal);
                        case VariantType.String:
                            return ((double)UInt64).CompareTo(b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.Double:
                    // Double on the left compares in double precision, except against Decimal.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // The long widens to double and uses the double.CompareTo(double)
                            // overload.
                            return Double.CompareTo(b.Int64);
                        case VariantType.Enum:
                            return Double.CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            return Double.CompareTo(b.UInt64);
                        case VariantType.Double:
                            // double.CompareTo treats NaN as equal to NaN and lower than every
                            // number. Variant(double.NaN) therefore equals itself here, unlike ==
                            // on raw doubles.
                            return Double.CompareTo(b.Double);
                        case VariantType.Float:
                            return Double.CompareTo(ToDouble(b.Float));
                        case VariantType.Decimal:
                            // The double is converted to decimal, which throws OverflowException
                            // for NaN, infinities and values beyond decimal's range.
                            return ((decimal)Double).CompareTo(b.Decimal);
                        case VariantType.String:
                            return Double.CompareTo(b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.Float:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return ToDouble(Float).CompareTo(b.Int64);
                        case VariantType.Enum:
                            return ToDouble(Float).CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            return ToDouble(Float).CompareTo(b.UInt64);
                        case VariantType.Double:
                            return ToDouble(Float).CompareTo(b.Double);
                        case VariantType.Float:
                            return ToDouble(Float).CompareTo(ToDouble(b.Float));
                        case VariantType.Decimal:
                            // ToDecimal throws OverflowException for NaN, infinities and floats
                            // beyond decimal's range.
                            return ToDecimal(Float).CompareTo(b.Decimal);
                        case VariantType.String:
                            return ToDouble(Float).CompareTo(b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.Decimal:
                    // Decimal on the left keeps decimal precision; every right-hand kind is
                    // converted to decimal.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // The long converts exactly to decimal and uses the
                            // decimal.CompareTo(decimal) overload.
                            return Decimal.CompareTo(b.Int64);
                        case VariantType.Enum:
                            return Decimal.CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            // Every ulong fits in decimal, so this comparison is exact across the
                            // whole unsigned range.
                            return Decimal.CompareTo(b.UInt64);
                        case VariantType.Double:
                            // The double is converted to decimal. NaN, infinity or a value beyond
                            // about ±7.92E+28 makes that conversion throw OverflowException.
                            return Decimal.CompareTo((decimal)b.Double);
                        case VariantType.Float:
                            // ToDecimal passes the float through double and can throw
                            // OverflowException, as the Double case can.
                            return Decimal.CompareTo(ToDecimal(b.Float));
                        case VariantType.Decimal:
                            return Decimal.CompareTo(b.Decimal);
                        case VariantType.String:
                            // ParseDecimal uses decimal number rules. Exponent text such as "1e3"
                            // throws FormatException here, although ParseDouble accepts it.
                            return Decimal.CompareTo(b.ParseDecimal());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.TimeSpan:
                    // TimeSpan compares only with Null, another TimeSpan or text.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Null counts as a zero-length time span.
                            return TimeSpan.CompareTo(TimeSpan.Zero);
                        case VariantType.TimeSpan:
                            return TimeSpan.CompareTo(b.TimeSpan);
                        case VariantType.String:
                            // The text is parsed with TimeSpan.Parse in the current culture.
                            // Numeric kinds on the right throw rather than being read as ticks.
                            return TimeSpan.CompareTo(b.ParseTimeSpan());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.Date:
                    // Date compares only with Null, another Date or text.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Null counts as DateTime.MinValue, so any later date compares
                            // greater.
                            return Date.CompareTo(default(DateTime));
                        case VariantType.Date:
                            // Compares ticks only; DateTimeKind was dropped when the values were
                            // stored.
                            return Date.CompareTo(b.Date);
                        case VariantType.String:
                            // The text is parsed in the invariant culture, whatever the current
                            // culture is.
                            return Date.CompareTo(b.ParseDate());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.Object:
                    // Object values, DBNull included, compare only with Null and with other
                    // objects.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Any object sorts after Null.
                            return 1;
                        case VariantType.Object:
                            // Both objects must implement IComparable; otherwise the comparer
                            // throws ArgumentException.
                            return System.Collections.Comparer.DefaultInvariant.Compare(Object, b.Object);
                        default:
                            // Object against a number, text, a date or an Array throws.
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                case VariantType.String:
                    // Text on the left is parsed to the right-hand kind. Only text against text
                    // and text against Null compare as strings.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // A current-culture String.CompareTo against the empty string, with no
                            // clamping, so empty text equals Null.
                            return Str.CompareTo(string.Empty);
                        case VariantType.Bool:
                            // Mirrors the Bool row: the text goes through ParseBoolean, so "0"
                            // equals false and "yes" throws FormatException.
                            return ParseBoolean().CompareTo(b.Bool);
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Text such as "1,000" parses with the thousands separator, so it
                            // equals Int32 1000.
                            return ParseDouble().CompareTo(b.Int64);
                        case VariantType.Enum:
                            return ParseDouble().CompareTo(b.EnumValue);
                        case VariantType.UInt64:
                            return ParseDouble().CompareTo(b.UInt64);
                        case VariantType.Double:
                            // Parsed at double precision, so "0.1" equals Double 0.1.
                            return ParseDouble().CompareTo(b.Double);
                        case VariantType.Float:
                            // ParseFloat rounds the text to single precision first, so "0.1"
                            // equals Float 0.1f, matching how the float side is widened.
                            return ParseFloat().CompareTo(ToDouble(b.Float));
                        case VariantType.Decimal:
                            // Exponent text throws FormatException in this decimal branch.
                            return ParseDecimal().CompareTo(b.Decimal);
                        case VariantType.TimeSpan:
                            // Parsed with the current culture, as in the TimeSpan row.
                            return ParseTimeSpan().CompareTo(b.TimeSpan);
                        case VariantType.Date:
                            // Parsed in the invariant culture; unrecognised text throws
                            // FormatException.
                            return ParseDate().CompareTo(b.Date);
                        case VariantType.String:
                            // Culture-aware comparison in the invariant culture, clamped to -1, 0
                            // or 1 so callers get a uniform sign.
                            int result = StringComparer.InvariantCulture.Compare(Str, b.Str);
                            return result < 0 ? -1 : result > 0 ? 1 : 0;
                        default:
                            // Text against an Object or Array value throws.
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
                    }
                default:
                    // Only the Array kind reaches the outer default. An Array on the left throws
                    // even against Null, while Null against an Array returns -1.
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { b });
            }
        }

        /// <summary>
        /// Relational operators inherit all conversion, parse and throw behaviour of CompareTo.
        /// </summary>
        public static bool operator <(Variant a, Variant b)
        {
            // Each relational operator makes one CompareTo call on the left operand, so the rules
            // of a's row decide the result.
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(Variant a, Variant b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator <=(Variant a, Variant b)
        {
            // Pairs that CompareTo finds equal satisfy both <= and >=, so Variant(1) <=
            // Variant("1") is true.
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(Variant a, Variant b)
        {
            return a.CompareTo(b) >= 0;
        }

        /// <summary>
        /// Exposes Variant's own ordering and equality for sorted and hashed collections.
        /// </summary>
        public sealed class VariantComparer : IComparer<Variant>, IEqualityComparer<Variant>
        {
            /// <summary>
            /// Delegates to CompareTo, so sorted collections inherit the cross-kind ordering and
            /// its exceptions.
            /// </summary>
            public int Compare(Variant x, Variant y)
            {
                return x.CompareTo(y);
            }

            /// <summary>
            /// Matches CompareTo returning 0. A dictionary or hash set using this comparer treats
            /// Int32 1 and Double 1.0 as one key, since both also hash alike.
            /// </summary>
            public bool Equals(Variant x, Variant y)
            {
                return x.Equals(y);
            }

            public int GetHashCode(Variant obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// The comparer holds no state, so one shared instance serves every collection.
        /// </summary>
        public static readonly VariantComparer Comparer = new VariantComparer();

        /// <summary>
        /// Logical NOT only for Bool; every other kind gets a bitwise complement. Fractional values
        /// are rounded half to even first: 2.5 becomes 2, and ~2 is -3. Null yields Int32 -1 (~0).
        /// </summary>
        public static Variant operator !(Variant v)
        {
            // Bool is the only kind with a logical result. Every other accepted kind becomes an
            // integer first and is complemented bit by bit.
            switch (v.Type)
            {
                case VariantType.Null:
                    // ~0 as an int, so the result is Int32 -1.
                    return new Variant(~0);
                case VariantType.Bool:
                    // The logical negation of the stored 0 or -1, returned as a normal bool
                    // Variant.
                    return new Variant(v.Int64 == 0);
                case VariantType.Int32:
                    // Stays Int32: ~5 gives Int32 -6.
                    return new Variant(~(int)v.Int64);
                case VariantType.Int64:
                    // ~ of Int64 5 gives Int64 -6.
                    return new Variant(~v.Int64);
                case VariantType.Enum:
                    // The complement of the widened enum value, returned as Int64 and not as the
                    // enum.
                    return new Variant(~v.EnumValue);
                case VariantType.UInt64:
                    // The complement is taken as a long, so the result is Int64. UInt64
                    // 18446744073709551615 becomes 0.
                    return new Variant(~(long)v.UInt64);
                case VariantType.Double:
                    // A double outside the long range makes the cast produce an unspecified value.
                    return new Variant(~(long)Math.Round(v.Double));
                case VariantType.Float:
                    return new Variant(~(long)Math.Round(ToDouble(v.Float)));
                case VariantType.Decimal:
                    // Math.Round(decimal) rounds half to even. The decimal-to-long cast throws
                    // OverflowException when the rounded value is outside the long range.
                    return new Variant(~(long)Math.Round(v.Decimal));
                case VariantType.TimeSpan:
                case VariantType.Date:
                case VariantType.Object:
                    // Dates, time spans and objects have no bit pattern to complement.
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { v });
                case VariantType.String:
                    // The parsed double is truncated toward zero, not rounded, so "2.7" gives ~2 =
                    // -3.
                    return new Variant(~(long)v.ParseDouble());
                default:
                    // Array falls here and throws ArgumentOutOfRangeException, not
                    // InvalidVariantOperationException.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Null, Bool and Int32 shift as 32-bit int, so only the low 5 bits of the count apply: 1
        /// &lt;&lt; 33 gives 2. Other integer kinds shift as 64-bit. Fractional kinds are truncated
        /// first, so 2.9 &lt;&lt; 1 gives 4.
        /// </summary>
        public static Variant operator <<(Variant a, int shift)
        {
            // Null, Bool and Int32 give a 32-bit result. UInt64 stays unsigned, and every other
            // accepted kind becomes a long first.
            switch (a.Type)
            {
                case VariantType.Null:
                case VariantType.Bool:
                case VariantType.Int32:
                    // Null is shifted from 0 and Bool from 0 or -1. For example, true << 1 gives
                    // Int32 -2.
                    return new Variant((int)a.Int64 << shift);
                case VariantType.Int64:
                    // long shifts use only the low 6 bits of the count, so 1L << 65 gives 2.
                    return new Variant(a.Int64 << shift);
                case VariantType.Enum:
                    // Shifted as a long; the result is Int64.
                    return new Variant(a.EnumValue << shift);
                case VariantType.UInt64:
                    // Stays UInt64; bits shifted past bit 63 are lost.
                    return new Variant(a.UInt64 << shift);
                case VariantType.Double:
                    // The cast truncates toward zero, unlike the rounding in the ! operator: -2.9
                    // becomes -2 before the shift.
                    return new Variant(((long)a.Double) << shift);
                case VariantType.Float:
                    return new Variant(((long)ToDouble(a.Float)) << shift);
                case VariantType.Decimal:
                    // The decimal-to-long cast truncates, and throws OverflowException outside the
                    // long range.
                    return new Variant(((long)a.Decimal) << shift);
                case VariantType.String:
                    // Parsed text is truncated the same way: "3.9" << 2 gives Int64 12.
                    return new Variant(((long)a.ParseDouble()) << shift);
                default:
                    // Date, TimeSpan, Object and Array cannot be shifted. The count is reported as
                    // an Int32 operand.
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, new Variant(shift) });
            }
        }

        public static Variant operator >>(Variant a, int shift)
        {
            // Mirrors the left shift, with the same kinds, result types and truncation.
            switch (a.Type)
            {
                case VariantType.Null:
                case VariantType.Bool:
                case VariantType.Int32:
                    // Arithmetic shift on a signed value, so the sign is kept: -8 >> 1 gives -4.
                    // UInt64 below shifts in zeros.
                    return new Variant((int)a.Int64 >> shift);
                case VariantType.Int64:
                    // Arithmetic shift, so Int64 -1 >> 10 stays -1.
                    return new Variant(a.Int64 >> shift);
                case VariantType.Enum:
                    return new Variant(a.EnumValue >> shift);
                case VariantType.UInt64:
                    // Logical shift with zero fill: UInt64 18446744073709551615 >> 60 gives 15.
                    return new Variant(a.UInt64 >> shift);
                case VariantType.Double:
                    // Truncation comes first: -7.5 becomes -7, and -7 >> 1 gives -4, because the
                    // arithmetic shift rounds toward negative infinity.
                    return new Variant(((long)a.Double) >> shift);
                case VariantType.Float:
                    return new Variant(((long)ToDouble(a.Float)) >> shift);
                case VariantType.Decimal:
                    return new Variant(((long)a.Decimal) >> shift);
                case VariantType.String:
                    return new Variant(((long)a.ParseDouble()) >> shift);
                default:
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, new Variant(shift) });
            }
        }

        /// <summary>
        /// Null negates to Int32 0. Bool, Int32 and Int64 all return Int64, so true becomes 1. A
        /// string is parsed and negated as a double.
        /// </summary>
        public static Variant operator -(Variant a)
        {
            // Negation keeps the operand's numeric family, except that Null gives Int32 0 and
            // UInt64 becomes Double.
            switch (a.Type)
            {
                case VariantType.Null:
                    return Zero;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // An Int32 operand comes back as Int64: negating Int32 5 gives Int64 -5.
                    // Negating long.MinValue wraps back to itself when the build is unchecked.
                    return new Variant(-a.Int64);
                case VariantType.Enum:
                    // The widened enum value is negated and returned as Int64.
                    return new Variant(-a.EnumValue);
                case VariantType.UInt64:
                    // UInt64 is negated as a double, because the negation of most unsigned values
                    // cannot be represented as ulong or long.
                    return new Variant(-(double)a.UInt64);
                case VariantType.Double:
                    // Plain double negation; NaN stays NaN and 0.0 becomes -0.0.
                    return new Variant(-a.Double);
                case VariantType.Float:
                    return new Variant(-ToDouble(a.Float));
                case VariantType.Decimal:
                    // Decimal negation is exact and cannot overflow.
                    return new Variant(-a.Decimal);
                case VariantType.String:
                    // The text is parsed in the invariant culture, so "abc" throws
                    // FormatException.
                    return new Variant(-a.ParseDouble());
                case VariantType.TimeSpan:
                    // TimeSpan negation throws OverflowException for TimeSpan.MinValue.
                    return new Variant(-a.TimeSpan);
                default:
                    // Date, Object and Array cannot be negated.
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a });
            }
        }

        /// <summary>
        /// Unary plus normalises to a number. Null becomes Int32 0, Bool becomes Int32 0 or -1,
        /// Enum becomes Int64 and a string becomes a parsed double. Date, Object and Array throw.
        /// </summary>
        public static Variant operator +(Variant a)
        {
            // Unary plus changes only kinds that are not already plain numbers; numbers and time
            // spans are returned unchanged.
            switch (a.Type)
            {
                case VariantType.Null:
                    return Zero;
                case VariantType.Bool:
                    return new Variant((int)a.Int64);
                case VariantType.Enum:
                    return new Variant(a.EnumValue);
                case VariantType.Int32:
                case VariantType.Int64:
                case VariantType.UInt64:
                case VariantType.Float:
                case VariantType.Double:
                case VariantType.Decimal:
                case VariantType.TimeSpan:
                    // The same Variant is returned, so a Float stays Float and is not widened.
                    return a;
                case VariantType.String:
                    // Text becomes a Double. " 12 " parses to 12, because leading and trailing
                    // white space is allowed.
                    return new Variant(a.ParseDouble());
                default:
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a });
            }
        }

        /// <summary>
        /// Invariant-culture parse. Unrecognised text throws FormatException.
        /// </summary>
        private DateTime ParseDate()
        {
            // Convert.ToDateTime with the invariant culture accepts the invariant patterns and ISO
            // 8601 text. A time-only string gets today's date.
            return Convert.ToDateTime(Str, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Numeric text is tried first, so "0" is false and "2.5" is true. Otherwise "True" or
        /// "False" is matched ignoring case; anything else throws FormatException.
        /// </summary>
        private bool ParseBoolean()
        {
            // NumberStyles.Any also allows currency symbols, thousands separators and parentheses,
            // so "(1)" parses as -1 and counts as true.
            if (double.TryParse(Str, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                // Zero text such as "0", "0.0" or "-0" is false. NaN is not zero, so "NaN" is
                // true.
                return value != 0;
            }

            // Reached only when the text is not numeric. Boolean parsing then accepts "True" or
            // "False" and throws FormatException for anything else, including empty text.
            return Convert.ToBoolean(Str, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Accepts forms such as "1.02:03:04" for days, hours, minutes and seconds, or "00:30" for
        /// thirty minutes. Bad text throws FormatException, and out-of-range parts throw
        /// OverflowException.
        /// </summary>
        private TimeSpan ParseTimeSpan()
        {
            // Uses the current culture, unlike the other parse helpers.
            return TimeSpan.Parse(Str);
        }

        private double ParseDouble()
        {
            return Convert.ToDouble(Str, CultureInfo.InvariantCulture);
        }

        private double ParseFloat()
        {
            return ToDouble(Convert.ToSingle(Str, CultureInfo.InvariantCulture));
        }

        private decimal ParseDecimal()
        {
            // Convert.ToDecimal uses NumberStyles.Number, which allows a sign, a decimal point and
            // thousands separators but no exponent.
            return Convert.ToDecimal(Str, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Numeric kinds combine into the wider numeric kind. A string paired with a number is
        /// parsed, so "2" + 3 gives Double 5. A string paired with Null, another string, a time
        /// span or an object is concatenated instead. Null + Null gives Int32 0.
        /// </summary>
        public static Variant operator +(Variant a, Variant b)
        {
            // One row per left kind and one column per right kind. Object and Array have no row,
            // and the Null row breaks out, so those cases reach the throw after the switch.
            switch (a.Type)
            {
                case VariantType.Null:
                    // Null acts as zero, so Null + x is x converted to its arithmetic kind.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Null + Null gives the shared Int32 zero, not Null.
                            return Zero;
                        case VariantType.Bool:
                            // The result is Int64 even when b is Bool, so Null + true gives Int64
                            // -1.
                            return new Variant(b.Int64);
                        case VariantType.Enum:
                            // The enum loses its type and becomes an Int64.
                            return new Variant(b.EnumValue);
                        case VariantType.Int32:
                        case VariantType.Int64:
                        case VariantType.UInt64:
                        case VariantType.Float:
                        case VariantType.Double:
                        case VariantType.Decimal:
                        case VariantType.TimeSpan:
                            // b is returned as is, keeping its kind.
                            return b;
                        case VariantType.String:
                            // The string is parsed, so Null + "abc" throws FormatException.
                            return new Variant(b.ParseDouble());
                    }
                    // Date, Object and Array on the right have no case above and fall through to
                    // the throw after the outer switch.
                    break;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // Bool, Int32 and Int64 all add as long, so every integer sum is Int64.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Int32 5 + Null gives Int64 5, not Int32.
                            return new Variant(a.Int64);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // 2 + 3 gives Int64 5 even for two Int32 operands, and true + 1 gives
                            // 0 because true is -1. Overflow wraps when the build is unchecked.
                            return new Variant(a.Int64 + b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Int64 + b.EnumValue);
                        case VariantType.UInt64:
                            // Mixing signed and unsigned 64-bit values goes through double to
                            // avoid sign and range loss. Beyond 2^53 the result is no longer
                            // exact.
                            return new Variant((double)a.Int64 + (double)b.UInt64);
                        case VariantType.Double:
                            // The long is widened to double, so the result is Double.
                            return new Variant(a.Int64 + b.Double);
                        case VariantType.Float:
                            return new Variant(a.Int64 + ToDouble(b.Float));
                        case VariantType.Decimal:
                            // A long plus a decimal stays decimal and is exact.
                            return new Variant(a.Int64 + b.Decimal);
                        case VariantType.String:
                            // Text is always parsed here, never concatenated: 2 + "3" gives Double
                            // 5.
                            return new Variant(a.Int64 + b.ParseDouble());
                        default:
                            // TimeSpan, Date, Object and Array cannot be added to integers.
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Enum:
                    // An Enum on the left uses its widened value, with the same result kinds as
                    // the integer row.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant(a.EnumValue);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.EnumValue + b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.EnumValue + b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant((double)a.EnumValue + (double)b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.EnumValue + b.Double);
                        case VariantType.Float:
                            return new Variant(a.EnumValue + ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.EnumValue + b.Decimal);
                        case VariantType.String:
                            return new Variant(a.EnumValue + b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.UInt64:
                    // UInt64 stays unsigned only with Null or another UInt64. Mixing it with
                    // signed kinds goes through double.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant(a.UInt64);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Both sides are widened to double, so UInt64 3 + Int32 -5 gives
                            // Double -2 and does not wrap.
                            return new Variant((double)a.UInt64 + (double)b.Int64);
                        case VariantType.Enum:
                            return new Variant((double)a.UInt64 + (double)b.EnumValue);
                        case VariantType.UInt64:
                            // Unsigned addition wraps on overflow when the build is unchecked.
                            return new Variant(a.UInt64 + b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.UInt64 + b.Double);
                        case VariantType.Float:
                            return new Variant(a.UInt64 + ToDouble(b.Float));
                        case VariantType.Decimal:
                            // Every ulong converts exactly to decimal, so this sum is exact until
                            // decimal overflows, which throws OverflowException.
                            return new Variant(a.UInt64 + b.Decimal);
                        case VariantType.String:
                            return new Variant(a.UInt64 + b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Double:
                    // Double on the left produces a Double, except against Decimal.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Null adds nothing; the same Double is returned.
                            return a;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.Double + b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Double + b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Double + b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.Double + b.Double);
                        case VariantType.Float:
                            return new Variant(a.Double + ToDouble(b.Float));
                        case VariantType.Decimal:
                            // The double is converted to decimal first. NaN, infinity or a
                            // magnitude beyond decimal's range throws OverflowException.
                            return new Variant((decimal)a.Double + b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Double + b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Float:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Returned unchanged, so the result stays Float.
                            return a;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(ToDouble(a.Float) + b.Int64);
                        case VariantType.Enum:
                            return new Variant(ToDouble(a.Float) + b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(ToDouble(a.Float) + b.UInt64);
                        case VariantType.Double:
                            return new Variant(ToDouble(a.Float) + b.Double);
                        case VariantType.Float:
                            return new Variant(ToDouble(a.Float) + ToDouble(b.Float));
                        case VariantType.Decimal:
                            // ToDecimal can throw OverflowException for NaN, infinities and very
                            // large floats.
                            return new Variant(ToDecimal(a.Float) + b.Decimal);
                        case VariantType.String:
                            // The text is parsed at float precision to match the left side.
                            return new Variant(ToDouble(a.Float) + b.ParseFloat());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Decimal:
                    // Decimal on the left keeps decimal arithmetic, and decimal overflow throws
                    // OverflowException whether or not the build is checked.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return a;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.Decimal + b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Decimal + b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Decimal + b.UInt64);
                        case VariantType.Double:
                            // Converting the double throws OverflowException for NaN, infinities
                            // and values beyond decimal's range.
                            return new Variant(a.Decimal + (decimal)b.Double);
                        case VariantType.Float:
                            return new Variant(a.Decimal + ToDecimal(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.Decimal + b.Decimal);
                        case VariantType.String:
                            // Exponent text such as "1e3" throws FormatException here.
                            return new Variant(a.Decimal + b.ParseDecimal());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.TimeSpan:
                    // TimeSpan adds only Null or another TimeSpan. TimeSpan + Date throws although
                    // Date + TimeSpan works, and TimeSpan + text throws although text + TimeSpan
                    // concatenates.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return a;
                        case VariantType.TimeSpan:
                            // Throws OverflowException when the sum leaves the TimeSpan range.
                            return new Variant(a.TimeSpan + b.TimeSpan);
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Date:
                    // Date accepts a TimeSpan, another Date or text on the right; Date + Null and
                    // Date + number throw.
                    switch (b.Type)
                    {
                        case VariantType.TimeSpan:
                            // Adding a time span to a date moves the date. Ticks outside the
                            // DateTime range throw ArgumentOutOfRangeException.
                            return new Variant(a.Date + b.TimeSpan);
                        case VariantType.Date:
                            // Two dates concatenate their current-culture text and are not added.
                            return new Variant(a.ToString() + b.ToString());
                        case VariantType.String:
                            // The date is formatted without a time part when it falls on midnight.
                            return new Variant(DateToString(a) + b.Str);
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.String:
                    // Text paired with a number is parsed and added; text paired with anything
                    // else is concatenated.
                    switch (b.Type)
                    {
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // "2" + 3 gives Double 5, and "2" + true gives Double 1.
                            return new Variant(a.ParseDouble() + b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.ParseDouble() + b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.ParseDouble() + b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.ParseDouble() + b.Double);
                        case VariantType.Float:
                            // Both sides are brought to float precision before adding, and the sum
                            // is a Double.
                            return new Variant(a.ParseFloat() + ToDouble(b.Float));
                        case VariantType.Decimal:
                            // Exponent text throws FormatException in this decimal branch.
                            return new Variant(a.ParseDecimal() + b.Decimal);
                        case VariantType.Date:
                            // The date is formatted with DateToString in the current culture, so a
                            // midnight value appends only its short date.
                            return new Variant(a.Str + DateToString(b));
                        default:
                            // Covers String, Null, TimeSpan, Object and Enum-free leftovers. Null
                            // prints as an empty string, so "a" + Null gives "a".
                            return new Variant(a.Str + b.ToString());
                    }
            }
            // Reached from the Null row's break, and for Object or Array on the left, which the
            // outer switch does not list.
            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
        }

        /// <summary>
        /// Formats a midnight date with the short date pattern and any other date with the full
        /// general form. Values other than Date use the plain culture-aware ToString. A null
        /// culture means the current culture.
        /// </summary>
        public static string DateToString(Variant variant, CultureInfo culture = null)
        {
            // Resolved at call time, so omitting the culture follows the calling thread.
            if (culture == null) culture = CultureInfo.CurrentCulture;
            // Other kinds go to ToString(provider), so Null gives the empty string and Array
            // throws.
            if (variant.Type != VariantType.Date) return variant.ToString(culture);

            // Any nonzero time of day, even a single tick, keeps the full date and time text.
            if (variant.Date.TimeOfDay.Ticks != 0) return variant.ToString(culture);

            // The "d" specifier uses the culture's short date pattern.
            return variant.ToString("d", culture);
        }

        /// <summary>
        /// Shortcut for adding an integer constant without wrapping it in a Variant first. A Null
        /// left side yields b as Int64.
        /// </summary>
        public static Variant operator +(Variant a, long b)
        {
            // Gives the same result kinds as adding an Int64 Variant, without building one.
            switch (a.Type)
            {
                case VariantType.Null:
                    // Null + b returns b as Int64.
                    return new Variant(b);
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // Wraps on overflow when the build is unchecked.
                    return new Variant(a.Int64 + b);
                case VariantType.Enum:
                    return new Variant(a.EnumValue + b);
                case VariantType.UInt64:
                    // Mixed signed and unsigned values go through double, as in the Variant
                    // overload.
                    return new Variant((double)a.UInt64 + (double)b);
                case VariantType.Double:
                    return new Variant(a.Double + b);
                case VariantType.Float:
                    return new Variant(ToDouble(a.Float) + b);
                case VariantType.Decimal:
                    return new Variant(a.Decimal + b);
                case VariantType.String:
                    // The text is parsed and the sum is a Double.
                    return new Variant(a.ParseDouble() + b);
                default:
                    // TimeSpan, Date, Object and Array throw. The long is reported as an Int64
                    // operand.
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, new Variant(b) });
            }
        }

        /// <summary>
        /// Mirrors addition with the same kind rules. Null - x negates x. Date - Date gives the
        /// TimeSpan between them, and Date - TimeSpan gives a Date. Strings are always parsed here,
        /// never concatenated.
        /// </summary>
        public static Variant operator -(Variant a, Variant b)
        {
            // The same row and column layout as addition. The Null row breaks out for Date, Object
            // and Array on the right.
            switch (a.Type)
            {
                case VariantType.Null:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return Zero;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Null - true gives Int64 1, since true is stored as -1.
                            return new Variant(-b.Int64);
                        case VariantType.Enum:
                            return new Variant(-b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(-(double)b.UInt64);
                        case VariantType.Double:
                            return new Variant(-b.Double);
                        case VariantType.Float:
                            return new Variant(-ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(-b.Decimal);
                        case VariantType.TimeSpan:
                            // Null - TimeSpan negates the span, while Null - Date has no case and
                            // throws.
                            return new Variant(-b.TimeSpan);
                        case VariantType.String:
                            return new Variant(-b.ParseDouble());
                    }
                    break;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // The result is Int64 even when the operand is Int32.
                            return new Variant(a.Int64);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // 5 - true gives Int64 6. Overflow wraps when the build is unchecked.
                            return new Variant(a.Int64 - b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Int64 - b.EnumValue);
                        case VariantType.UInt64:
                            // The result is a double because the unsigned value may exceed the
                            // long range.
                            return new Variant(a.Int64 - (double)b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.Int64 - b.Double);
                        case VariantType.Float:
                            return new Variant(a.Int64 - ToDouble(b.Float));
                        case VariantType.Decimal:
                            // A long minus a decimal is computed in decimal.
                            return new Variant(a.Int64 - b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Int64 - b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Enum:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant(a.EnumValue);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.EnumValue - b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.EnumValue - b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant((double)a.EnumValue - (double)b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.EnumValue - b.Double);
                        case VariantType.Float:
                            return new Variant(a.EnumValue - ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.EnumValue - b.Decimal);
                        case VariantType.String:
                            return new Variant(a.EnumValue - b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.UInt64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant(a.UInt64);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Both sides go to double, so UInt64 2 - Int32 5 gives Double -3.
                            return new Variant((double)a.UInt64 - (double)b.Int64);
                        case VariantType.Enum:
                            return new Variant((double)a.UInt64 - (double)b.EnumValue);
                        case VariantType.UInt64:
                            // Unsigned subtraction wraps below zero when the build is unchecked.
                            // For example, 1 - 2 gives 18446744073709551615.
                            return new Variant(a.UInt64 - b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.UInt64 - b.Double);
                        case VariantType.Float:
                            return new Variant(a.UInt64 - ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.UInt64 - b.Decimal);
                        case VariantType.String:
                            return new Variant(a.UInt64 - b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Double:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return a;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.Double - b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Double - b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Double - b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.Double - b.Double);
                        case VariantType.Float:
                            return new Variant(a.Double - ToDouble(b.Float));
                        case VariantType.Decimal:
                            // The double converts to decimal first and throws OverflowException
                            // for NaN or infinities.
                            return new Variant((decimal)a.Double - b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Double - b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Float:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return a;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(ToDouble(a.Float) - b.Int64);
                        case VariantType.Enum:
                            return new Variant(ToDouble(a.Float) - b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(ToDouble(a.Float) - b.UInt64);
                        case VariantType.Double:
                            return new Variant(ToDouble(a.Float) - b.Double);
                        case VariantType.Float:
                            return new Variant(ToDouble(a.Float) - ToDouble(b.Float));
                        case VariantType.Decimal:
                            // ToDecimal can throw OverflowException for NaN, infinities or very
                            // large floats.
                            return new Variant(ToDecimal(a.Float) - b.Decimal);
                        case VariantType.String:
                            // The text is parsed at float precision before subtracting.
                            return new Variant(ToDouble(a.Float) - b.ParseFloat());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Decimal:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return a;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.Decimal - b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Decimal - b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Decimal - b.UInt64);
                        case VariantType.Double:
                            // Converting the double throws OverflowException outside decimal's
                            // range.
                            return new Variant(a.Decimal - (decimal)b.Double);
                        case VariantType.Float:
                            return new Variant(a.Decimal - ToDecimal(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.Decimal - b.Decimal);
                        case VariantType.String:
                            // Exponent text throws FormatException in this decimal branch.
                            return new Variant(a.Decimal - b.ParseDecimal());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.TimeSpan:
                    // TimeSpan subtracts Null, another TimeSpan or text; numbers throw.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return a;
                        case VariantType.TimeSpan:
                            // Throws OverflowException when the difference leaves the TimeSpan
                            // range.
                            return new Variant(a.TimeSpan - b.TimeSpan);
                        case VariantType.String:
                            // The text is parsed with the current culture, so subtracting "00:30"
                            // removes thirty minutes.
                            return new Variant(a.TimeSpan - b.ParseTimeSpan());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Date:
                    // Date subtracts Null, a TimeSpan or another Date. Text and numbers throw
                    // here, although CompareTo parses text against a Date.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return a;
                        case VariantType.TimeSpan:
                            // The result is a Date. Going below DateTime.MinValue throws
                            // ArgumentOutOfRangeException.
                            return new Variant(a.Date - b.TimeSpan);
                        case VariantType.Date:
                            // Date - Date gives a TimeSpan of the tick difference, which is
                            // negative when b is later.
                            return new Variant(a.Date - b.Date);
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.String:
                    // Text on the left is always parsed; subtraction never gives a text result.
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // String minus Null still parses the text, so unparsable text throws
                            // FormatException.
                            return new Variant(a.ParseDouble());
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.ParseDouble() - b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.ParseDouble() - b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.ParseDouble() - b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.ParseDouble() - b.Double);
                        case VariantType.Float:
                            return new Variant(a.ParseFloat() - ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.ParseDecimal() - b.Decimal);
                        case VariantType.String:
                            // Both texts are parsed: "5" - "2" gives Double 3.
                            return new Variant(a.ParseDouble() - b.ParseDouble());
                        default:
                            // Text minus a Date, TimeSpan, Object or Array throws.
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
            }
            // Reached from the Null row's break, and for Object or Array on the left, which the
            // outer switch does not list.
            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
        }

        /// <summary>
        /// Multiplying by Null gives Int32 0 for any numeric kind. With a string, the text is still
        /// parsed, so invalid text throws FormatException and "NaN" gives NaN.
        /// </summary>
        public static Variant operator *(Variant a, Variant b)
        {
            // Null with a numeric partner gives Int32 0 on either side, while text with Null is
            // still parsed and gives a Double. Otherwise the rows follow the same result kinds as
            // addition.
            switch (a.Type)
            {
                case VariantType.Null:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                        case VariantType.UInt64:
                        case VariantType.Enum:
                        case VariantType.Float:
                        case VariantType.Double:
                        case VariantType.Decimal:
                            // Int32 0 whatever b is, so Null * Double NaN is 0, not NaN.
                            return Zero;
                        case VariantType.String:
                            return new Variant(0 * b.ParseDouble());
                    }
                    // TimeSpan, Date, Object and Array on the right fall through to the final
                    // throw.
                    break;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Int32 0 even when a is Int64.
                            return Zero;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Long multiplication wraps on overflow when the build is unchecked.
                            return new Variant(a.Int64 * b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Int64 * b.EnumValue);
                        case VariantType.UInt64:
                            // Mixed signed and unsigned operands multiply as doubles.
                            return new Variant((double)a.Int64 * (double)b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.Int64 * b.Double);
                        case VariantType.Float:
                            return new Variant(a.Int64 * ToDouble(b.Float));
                        case VariantType.Decimal:
                            // The long converts to decimal, and decimal overflow throws
                            // OverflowException.
                            return new Variant(a.Int64 * b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Int64 * b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Enum:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return Zero;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.EnumValue * b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.EnumValue * b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant((double)a.EnumValue * (double)b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.EnumValue * b.Double);
                        case VariantType.Float:
                            return new Variant(a.EnumValue * ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.EnumValue * b.Decimal);
                        case VariantType.String:
                            return new Variant(a.EnumValue * b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.UInt64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return Zero;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant((double)a.UInt64 * (double)b.Int64);
                        case VariantType.Enum:
                            return new Variant((double)a.UInt64 * (double)b.EnumValue);
                        case VariantType.UInt64:
                            // Unsigned multiplication wraps on overflow when the build is
                            // unchecked.
                            return new Variant(a.UInt64 * b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.UInt64 * b.Double);
                        case VariantType.Float:
                            return new Variant(a.UInt64 * ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.UInt64 * b.Decimal);
                        case VariantType.String:
                            return new Variant(a.UInt64 * b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Double:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Int32 0, even when a is NaN or infinity.
                            return Zero;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.Double * b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Double * b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Double * b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.Double * b.Double);
                        case VariantType.Float:
                            return new Variant(a.Double * ToDouble(b.Float));
                        case VariantType.Decimal:
                            // The double converts to decimal and throws OverflowException for NaN
                            // or infinities.
                            return new Variant((decimal)a.Double * b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Double * b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Float:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return Zero;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(ToDouble(a.Float) * b.Int64);
                        case VariantType.Enum:
                            return new Variant(ToDouble(a.Float) * b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(ToDouble(a.Float) * b.UInt64);
                        case VariantType.Double:
                            return new Variant(ToDouble(a.Float) * b.Double);
                        case VariantType.Float:
                            return new Variant(ToDouble(a.Float) * ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(ToDecimal(a.Float) * b.Decimal);
                        case VariantType.String:
                            return new Variant(ToDouble(a.Float) * b.ParseFloat());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Decimal:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // The result becomes Int32 0, not Decimal 0.
                            return Zero;
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Decimal multiplication throws OverflowException when the product
                            // leaves decimal's range.
                            return new Variant(a.Decimal * b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Decimal * b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Decimal * b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.Decimal * (decimal)b.Double);
                        case VariantType.Float:
                            return new Variant(a.Decimal * ToDecimal(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.Decimal * b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Decimal * b.ParseDecimal());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.String:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // String * Null gives Double 0, or NaN for the text "NaN", while Int32
                            // * Null gives Int32 0.
                            return new Variant(a.ParseDouble() * 0d);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.ParseDouble() * b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.ParseDouble() * b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.ParseDouble() * b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.ParseDouble() * b.Double);
                        case VariantType.Float:
                            return new Variant(a.ParseFloat() * ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.ParseDecimal() * b.Decimal);
                        case VariantType.String:
                            // Both texts are parsed: "2" * "3" gives Double 6.
                            return new Variant(a.ParseDouble() * b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                default:
                    // TimeSpan, Date, Object and Array on the left cannot be multiplied.
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
            }
            // Reached only from the Null row's break.
            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
        }

        /// <summary>
        /// Integer kinds are divided as doubles, so 1 / 2 gives 0.5. A double divisor of zero
        /// yields infinity or NaN. A decimal divisor of zero throws DivideByZeroException. Null
        /// acts as zero on either side.
        /// </summary>
        public static Variant operator /(Variant a, Variant b)
        {
            // The outer switch has no TimeSpan, Date, Object or Array row, so those left operands
            // reach the final throw.
            switch (a.Type)
            {
                case VariantType.Null:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // 0/0 gives NaN.
                            return new Variant(0.0 / 0.0);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // 0.0 is divided by the long, so Null / true gives -0.0 and Null /
                            // Int32 0 gives NaN.
                            return new Variant((0.0) / (b.Int64));
                        case VariantType.Enum:
                            return new Variant((0.0) / (b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant((0.0) / (b.UInt64));
                        case VariantType.Double:
                            return new Variant((0.0) / (b.Double));
                        case VariantType.Float:
                            return new Variant((0.0) / (ToDouble(b.Float)));
                        case VariantType.Decimal:
                            // Decimal zero divided by decimal zero throws DivideByZeroException
                            // and does not give NaN.
                            return new Variant((decimal.Zero) / (b.Decimal));
                        case VariantType.String:
                            // A Null dividend with a string divisor gives 0 * parsed value, not a
                            // quotient. "0" therefore gives 0 and not NaN.
                            return new Variant(b.ParseDouble() * 0);
                    }
                    // TimeSpan, Date, Object and Array on the right fall through to the final
                    // throw.
                    break;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Dividing by Null divides by 0.0, so 5 / Null gives positive
                            // infinity.
                            return new Variant((a.Int64) / 0.0);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Both sides widen to double, so 7 / 2 gives Double 3.5, and 1 / 0
                            // gives infinity instead of throwing.
                            return new Variant(((double)a.Int64) / ((double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(((double)a.Int64) / ((double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(((double)a.Int64) / ((double)b.UInt64));
                        case VariantType.Double:
                            return new Variant((a.Int64) / (b.Double));
                        case VariantType.Float:
                            // long divided by float is computed in single precision, so this
                            // branch returns a Float kind, not a Double.
                            return new Variant((a.Int64) / (b.Float));
                        case VariantType.Decimal:
                            // A long divided by a decimal is computed in decimal, and a zero
                            // decimal divisor throws DivideByZeroException.
                            return new Variant(a.Int64 / b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Int64 / b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Enum:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant((a.EnumValue) / 0.0);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(((double)a.EnumValue) / ((double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(((double)a.EnumValue) / ((double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(((double)a.EnumValue) / ((double)b.UInt64));
                        case VariantType.Double:
                            return new Variant((a.EnumValue) / (b.Double));
                        case VariantType.Float:
                            return new Variant((a.EnumValue) / (ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(a.EnumValue / b.Decimal);
                        case VariantType.String:
                            return new Variant(a.EnumValue / b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.UInt64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant((a.UInt64) / 0.0);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(((double)a.UInt64) / ((double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(((double)a.UInt64) / ((double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(((double)a.UInt64) / ((double)b.UInt64));
                        case VariantType.Double:
                            return new Variant((a.UInt64) / (b.Double));
                        case VariantType.Float:
                            return new Variant((a.UInt64) / (ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(a.UInt64 / b.Decimal);
                        case VariantType.String:
                            return new Variant(a.UInt64 / b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Double:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // A Double divided by Null gives infinity, or NaN when a is 0.
                            return new Variant((a.Double) / 0.0);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant((a.Double) / (b.Int64));
                        case VariantType.Enum:
                            return new Variant((a.Double) / (b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant((a.Double) / (b.UInt64));
                        case VariantType.Double:
                            return new Variant((a.Double) / (b.Double));
                        case VariantType.Float:
                            return new Variant((a.Double) / (ToDouble(b.Float)));
                        case VariantType.Decimal:
                            // The double converts to decimal first. NaN or infinities throw
                            // OverflowException, and a zero divisor throws DivideByZeroException.
                            return new Variant((decimal)a.Double / b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Double / b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Float:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant((ToDouble(a.Float)) / 0.0);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant((ToDouble(a.Float)) / (b.Int64));
                        case VariantType.Enum:
                            return new Variant((ToDouble(a.Float)) / (b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant((ToDouble(a.Float)) / (b.UInt64));
                        case VariantType.Double:
                            return new Variant((ToDouble(a.Float)) / (b.Double));
                        case VariantType.Float:
                            return new Variant((ToDouble(a.Float)) / (ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(ToDecimal(a.Float) / b.Decimal);
                        case VariantType.String:
                            // The text divisor is parsed at float precision.
                            return new Variant(ToDouble(a.Float) / b.ParseFloat());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Decimal:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // A decimal divided by Null throws DivideByZeroException.
                            return new Variant(a.Decimal / decimal.Zero);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Decimal division by a zero integer, or by false, throws
                            // DivideByZeroException.
                            return new Variant(a.Decimal / (decimal)b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Decimal / (decimal)b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Decimal / (decimal)b.UInt64);
                        case VariantType.Double:
                            // Converting the double throws OverflowException for NaN or
                            // infinities.
                            return new Variant(a.Decimal / (decimal)b.Double);
                        case VariantType.Float:
                            return new Variant(a.Decimal / ToDecimal(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.Decimal / b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Decimal / b.ParseDecimal());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.String:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // "5" / Null gives infinity, and "0" / Null gives NaN.
                            return new Variant((a.ParseDouble()) / 0.0);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant((a.ParseDouble()) / (b.Int64));
                        case VariantType.Enum:
                            return new Variant((a.ParseDouble()) / (b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant((a.ParseDouble()) / (b.UInt64));
                        case VariantType.Double:
                            return new Variant((a.ParseDouble()) / (b.Double));
                        case VariantType.Float:
                            return new Variant((a.ParseFloat()) / (ToDouble(b.Float)));
                        case VariantType.Decimal:
                            // Both sides use decimal parsing rules, so exponent text throws
                            // FormatException.
                            return new Variant(a.ParseDecimal() / b.Decimal);
                        case VariantType.String:
                            // "1" / "4" gives Double 0.25.
                            return new Variant(a.ParseDouble() / b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
            }
            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
        }

        /// <summary>
        /// Scalar divisor overload. Null divides to Int32 0 whatever b is. The decimal branch
        /// converts b, so NaN or an infinite b throws OverflowException.
        /// </summary>
        public static Variant operator /(Variant a, double b)
        {
            // Gives the same result kinds as dividing by a Double Variant, except that Null on the
            // left gives Int32 0 instead of 0.0 / b.
            switch (a.Type)
            {
                case VariantType.Null:
                    return Zero;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    return new Variant(a.Int64 / b);
                case VariantType.Enum:
                    return new Variant(a.EnumValue / b);
                case VariantType.UInt64:
                    return new Variant(a.UInt64 / b);
                case VariantType.Double:
                    return new Variant(a.Double / b);
                case VariantType.Float:
                    return new Variant(ToDouble(a.Float) / b);
                case VariantType.Decimal:
                    // A zero b throws DivideByZeroException in decimal, where the double branches
                    // give infinity or NaN.
                    return new Variant(a.Decimal / (decimal)b);
                case VariantType.String:
                    return new Variant(a.ParseDouble() / b);
                default:
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, new Variant(b) });
            }
        }

        /// <summary>
        /// Remainder keeps the kind rules of the other arithmetic operators, but a Null divisor
        /// always throws DivideByZeroException. Null as dividend gives Int32 0, except with a false
        /// divisor, which throws InvalidVariantOperationException.
        /// </summary>
        public static Variant operator %(Variant a, Variant b)
        {
            // The outer default catches TimeSpan, Date, Object and Array on the left.
            switch (a.Type)
            {
                case VariantType.Null:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                            // Only the bool divisor is checked for zero in this row; Null % Int32
                            // 0 still returns Int32 0.
                            if (b.Int64 != 0) return Zero;
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                        case VariantType.Int32:
                        case VariantType.Int64:
                        case VariantType.UInt64:
                        case VariantType.Enum:
                        case VariantType.Float:
                        case VariantType.Double:
                        case VariantType.Decimal:
                            return Zero;
                        case VariantType.String:
                            // Gives 0 * parsed value, as multiplication does: "NaN" gives NaN, and
                            // invalid text throws FormatException.
                            return new Variant(0 * b.ParseDouble());
                        default:
                            // TimeSpan, Date, Object and Array divisors throw.
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // Integer remainder by zero throws DivideByZeroException, while the
                            // double branches return NaN. The sign follows the dividend: -7 % 3
                            // gives -1.
                            return new Variant(a.Int64 % b.Int64);
                        case VariantType.Enum:
                            // An enum divisor with value 0 throws DivideByZeroException.
                            return new Variant(a.Int64 % b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant((double)a.Int64 % (double)b.UInt64);
                        case VariantType.Double:
                            // A double remainder keeps the dividend's sign: 7 % 2.5 gives 2, and 7
                            // % 0.0 gives NaN.
                            return new Variant(a.Int64 % b.Double);
                        case VariantType.Float:
                            return new Variant(a.Int64 % ToDouble(b.Float));
                        case VariantType.Decimal:
                            // A decimal remainder by zero throws DivideByZeroException.
                            return new Variant(a.Int64 % b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Int64 % b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Enum:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.EnumValue % b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.EnumValue % b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant((double)a.EnumValue % (double)b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.EnumValue % b.Double);
                        case VariantType.Float:
                            return new Variant(a.EnumValue % ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.EnumValue % b.Decimal);
                        case VariantType.String:
                            return new Variant(a.EnumValue % b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.UInt64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant((double)a.UInt64 % (double)b.Int64);
                        case VariantType.Enum:
                            return new Variant((double)a.UInt64 % (double)b.EnumValue);
                        case VariantType.UInt64:
                            // Unsigned remainder; a zero divisor throws DivideByZeroException.
                            return new Variant(a.UInt64 % b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.UInt64 % b.Double);
                        case VariantType.Float:
                            return new Variant(a.UInt64 % ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.UInt64 % b.Decimal);
                        case VariantType.String:
                            return new Variant(a.UInt64 % b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Double:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(a.Double % b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Double % b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Double % b.UInt64);
                        case VariantType.Double:
                            // 5.5 % 2.0 gives 1.5; NaN or a zero divisor gives NaN.
                            return new Variant(a.Double % b.Double);
                        case VariantType.Float:
                            return new Variant(a.Double % ToDouble(b.Float));
                        case VariantType.Decimal:
                            // Converting the double throws OverflowException for NaN or
                            // infinities.
                            return new Variant((decimal)a.Double % b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Double % b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Float:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(ToDouble(a.Float) % b.Int64);
                        case VariantType.Enum:
                            return new Variant(ToDouble(a.Float) % b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(ToDouble(a.Float) % b.UInt64);
                        case VariantType.Double:
                            return new Variant(ToDouble(a.Float) % b.Double);
                        case VariantType.Float:
                            return new Variant(ToDouble(a.Float) % ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(ToDecimal(a.Float) % b.Decimal);
                        case VariantType.String:
                            return new Variant(ToDouble(a.Float) % b.ParseFloat());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Decimal:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // A zero divisor throws DivideByZeroException.
                            return new Variant(a.Decimal % b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.Decimal % b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.Decimal % b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.Decimal % (decimal)b.Double);
                        case VariantType.Float:
                            return new Variant(a.Decimal % ToDecimal(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.Decimal % b.Decimal);
                        case VariantType.String:
                            return new Variant(a.Decimal % b.ParseDecimal());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.String:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            throw new DivideByZeroException();
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // "7" % 2 gives Double 1.
                            return new Variant(a.ParseDouble() % b.Int64);
                        case VariantType.Enum:
                            return new Variant(a.ParseDouble() % b.EnumValue);
                        case VariantType.UInt64:
                            return new Variant(a.ParseDouble() % b.UInt64);
                        case VariantType.Double:
                            return new Variant(a.ParseDouble() % b.Double);
                        case VariantType.Float:
                            return new Variant(a.ParseFloat() % ToDouble(b.Float));
                        case VariantType.Decimal:
                            return new Variant(a.ParseDecimal() % b.Decimal);
                        case VariantType.String:
                            return new Variant(a.ParseDouble() % b.ParseDouble());
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                default:
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
            }
        }

        /// <summary>
        /// Every result is a Double from Math.Pow, with these exceptions. A Null base gives Int32 0
        /// even for a zero exponent. A Null exponent gives 1 in the base's family: Int32 1, Double
        /// 1 or Decimal 1. A decimal base loses precision through double.
        /// </summary>
        public static Variant Pow(Variant a, Variant b)
        {
            // Every non-Null pair is computed with Math.Pow in double, so results above 2^53 are
            // approximate even for integer operands.
            switch (a.Type)
            {
                case VariantType.Null:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                        case VariantType.UInt64:
                        case VariantType.Enum:
                        case VariantType.Float:
                        case VariantType.Double:
                        case VariantType.Decimal:
                            // A Null base gives Int32 0 for every numeric exponent, including
                            // negative ones, where Math.Pow(0, -1) would give infinity.
                            return new Variant(0);
                        case VariantType.String:
                            // Gives 0 * parsed exponent, so invalid text throws and "NaN" gives
                            // NaN; the exponent is not otherwise used.
                            return new Variant(0 * b.ParseDouble());
                    }
                    // TimeSpan, Date, Object and Array exponents fall through to the final throw.
                    break;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Int32 1, even when the base is Int64.
                            return new Variant(1);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // 2 to the 10 gives Double 1024, and 2 to the -1 gives 0.5. As a base,
                            // true is -1, so true to the 3 gives -1.
                            return new Variant(Math.Pow((double)a.Int64, (double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(Math.Pow((double)a.Int64, (double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(Math.Pow((double)a.Int64, (double)b.UInt64));
                        case VariantType.Double:
                            return new Variant(Math.Pow((double)a.Int64, b.Double));
                        case VariantType.Float:
                            return new Variant(Math.Pow((double)a.Int64, ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(Math.Pow((double)a.Int64, (double)b.Decimal));
                        case VariantType.String:
                            return new Variant(Math.Pow((double)a.Int64, b.ParseDouble()));
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Enum:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant(1);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(Math.Pow((double)a.EnumValue, (double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(Math.Pow((double)a.EnumValue, (double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(Math.Pow((double)a.EnumValue, (double)b.UInt64));
                        case VariantType.Double:
                            return new Variant(Math.Pow((double)a.EnumValue, b.Double));
                        case VariantType.Float:
                            return new Variant(Math.Pow((double)a.EnumValue, ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(Math.Pow((double)a.EnumValue, (double)b.Decimal));
                        case VariantType.String:
                            return new Variant(Math.Pow((double)a.EnumValue, b.ParseDouble()));
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.UInt64:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant(1);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(Math.Pow((double)a.UInt64, (double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(Math.Pow((double)a.UInt64, (double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(Math.Pow((double)a.UInt64, (double)b.UInt64));
                        case VariantType.Double:
                            return new Variant(Math.Pow((double)a.UInt64, b.Double));
                        case VariantType.Float:
                            return new Variant(Math.Pow((double)a.UInt64, ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(Math.Pow((double)a.UInt64, (double)b.Decimal));
                        case VariantType.String:
                            return new Variant(Math.Pow((double)a.UInt64, b.ParseDouble()));
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Double:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Double 1, matching the Double base.
                            return new Variant(1d);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(Math.Pow(a.Double, (double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(Math.Pow(a.Double, (double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(Math.Pow(a.Double, (double)b.UInt64));
                        case VariantType.Double:
                            return new Variant(Math.Pow(a.Double, b.Double));
                        case VariantType.Float:
                            return new Variant(Math.Pow(a.Double, ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(Math.Pow(a.Double, (double)b.Decimal));
                        case VariantType.String:
                            return new Variant(Math.Pow(a.Double, b.ParseDouble()));
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Float:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            return new Variant(1d);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(Math.Pow(ToDouble(a.Float), (double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(Math.Pow(ToDouble(a.Float), (double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(Math.Pow(ToDouble(a.Float), (double)b.UInt64));
                        case VariantType.Double:
                            return new Variant(Math.Pow(ToDouble(a.Float), b.Double));
                        case VariantType.Float:
                            return new Variant(Math.Pow(ToDouble(a.Float), ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(Math.Pow(ToDouble(a.Float), (double)b.Decimal));
                        case VariantType.String:
                            // The text exponent is parsed at float precision.
                            return new Variant(Math.Pow(ToDouble(a.Float), b.ParseFloat()));
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.Decimal:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // Decimal 1 is returned without calling Math.Pow.
                            return new Variant(1M);
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            // The decimal base becomes a double, so the result is a Double and not
                            // a Decimal.
                            return new Variant(Math.Pow((double)a.Decimal, (double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(Math.Pow((double)a.Decimal, (double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(Math.Pow((double)a.Decimal, (double)b.UInt64));
                        case VariantType.Double:
                            return new Variant(Math.Pow((double)a.Decimal, b.Double));
                        case VariantType.Float:
                            return new Variant(Math.Pow((double)a.Decimal, ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(Math.Pow((double)a.Decimal, (double)b.Decimal));
                        case VariantType.String:
                            return new Variant(Math.Pow((double)a.Decimal, b.ParseDouble()));
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                case VariantType.String:
                    switch (b.Type)
                    {
                        case VariantType.Null:
                            // A string base with a Null exponent is still parsed, so invalid text
                            // throws before the result of 1 can be returned.
                            return new Variant(Math.Pow(a.ParseDouble(), 0d));
                        case VariantType.Bool:
                        case VariantType.Int32:
                        case VariantType.Int64:
                            return new Variant(Math.Pow(a.ParseDouble(), (double)b.Int64));
                        case VariantType.Enum:
                            return new Variant(Math.Pow(a.ParseDouble(), (double)b.EnumValue));
                        case VariantType.UInt64:
                            return new Variant(Math.Pow(a.ParseDouble(), (double)b.UInt64));
                        case VariantType.Double:
                            return new Variant(Math.Pow(a.ParseDouble(), b.Double));
                        case VariantType.Float:
                            return new Variant(Math.Pow(a.ParseFloat(), ToDouble(b.Float)));
                        case VariantType.Decimal:
                            return new Variant(Math.Pow(a.ParseDouble(), (double)b.Decimal));
                        case VariantType.String:
                            // "2" to the "3" gives Double 8.
                            return new Variant(Math.Pow(a.ParseDouble(), b.ParseDouble()));
                        default:
                            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
                    }
                default:
                    throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
            }
            // Reached only from the Null row's break.
            throw new InvalidVariantOperationException(evaluationErrorMessage, new StackFrame().GetMethod().Name, new System.Collections.Generic.List<Variant>() { a, b });
        }

        /// <summary>
        /// Two bools give a logical result. Any other mix is converted to long and combined
        /// bitwise, so true (-1) Xor 5 gives -6. Date, TimeSpan and Object operands throw
        /// InvalidCastException.
        /// </summary>
        public static Variant Xor(Variant a, Variant b)
        {
            if (a.Type == VariantType.Bool && b.Type == VariantType.Bool)
            {
                // The payloads can only be 0 or -1, so comparing them gives exclusive or, returned
                // as the shared False or True.
                return a.Int64 == b.Int64 ? False : True;
            }

            // Both operands go through the explicit long conversion: fractional numbers round half
            // to even, text truncates toward zero, and Null or Array becomes 0. The result is
            // Int64.
            return new Variant((long)a ^ (long)b);
        }

        /// <summary>
        /// Logical OR for two bools. Otherwise the operands are converted to long and combined
        /// bitwise: true (-1) Or 2 gives -1.
        /// </summary>
        public static Variant Or(Variant a, Variant b)
        {
            if (a.Type == VariantType.Bool && b.Type == VariantType.Bool)
            {
                // Or is false only when both payloads are 0.
                return a.Int64 == 0 && b.Int64 == 0 ? False : True;
            }

            // Null Or 5 gives Int64 5; a bool mixed with a number contributes 0 or -1.
            return new Variant((long)a | (long)b);
        }

        /// <summary>
        /// Logical AND for two bools. Otherwise the operands are converted to long and combined
        /// bitwise: true (-1) And 6 gives 6.
        /// </summary>
        public static Variant And(Variant a, Variant b)
        {
            if (a.Type == VariantType.Bool && b.Type == VariantType.Bool)
            {
                // And is true only when both payloads are nonzero.
                return a.Int64 == 0 || b.Int64 == 0 ? False : True;
            }

            // "3" And 1.5 gives Int64 2: the text truncates to 3, 1.5 rounds half to even to 2,
            // and 3 & 2 is 2.
            return new Variant((long)a & (long)b);
        }

        /// <summary>
        /// Truthiness. Numbers are true when nonzero, dates and time spans when not default, and
        /// objects when present. Null and Array are false.
        /// </summary>
        public static explicit operator bool(Variant v)
        {
            // Each kind has its own zero test; only text needs parsing.
            switch (v.Type)
            {
                case VariantType.Null:
                    return false;
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // Any nonzero payload is true, so true (-1) stays true.
                    return v.Int64 != 0;
                case VariantType.Enum:
                    return v.EnumValue != 0;
                case VariantType.UInt64:
                    return v.UInt64 != 0;
                case VariantType.Double:
                    // NaN is not equal to 0, so a NaN Double is true.
                    return v.Double != 0;
                case VariantType.Float:
                    return v.Float != 0;
                case VariantType.Decimal:
                    return v.Decimal != decimal.Zero;
                case VariantType.String:
                    // The text is trimmed only for the number and "false" tests. The final length
                    // test uses the untrimmed text, so " " counts as true.
                    string s = v.Str.Trim();
                    // IsNumber inspects only the start of the trimmed text; the full parse comes
                    // next.
                    if (IsNumber(s))
                    {
                        // Numeric-looking text is true when its value is nonzero: "0.0" is false,
                        // "1e3" is true. Text that only starts like a number, such as "1abc",
                        // fails TryParse and falls through to the checks below.
                        if (decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal xv))
                        {
                            return xv != (decimal)0;
                        }
                    }

                    // "false" in any letter case is false; any other non-empty text, such as "no",
                    // is true.
                    if (string.Equals(s, Boolean.FalseString, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    return v.Str.Length > 0;
                case VariantType.TimeSpan:
                    // TimeSpan.Zero is false; any other span, negative ones included, is true.
                    return v.TimeSpan != default(TimeSpan);
                case VariantType.Date:
                    // Only a date of zero ticks, DateTime.MinValue, is false.
                    return v.Date != default(DateTime);
                case VariantType.Object:
                    // An Object value always holds a non-null reference, so this is true for every
                    // Object value, DBNull included.
                    return v.Object != null;
                default:
                    // Array is the only kind left, and it converts to false.
                    return false;
            }
        }

        /// <summary>
        /// Looks only at the start of the text: an optional sign, an optional dot, then a required
        /// digit. The loop always returns on its first pass. "-.5" and "3x" pass; "", "+" and "."
        /// do not.
        /// </summary>
        private static bool IsNumber(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '+' || s[i] == '-')
                {
                    // A sign with nothing after it, such as "-", is not a number.
                    if (++i >= s.Length) return false;
                }

                if (s[i] == '.')
                {
                    // A dot at the end, as in "+.", is not a number.
                    if (++i >= s.Length) return false;
                }

                // Leading white space fails here, which is why the caller trims first.
                return s[i] >= '0' && s[i] <= '9';
            }

            // Only empty text reaches this line.
            return false;
        }

        /// <summary>
        /// Fractional kinds round half to even before narrowing: 2.5 gives 2, 3.5 gives 4. Null and
        /// Array give 0. Date, TimeSpan and Object throw InvalidCastException. Out-of-range values
        /// are cast without a range check.
        /// </summary>
        public static explicit operator int(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // Int64 values are narrowed without a range check: 4294967297 gives 1 when the
                    // build is unchecked.
                    return (int)v.Int64;
                case VariantType.Enum:
                    return (int)v.EnumValue;
                case VariantType.UInt64:
                    // Unsigned values go through double before rounding and narrowing.
                    return (int)Math.Round((double)v.UInt64);
                case VariantType.Double:
                    return (int)Math.Round(v.Double);
                case VariantType.Float:
                    return (int)Math.Round(ToDouble(v.Float));
                case VariantType.Decimal:
                    // The decimal-to-int cast throws OverflowException when the rounded value is
                    // outside the int range.
                    return (int)Math.Round(v.Decimal);
                case VariantType.String:
                    // Text is rounded here, so "2.7" gives 3, while the long conversion truncates
                    // it to 2.
                    return (int)Math.Round(v.ParseDouble());
                case VariantType.TimeSpan:
                case VariantType.Date:
                case VariantType.Object:
                    throw new InvalidCastException();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same rounding as the int conversion. Null and Array give 0. This operator is what Xor,
        /// Or and And use for non-bool operands.
        /// </summary>
        public static explicit operator long(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // Read straight from the slot, so true gives -1.
                    return v.Int64;
                case VariantType.Enum:
                    return v.EnumValue;
                case VariantType.UInt64:
                    // Unsigned values above 2^53 lose precision on the way through double.
                    return (long)Math.Round((double)v.UInt64);
                case VariantType.Double:
                    return (long)Math.Round(v.Double);
                case VariantType.Float:
                    return (long)Math.Round(ToDouble(v.Float));
                case VariantType.Decimal:
                    // The decimal-to-long cast throws OverflowException outside the long range.
                    return (long)Math.Round(v.Decimal);
                case VariantType.String:
                    // Parsed text is truncated toward zero with no rounding: "2.7" gives 2.
                    return (long)v.ParseDouble();
                case VariantType.TimeSpan:
                case VariantType.Date:
                case VariantType.Object:
                    throw new InvalidCastException();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Negative signed values are reinterpreted: -1 gives 18446744073709551615.
        /// </summary>
        public static explicit operator ulong(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    return (ulong)v.Int64;
                case VariantType.Enum:
                    return (ulong)v.EnumValue;
                case VariantType.UInt64:
                    return v.UInt64;
                case VariantType.Double:
                    return (ulong)Math.Round(v.Double);
                case VariantType.Float:
                    return (ulong)Math.Round(ToDouble(v.Float));
                case VariantType.Decimal:
                    // A decimal that rounds to a negative number makes the cast throw
                    // OverflowException.
                    return (ulong)Math.Round(v.Decimal);
                case VariantType.String:
                    // Text is truncated toward zero, not rounded.
                    return (ulong)v.ParseDouble();
                case VariantType.TimeSpan:
                case VariantType.Date:
                case VariantType.Object:
                    throw new InvalidCastException();
                default:
                    // Null and Array give 0.
                    return 0;
            }
        }

        /// <summary>
        /// No rounding is applied. Unparsable text throws FormatException. Null and Array give 0.
        /// </summary>
        public static explicit operator double(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // true converts to -1.0.
                    return v.Int64;
                case VariantType.Enum:
                    return v.EnumValue;
                case VariantType.UInt64:
                    return v.UInt64;
                case VariantType.Double:
                    return v.Double;
                case VariantType.Float:
                    return ToDouble(v.Float);
                case VariantType.Decimal:
                    return (double)v.Decimal;
                case VariantType.String:
                    // The same parse as ParseDouble, so "1e3" gives 1000.
                    return Convert.ToDouble(v.Str, CultureInfo.InvariantCulture);
                case VariantType.TimeSpan:
                case VariantType.Date:
                case VariantType.Object:
                    throw new InvalidCastException();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Double and decimal values narrow to single precision and may lose digits.
        /// </summary>
        public static explicit operator float(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // Converting a long to float rounds to 24 significant bits, so 16777217
                    // becomes 16777216.
                    return v.Int64;
                case VariantType.Enum:
                    return v.EnumValue;
                case VariantType.UInt64:
                    return v.UInt64;
                case VariantType.Double:
                    // Doubles beyond the float range become infinity.
                    return (float)v.Double;
                case VariantType.Float:
                    return v.Float;
                case VariantType.Decimal:
                    return (float)v.Decimal;
                case VariantType.String:
                    // Parsed directly at single precision in the invariant culture.
                    return Convert.ToSingle(v.Str, CultureInfo.InvariantCulture);
                case VariantType.TimeSpan:
                case VariantType.Date:
                case VariantType.Object:
                    throw new InvalidCastException();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Doubles outside decimal's range, NaN or infinity throw OverflowException. Floats go
        /// through ToDecimal to keep their short decimal form.
        /// </summary>
        public static explicit operator decimal(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.Bool:
                case VariantType.Int32:
                case VariantType.Int64:
                    // true converts to -1.
                    return v.Int64;
                case VariantType.Enum:
                    return v.EnumValue;
                case VariantType.UInt64:
                    return v.UInt64;
                case VariantType.Double:
                    return (decimal)v.Double;
                case VariantType.Float:
                    return ToDecimal(v.Float);
                case VariantType.Decimal:
                    return v.Decimal;
                case VariantType.String:
                    // NumberStyles.Number again, so exponent text throws FormatException.
                    return Convert.ToDecimal(v.Str, CultureInfo.InvariantCulture);
                case VariantType.TimeSpan:
                case VariantType.Date:
                case VariantType.Object:
                    throw new InvalidCastException();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses the current culture, not the invariant one used by the parse helpers.
        /// </summary>
        public static explicit operator string(Variant v)
        {
            // Null gives the empty string, and Array throws ArgumentOutOfRangeException through
            // ToString.
            return v.ToString();
        }

        /// <summary>
        /// Only Date and String convert. Every other kind, including Null, throws
        /// InvalidCastException.
        /// </summary>
        public static explicit operator DateTime(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.Date:
                    return v.Date;
                case VariantType.String:
                    // Parsed in the invariant culture, not the current one.
                    return v.ParseDate();
            }

            throw new InvalidCastException();
        }

        /// <summary>
        /// Only TimeSpan and String convert. The text is parsed with the current culture.
        /// </summary>
        public static explicit operator TimeSpan(Variant v)
        {
            switch (v.Type)
            {
                case VariantType.TimeSpan:
                    return v.TimeSpan;
                case VariantType.String:
                    return v.ParseTimeSpan();
            }

            throw new InvalidCastException();
        }

        /// <summary>
        /// Shared marker objects that tag the payload kinds. Because a marker occupies the
        /// reference slot, it is what makes Type return a payload kind and not String, Enum or
        /// Object.
        /// </summary>
        private sealed class VariantTypeClass
        {
            /// <summary>
            /// One instance per kind. The Variant constructors store these references in the
            /// reference slot, and Type reads the kind back from them.
            /// </summary>
            public static VariantTypeClass Null = new VariantTypeClass(VariantType.Null);
            public static VariantTypeClass Bool = new VariantTypeClass(VariantType.Bool);
            public static VariantTypeClass Int32 = new VariantTypeClass(VariantType.Int32);
            public static VariantTypeClass Int64 = new VariantTypeClass(VariantType.Int64);
            public static VariantTypeClass UInt64 = new VariantTypeClass(VariantType.UInt64);
            public static VariantTypeClass Enum = new VariantTypeClass(VariantType.Enum);
            public static VariantTypeClass Float = new VariantTypeClass(VariantType.Float);
            public static VariantTypeClass Double = new VariantTypeClass(VariantType.Double);
            public static VariantTypeClass Decimal = new VariantTypeClass(VariantType.Decimal);
            public static VariantTypeClass TimeSpan = new VariantTypeClass(VariantType.TimeSpan);
            public static VariantTypeClass Date = new VariantTypeClass(VariantType.Date);
            public static VariantTypeClass Object = new VariantTypeClass(VariantType.Object);
            public static VariantTypeClass String = new VariantTypeClass(VariantType.String);

            /// <summary>
            /// Private, so the static fields are the only instances.
            /// </summary>
            private VariantTypeClass(VariantType type)
            {
                Type = type;
            }

            /// <summary>
            /// Set once, by the constructor.
            /// </summary>
            internal VariantType Type { get; private set; }

            /// <summary>
            /// Markers compare by kind, so equality does not depend on reference identity.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is VariantTypeClass t && t.Type == Type;
            }

            public override int GetHashCode()
            {
                // The kind's numeric value, consistent with Equals, which compares kinds.
                return (int)Type;
            }

            public override string ToString()
            {
                return Type.ToString();
            }

            public static bool operator ==(VariantTypeClass a, VariantTypeClass b)
            {
                // Covers two nulls, and the usual case where both sides are the same shared
                // instance.
                if (ReferenceEquals(a, b))
                {
                    return true;
                }

                if (a is null || b is null)
                {
                    return false;
                }

                return a.Type == b.Type;
            }

            public static bool operator !=(VariantTypeClass a, VariantTypeClass b)
            {
                // Mirrors ==: the same reference is never different, and exactly one null is
                // always different.
                if (ReferenceEquals(a, b))
                {
                    return false;
                }

                if (a is null || b is null)
                {
                    return true;
                }

                return a.Type != b.Type;
            }

            /// <summary>
            /// Array has no marker, because arrays keep their own object in the reference slot;
            /// asking for one throws InvalidCastException.
            /// </summary>
            public static explicit operator VariantTypeClass(VariantType type)
            {
                switch (type)
                {
                    case VariantType.Null:
                        return Null;
                    case VariantType.Bool:
                        return Bool;
                    case VariantType.Int32:
                        return Int32;
                    case VariantType.Int64:
                        return Int64;
                    case VariantType.UInt64:
                        return UInt64;
                    case VariantType.Enum:
                        return Enum;
                    case VariantType.Float:
                        return Float;
                    case VariantType.Double:
                        return Double;
                    case VariantType.Decimal:
                        return Decimal;
                    case VariantType.TimeSpan:
                        return TimeSpan;
                    case VariantType.Date:
                        return Date;
                    case VariantType.String:
                        return String;
                    case VariantType.Object:
                        return Object;
                    default:
                        // VariantType.Array and any undefined value throw.
                        throw new InvalidCastException();
                }
            }
        }
    }
}
