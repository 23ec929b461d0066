/*
 * Adapts the Interaction helpers to Variant arguments. Each method converts its Variants to
 * objects or primitive types, calls the matching Interaction method and wraps the result. Choose,
 * IIf and Switch return whatever object the helper picks through Variant.FromObject, while
 * Partition uses the Variant constructor.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal static partial class MathFunctions
    {
        private static class InteractionFunctions
        {
            /// <summary>
            /// Two-argument form: the index v0 with a choice list holding only v1.
            /// </summary>
            public static Variant Choose(Variant v0, Variant v1)
            {
                return Variant.FromObject(Interaction.Choose((double)v0, new object[] { v1.ToObject() }));
            }

            public static Variant Choose(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }
                // Example: for v = [2, "a", "b", "c"], n is 2, and start of 1 skips the index, so
                // choice becomes ["a", "b", "c"], copied from v[1] through v[3].
                var n = (double)v[0];
                int start = 1;
                var choice = new Object[v.Length - start];
                for (int i = 0; i < choice.Length; i++)
                {
                    choice[i] = v[i + start].ToObject();
                }
                return Variant.FromObject(Interaction.Choose(n, choice));
            }

            public static Variant IIf(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }
                // Both parts are converted before IIf is called, so each value has already been
                // computed whichever way the condition goes.
                var expression = (bool)v[0];
                var truePart = v[1].ToObject();
                var falsePart = v[2].ToObject();
                return Variant.FromObject(Interaction.IIf(expression, truePart, falsePart));
            }

            public static Variant Switch(Variant[] v)
            {
                // No length check is made; the whole array, even an empty one, is converted
                // element by element.
                return Variant.FromObject(Interaction.Switch(Array.ConvertAll(v, a => a.ToObject())));
            }

            public static Variant Partition(Variant[] v)
            {
                if (v.Length < 4)
                {
                    throw new ArgumentException("Wrong arguments count");
                }
                var number = (int)v[0];
                var start = (int)v[1];
                var stop = (int)v[2];
                var interval = (int)v[3];
                return new Variant(Interaction.Partition(number, start, stop, interval));
            }
        }
    }
}
