/*
 * Wraps the Information type checks for the expression engine: each method unwraps its single
 * Variant with ToObject, passes the object to the matching Information predicate and returns the
 * bool as a new Variant.
 */
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal static partial class MathFunctions
    {
        private static class InformationFunctions
        {
            public static Variant IsArray(Variant v0)
            {
                return new Variant(Information.IsArray(v0.ToObject()));
            }

            public static Variant IsDate(Variant v0)
            {
                return new Variant(Information.IsDate(v0.ToObject()));
            }

            public static Variant IsNothing(Variant v0)
            {
                return new Variant(Information.IsNothing(v0.ToObject()));
            }

            public static Variant IsNumeric(Variant v0)
            {
                return new Variant(Information.IsNumeric(v0.ToObject()));
            }

            /// <summary>
            /// The check runs on the object from ToObject rather than on v0.Type, so its result
            /// depends on what ToObject yields for the Variant.
            /// </summary>
            public static Variant IsError(Variant v0)
            {
                return new Variant(Information.IsError(v0.ToObject()));
            }

            public static Variant IsDBNull(Variant v0)
            {
                return new Variant(Information.IsDBNull(v0.ToObject()));
            }
        }
    }
}
