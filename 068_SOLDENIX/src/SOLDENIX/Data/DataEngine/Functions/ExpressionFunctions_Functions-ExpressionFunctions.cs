/*
 * Adapts string and random-number routines to the expression evaluator's Variant calling
 * convention. Each wrapper casts its Variant arguments to string, int, float or an enum, calls the
 * matching routine on Strings or VBMath, and wraps the result back in a Variant. Overloads that
 * take an array require at least three items and use the exact array length to decide which
 * trailing arguments get defaults. The nested helper classes map aggregates and reflected fields
 * and methods to name/value pairs, filter methods by name, and invoke either a static method by
 * name or a factory that takes no arguments. Their state lives in public fields, which must be
 * assigned before their methods run.
 */
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Data.DataEngine.Functions
{
    internal partial class ExpressionFunctions
    {
        private static partial class StringFunctions
        {
            /// <summary>
            /// Reads the string, start and length from the first three items and ignores any
            /// further items, so the position and length rules are those of Strings.Mid.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Mid(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                // The count check runs before any index is read, so a short array throws
                // ArgumentException instead of IndexOutOfRangeException.
                if (v.Length < 3) { throw new System.ArgumentException("Wrong arguments count"); }
                var str = (string)v[0];
                var start = (int)v[1];
                var length = (int)v[2];
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Mid(str, start, length));
            }

            /// <summary>
            /// Accepts three to six items, and the array length picks the defaults. With three
            /// items the call gets start 1, count -1 and Binary. A fourth item supplies the start,
            /// a fifth the count, and a sixth the compare method. For example, ["a-b-c", "-", "+",
            /// 3] becomes Replace("a-b-c", "-", "+", 3, -1, Binary).
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Replace(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3) { throw new System.ArgumentException("Wrong arguments count"); }
                var str = (string)v[0];
                var find = (string)v[1];
                var replace = (string)v[2];
                if (v.Length == 3) { return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(str, find, replace, 1, -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary)); }
                var start = (int)v[3];
                if (v.Length == 4) { return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(str, find, replace, start, -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary)); }
                var count = (int)v[4];
                if (v.Length == 5) { return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(str, find, replace, start, count, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary)); }
                // Items past the sixth are ignored. The value from ToObject is unboxed to
                // CompareMethod, so a boxed value whose type is neither CompareMethod nor its
                // underlying type throws InvalidCastException.
                var cm = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)(object)v[5].ToObject();

                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(str, find, replace, start, count, cm));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Right(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Right((string)v0, (int)v1));
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant RSet(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.RSet((string)v0, (int)v1));
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant RTrim(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.RTrim((string)v0));
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Space(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Space((int)v0));
            /// <summary>
            /// With one argument the delimiter is a single space, the limit is -1 and comparison is
            /// Binary. The Split results go through Variant.FromObject rather than the Variant
            /// constructor.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Split(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0) => GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split((string)v0, " ", -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Split(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) => GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split((string)v0, (string)v1, -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));

            /// <summary>
            /// Needs the string, the delimiter and a count. Unlike the one- and two-argument
            /// overloads, the limit comes from the caller instead of being fixed at -1. An optional
            /// fourth item replaces Binary as the compare method.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Split(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3) { throw new System.ArgumentException("Wrong arguments count"); }
                var str = (string)v[0];
                var del = (string)v[1];               
                var count = (int)v[2];
                if (v.Length == 3) { return GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split(str, del, count, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary)); }                
                // The same unboxing rule as in Replace applies, and items past the fourth are
                // ignored.
                var cm = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)(object)v[3].ToObject();

                return GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split(str, del, count, cm));
            }
            /// <summary>
            /// Two arguments always compare in Binary mode, while the array overload below reads
            /// the mode from its third item.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrComp(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrComp((string)v0, (string)v1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
            /// <summary>
            /// Only the first three items are read: the two strings, then the compare method
            /// unboxed from ToObject.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrComp(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v) 
            {
                if (v.Length < 3) { throw new System.ArgumentException("Wrong arguments count"); }
                var str1 = (string)v[0];
                var str2 = (string)v[1];
                var cm = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)(object)v[2].ToObject();
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrComp(str1, str2, cm)); 
            }
            /// <summary>
            /// Passes 0 as the third argument of Strings.StrConv. The conversion is unboxed
            /// straight from ToObject, so the boxed value must be VbStrConv or its underlying type.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrConv(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrConv((string)v0, (GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv)v1.ToObject(), 0));

            /// <summary>
            /// Like the two-argument form, except that the third item is cast to int and passed in
            /// place of 0.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrConv(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3) { throw new System.ArgumentException("Wrong arguments count"); }
                var str = (string)v[0];
                var conv = (GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv)v[1].ToObject();
                var localID = (int)v[2];
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrConv(str, conv, localID));
            }
            /// <summary>
            /// Chooses between Strings.StrDup overloads by the runtime Variant types. Only an Int32
            /// count paired with a String second argument takes the typed path, which uses the
            /// Variant constructor. Any other pairing, such as an Int64 count, passes the second
            /// argument as a raw object and wraps the result with FromObject. The count is cast to
            /// int on both paths.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrDup(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) 
            {
                if ((v0.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32) && (v1.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String))
                { return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrDup((int)v0, (string)v1)); }

                // The object overload's result is passed to FromObject, so the type of the
                // returned Variant follows whatever that overload returns.
                return GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrDup((int)v0, v1.ToObject()));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrReverse(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrReverse((string)v0));
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Trim(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Trim((string)v0));
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant UCase(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.UCase((string)v0));

            /// <summary>
            /// Matches the string against the pattern using the compare method unboxed from the
            /// third item. Any further items are ignored.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrLike(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3) { throw new System.ArgumentException("Wrong arguments count"); }
                var str = (string)v[0];
                var pattern = (string)v[1];
                var cm = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)(object)v[2].ToObject();
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLike(str, pattern, cm));
            }
            /// <summary>
            /// These two fixed-mode variants take no compare argument and call the Binary and Text
            /// routines directly.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrLikeBinary(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLikeBinary((string)v0, (string)v1));
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant StrLikeText(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLikeText((string)v0, (string)v1));

        }

        /// <summary>
        /// Rnd comes in two forms: one takes no argument, and the other converts its single Variant
        /// to float before passing it to VBMath.Rnd.
        /// </summary>
        static private class MathFunctions2
        {
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Rnd() => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.VBMath.Rnd());
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Rnd(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v) => new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.VBMath.Rnd((float)v));
        }

        /// <summary>
        /// Every instance method matches the signature of one static delegate field, so each
        /// delegate can be bound once to the shared Instance and reused. The delegate fields start
        /// as null and nothing in this class assigns them, so they must be set before they are
        /// invoked.
        /// </summary>
        [Serializable]
        private sealed class AggregateSelectorCache
        {
            public static Func<AggregateFunction, KeyValuePair<string, object>> AggregateToPair;
            public static Func<KeyValuePair<string, object>, string> PairToKey;
            public static Func<KeyValuePair<string, object>, object> PairToValue;
            public static Func<System.Reflection.FieldInfo, bool> IsLiteralField;
            public static Func<System.Reflection.FieldInfo, KeyValuePair<string, object>> FieldToPair;
            public static Func<System.Reflection.MethodInfo, string> MethodToName;
            public static readonly AggregateSelectorCache Instance = new AggregateSelectorCache();

            /// <summary>
            /// Uses AggregateFunctions.Name for the key and stores the aggregate itself, boxed as
            /// object, as the value.
            /// </summary>
            internal KeyValuePair<string, object> ToAggregatePair(AggregateFunction aggregate) => new KeyValuePair<string, object>(AggregateFunctions.Name(aggregate), aggregate);

            internal string GetPairKey(KeyValuePair<string, object> pair) => pair.Key;

            internal object GetPairValue(KeyValuePair<string, object> pair) => pair.Value;

            /// <summary>
            /// Keeps only const fields, which makes the GetValue(null) call in ToFieldPair valid
            /// for them.
            /// </summary>
            internal bool IsLiteral(System.Reflection.FieldInfo field) => field.IsLiteral;

            /// <summary>
            /// GetValue(null) reads a static or const value. For an instance field, reflection
            /// throws TargetException because no target object is given.
            /// </summary>
            internal KeyValuePair<string, object> ToFieldPair(System.Reflection.FieldInfo field) => new KeyValuePair<string, object>(field.Name, field.GetValue(null));

            internal string GetMethodName(System.Reflection.MethodInfo method) => method.Name;
        }

        /// <summary>
        /// Static fields of a generic class are separate for each closed type, so every T gets its
        /// own delegate fields and its own Instance.
        /// </summary>
        [Serializable]
        private sealed class SequenceCache<T>
        {
            public static Func<IEnumerable<T>, bool> NotNullPredicate;
            public static Func<IEnumerable<T>, IEnumerable<T>> SequenceIdentity;
            public static Func<IEnumerable<T>, T, T> SelectSecond;
            public static readonly SequenceCache<T> Instance = new SequenceCache<T>();

            /// <summary>
            /// Has the shape of a Where predicate, so it can drop null inner sequences before they
            /// are flattened.
            /// </summary>
            internal bool IsNotNull(IEnumerable<T> sequence) => sequence != null;

            internal IEnumerable<T> ReturnSequence(IEnumerable<T> sequence) => sequence;

            /// <summary>
            /// Ignores the outer sequence and returns the item, which is the shape of a SelectMany
            /// result selector when flattening sequences of T into T.
            /// </summary>
            internal T ReturnSecond(IEnumerable<T> sequence, T item) => item;
        }

        /// <summary>
        /// This class has no constructor, so names and type must be set by the caller. The type
        /// field is not read here; DynamicMethodInvoker reads it through its MethodFilter
        /// reference.
        /// </summary>
        private sealed class MethodNameFilter
        {
            public string[] names;
            public Type type;

            /// <summary>
            /// Enumerable.Contains uses the default string comparer, so matching is ordinal and
            /// case-sensitive. It throws ArgumentNullException if names is null.
            /// </summary>
            internal bool MatchesMethodName(System.Reflection.MethodInfo method) => names.Contains(method.Name);
        }

        private sealed class DynamicMethodInvoker
        {
            public string name;
            public MethodNameFilter MethodFilter;

            /// <summary>
            /// Passes the stored name, the filter's type and the arguments unchanged to
            /// DynamicDispatch.InvokeStatic. A null MethodFilter throws NullReferenceException
            /// before that call is made.
            /// </summary>
            internal object InvokeByName(object[] args) => GrapeCity.Enterprise.Data.Expressions.Evaluation.DynamicDispatch.InvokeStatic(name, MethodFilter.type, args);
        }

        private sealed class ParameterlessInvoker
        {
            public Func<object, object> ValueFactory;

            /// <summary>
            /// Returns null when any argument is supplied, so a caller cannot tell this case from a
            /// factory that itself returns null.
            /// </summary>
            internal object InvokeFactoryChecked(object[] args)
            {
                // A null args array throws NullReferenceException when its Length is read.
                if (args.Length != 0) { return null; }
                return ValueFactory(null);
            }

            /// <summary>
            /// Skips the argument check and always calls ValueFactory with null as its input.
            /// </summary>
            internal object InvokeFactory() => ValueFactory(null);
        }
    }
}
