/*
 * Supplies the size values for a map size rule, one size per bucket, stepped linearly from a start
 * size toward an end size that are both evaluated from the rule definition.
 */
using GrapeCity.ActiveReports.Core.Rendering.Components.Map;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class MapSizeRuleLengths : MapRuleBase<Length>
    {
        /// <summary>
        /// Each size is evaluated on first read and then cached; the definition sizes are evaluated
        /// with "5pt" and "30pt" passed as the second argument.
        /// </summary>
        private readonly Lazy<Length> startSize;
        private readonly Lazy<Length> endSize;

        public MapSizeRuleLengths(MapSizeRule definition, IEnumerable<object> elements, IExpressionEvaluatorService evaluator)
            : base(definition, elements, evaluator)
        {
            startSize = new Lazy<Length>(() => (Length)evaluator.EvaluateLength(definition.StartSize, "5pt"));
            endSize = new Lazy<Length>(() => (Length)evaluator.EvaluateLength(definition.EndSize, "30pt"));
        }

        public Length StartSize => startSize.Value;

        public Length EndSize => endSize.Value;

        /// <summary>
        /// Returns a values: 1 gives the start size and 2 gives both sizes. Otherwise the step is
        /// the span divided by a, so with 5pt and 30pt (100 and 600 twips) and a = 5 the sizes are
        /// 5, 10, 15, 20 and 25pt, and an a of zero or less gives an empty list.
        /// </summary>
        protected override IEnumerable<Length> CreateBucketValues(int a)
        {
            if (a == 1)
            {
                return new[]
                {
                    StartSize,
                };
            }

            if (a == 2)
            {
                return new[]
                {
                    StartSize,
                    EndSize,
                };
            }

            float b = StartSize.ToTwips();
            float c = (EndSize.ToTwips() - b) / a;
            var d = new List<Length>();
            for (int f = 0; f < a; ++f)
            {
                d.Add(Length.FromTwips(b + (c * f), Length.Unit.Point));
            }

            return d;
        }
    }
}
