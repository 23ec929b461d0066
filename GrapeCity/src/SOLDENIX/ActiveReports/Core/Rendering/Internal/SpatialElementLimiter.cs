/*
 * Lazily passes map spatial elements through until the number of shaped elements or their total
 * point count exceeds an optional limit. The counters are fields, so repeated calls to Enumerate
 * on one instance continue from the earlier totals.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class SpatialElementLimiter
    {
        /// <summary>
        /// Null means no limit on that count.
        /// </summary>
        private readonly int? maxParsedElements;
        private readonly int? maxParsedPoints;

        private int elementsCount;
        private int pointsCount;

        public SpatialElementLimiter(int? maxParsedElements, int? maxParsedPoints)
        {
            this.maxParsedElements = maxParsedElements;
            this.maxParsedPoints = maxParsedPoints;
        }

        public IEnumerable<IMapSpatialElement> Enumerate(IEnumerable<IMapSpatialElement> source)
        {
            foreach (var element in source)
            {
                if (IsElementsLimitReached || IsPointsLimitReached)
                    break;

                // Elements without a shape are passed through and are not counted.
                if (element.Shape != null)
                {
                    elementsCount += 1;
                    pointsCount += element.Shape.PointsCount;
                }

                // The element that pushes a count past its limit is not yielded, so with a limit
                // of 2 only two shaped elements come out.
                if (IsElementsLimitReached || IsPointsLimitReached)
                    break;
                yield return element;
            }
        }

        /// <summary>
        /// Exceeding the limit, not reaching it, sets this, and it stays true afterwards for the
        /// caller to check.
        /// </summary>
        public bool IsElementsLimitReached => maxParsedElements.HasValue && elementsCount > maxParsedElements;

        public bool IsPointsLimitReached => maxParsedPoints.HasValue && pointsCount > maxParsedPoints;
    }
}
