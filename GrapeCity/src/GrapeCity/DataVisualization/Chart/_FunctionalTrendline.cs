/*
 * Shared fit flow for functional trendlines: _fit checks that both lists exist, are non-empty and
 * of equal length, then calls the subclass's _internalFit, which sets _function and _rSquare.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _FunctionalTrendline
    {

        public _FunctionalTrendline()
        {
            _function = null;
            _rSquare = null;
        }

        protected IFunction _function;
        protected _RSquare _rSquare;

        public void _fit(List<double?> xs, List<double?> ys)
        {
            // When a check fails, fitting is skipped, so the getters keep returning earlier
            // results or null.
            if (xs != null && xs.Count > 0 && ys != null && xs.Count == ys.Count)
            {
                this._internalFit(xs, ys);
            }
        }

        public IFunction _getFunction()
        {
            return this._function;
        }

        public _RSquare _getRSquare()
        {
            return this._rSquare;
        }

        protected abstract void _internalFit(List<double?> xs, List<double?> ys);
    }
}
