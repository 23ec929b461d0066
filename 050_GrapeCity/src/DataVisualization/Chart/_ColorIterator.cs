/*
 * Hands out palette colors in index order from a provider, letting callers peek at the next color
 * without consuming it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorIterator : IColorIterator
    {
        private readonly IPaletteColorProvider _provider;

        private double _index;

        public _ColorIterator(IPaletteColorProvider provider)
        {
            _provider = provider;
            _index = 0;
        }

        /// <summary>
        /// Returns the color at the current index and advances only when take is true: from index
        /// 0, _next(false) twice gives color 0 both times, then _next(true) gives color 0 and moves
        /// to 1.
        /// </summary>
        public IColor _next(bool take)
        {
            var index = this._index;

            this._index += take ? 1 : 0;

            return this._provider._colorWithIndex(index);
        }

        public bool _equalsWith(IColorIterator iterator)
        {
            if (ReferenceEquals(iterator, this))
            {
                return true;
            }
            // Equality ignores the current index and compares only the providers.
            if (iterator is _ColorIterator a)
            {
                return _PaletteColorProviderEqualityComparer._paletteColorProviderEqualityComparer._equalsWith(this._provider, a._provider);
            }
            return false;
        }
    }
}
