/*
 * Ordered palette entries that can be enumerated or indexed by position, with a Count.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IPalette : IEnumerable<PaletteEntry>
	{
		int Count { get; }
		PaletteEntry this[int index] { get; }
	}
}
