/*
 * Copies a shape option into a new _BELROVANShapeOption. It carries over option() and content
 * directly but rebuilds labelCenter and shapeScale value by value, so the copy does not share
 * those lists with the source.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANShapeOptionCloneMarker : ICloneMaker<IGCESShapeOption>
    {
        /// <summary>
        /// Singleton instance, created once by the static constructor below.
        /// </summary>
        public static readonly _BELROVANShapeOptionCloneMarker _belrovanShapeOptionCloneMarker;

        public IGCESShapeOption _cloneOf(IGCESShapeOption other)
        {
            List<Double> cache1 = null;
            List<Double> cache2 = null;

            // A null list stays null in the copy, and an empty one becomes a new empty list.
            if (other.labelCenter != null)
            {
                cache1 = new List<Double>();

                foreach (var x in other.labelCenter)
                {
                    // Each value is pushed on its own as a one-element array, keeping the source
                    // order.
                    ArrayExtension.push(cache1, new double[] { x });
                }
            }

            if (other.shapeScale != null)
            {
                cache2 = new List<Double>();

                foreach (var x in other.shapeScale)
                {
                    ArrayExtension.push(cache2, new double[] { x });
                }
            }

            var by = new _BELROVANShapeOption(null,false);
            by._setOption(other.option());
            by.content = other.content;
            by.labelCenter = cache1;
            by.shapeScale = cache2;

            return by;
        }

        static _BELROVANShapeOptionCloneMarker()
        {
            _belrovanShapeOptionCloneMarker = new _BELROVANShapeOptionCloneMarker();
        }
    }
}
