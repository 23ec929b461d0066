/*
 * Turns a colour array into palette entries once, in the constructor, and serves them by index.
 * The indexer and `ColorAtIndex` both wrap the index modulo the entry count, so series beyond the
 * palette size reuse colours from the start. Example: with 3 colours, index 4 returns entry 1.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    #region IPalette

    /// <summary>
    /// Represents color palette entity.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class Palette : IPalette
    {
        /// <summary>
        /// Built once from the colours and never changed afterwards.
        /// </summary>
        private readonly PaletteEntry[] _palette;

        /// <summary>
        /// Initializes a new instance of Palette class.
        /// </summary>
        /// <param name="colors">Colors array to set as palette.</param>
        public Palette(System.Drawing.Color[] colors)
        {
            // Each colour becomes one entry, in the same order.
            _palette = colors.Select(color => new PaletteEntry(color)).ToArray();
        }

        /// <inheritdoc/>
        public int Count => _palette.Length;

        /// <inheritdoc/>
        public PaletteEntry this[int index] => _palette[index % _palette.Length];

        /// <inheritdoc/>
        public IEnumerator<PaletteEntry> GetEnumerator()
        {
            return ((IEnumerable<PaletteEntry>)_palette).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <inheritdoc/>
        public PaletteEntry ColorAtIndex(int index)
        {
            // Same lookup as the indexer: index 5 over 2 colours gives entry 1.
            return _palette[index % _palette.Length];
        }
    }

    #endregion
}
