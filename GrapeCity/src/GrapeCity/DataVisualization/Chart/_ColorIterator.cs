/*
 * Hands out palette colors by a running index; equality holds for the same object, or for two
 * _ColorIterator instances whose providers the palette comparer finds equal.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorIterator : IColorIterator
    {
        private readonly IPaletteColorProvider provider;
        private double index;
        public _ColorIterator(IPaletteColorProvider provider)
        {
            this.provider = provider;
            this.index = 0;
        }

        public IColor NextColor(bool take)
        {
            // From index 2, NextColor(false) returns color 2 and leaves the index at 2;
            // NextColor(true) returns color 2 and moves it to 3.
            var current = this.index;
            if (take)
            {
                this.index++;
            }
            return this.provider._colorWithIndex(current);
        }

        public bool _equalsWith(IColorIterator iterator)
        {
            if (iterator == this)
            {
                return true;
            }
            if (iterator is _ColorIterator)
            {
                return _PaletteColorProviderEqualityComparer._paletteColorProviderEqualityComparer._equalsWith(this.provider, (iterator as _ColorIterator).provider);
            }
            return false;
        }

    }
}
