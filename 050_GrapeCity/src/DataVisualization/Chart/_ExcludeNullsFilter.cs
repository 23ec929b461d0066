/*
 * Keeps a value only when the property named by key is not null, and serves as its own builder and
 * interface query target.
 */
using GrapeCity.DataVisualization.Expressions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcludeNullsFilter : IFilter, IQueryInterface, IFilterBuilder
    {
        /// <summary>
        /// Hands back this same instance, so every caller of build shares one filter object.
        /// </summary>
        public IFilter build()
        {
            return this;
        }

        public bool filter(object value, string key)
        {
            return _NativeExtension.getPropertyValue(value, key) != null;
        }

        /// <summary>
        /// Only the names "IFilter" and "IFilterBuilder" return this; any other name gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IFilter" || name == "IFilterBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
