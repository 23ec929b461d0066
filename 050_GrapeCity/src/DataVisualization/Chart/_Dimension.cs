/*
 * Abstract base for dimensions. It keeps the dimension's values in a list that subclasses fill.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _Dimension : IDimension
    {
        protected readonly List<IDimensionValue> _values;

        public _Dimension()
        {
            this._values = new List<IDimensionValue>();
        }

        /// <summary>
        /// ToArray returns a new array, so callers cannot change _values through it.
        /// </summary>
        public virtual IDimensionValue[] _dimensionValues()
        {
            return this._values.ToArray();
        }
    }
}
