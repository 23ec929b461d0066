/*
 * Wraps a fixed array of colors as palette entries and hands them out by index, wrapping around
 * past the end so that any non-negative index maps to a color.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Chart {
	using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

	using ARComponents = GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Palette : ARComponents.Chart.IPalette, System.Collections.Generic.IEnumerable<ARComponents.Chart.PaletteEntry> {
		readonly ARComponents.Chart.PaletteEntry[] _palette;
		public Palette(Color[] colors) {
			// Each color becomes one entry, in order; the array is built once here and is not
			// modified afterwards.
			_palette = colors.Select(color => new ARComponents.Chart.PaletteEntry(color)).ToArray();
		}
		public int Count {
			get {
				return _palette.Length;
			}
		}

		public ARComponents.Chart.PaletteEntry this[int index] {
			get {
				// Wraps by modulo: with 5 colors, index 7 gives entry 2. A negative index leaves a
				// negative remainder, and an empty palette divides by zero; both cases throw.
				return _palette[index % _palette.Length];
			}
		}

		public IEnumerator<ARComponents.Chart.PaletteEntry> GetEnumerator() {
			return ((IEnumerable<ARComponents.Chart.PaletteEntry>)_palette).GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Uses the same wraparound lookup as the indexer.
		/// </summary>
		public ARComponents.Chart.PaletteEntry ColorAtIndex(int index) {
			return _palette[index % _palette.Length];
		}
	}
}
