/*
 * Turns a ColorPalette value into a cached PaletteColorer built from a color list read from
 * resources. It also gives handlers that apply palette colors a shared way to build backdrops.
 * GetColorer creates the resource manager on first use and parses the palette's string into
 * colors. It caches one colorer per palette in a static table, guarded by a lock.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Colors that are automatically taken in SharpGraph
	/// </summary>
	[Serializable]
	internal abstract class ColorPaletteHandler
	{
		/// <summary>
		/// Sets additive color for specified moment of object
		/// </summary>
		public abstract void SetColors(CustomProperties p, Color specialColor);
		protected Backdrop CreateBackdrop(Color color)
		{
			// A transparent color becomes a backdrop with the transparent style rather than a
			// solid fill of that color.
			if (color == Color.Transparent)
				return new Backdrop() { Style = BackdropStyle.Transparent };
			return new Backdrop( color );
		}
	}

	/// <summary>
	/// Possible variation of color
	/// </summary>
	[Serializable]
	internal sealed class PaletteColorer
	{
		private PaletteColorer()
		{
		}
		public PaletteColorer(Color[] colors)
		{
			this.colors = colors;
		}
		public Color GetColor(int index)
		{
			// Indexes wrap around the palette: with five colors, index 7 gives colors[2].
			return colors[index % colors.Length];
		}
		private Color[] colors;
	}

	/// <summary>
	/// Gets ColorPalette
	/// </summary>
	internal sealed class PaletteManager
	{
		public static PaletteColorer GetColorer(ColorPalette colorPalette)
		{
			// The lock covers the shared cache and the lazily created resource manager, so two
			// callers cannot both add the same palette key.
			lock (typeof(PaletteManager))
			{
				// None has no colorer, so callers must handle null.
				if (colorPalette == ColorPalette.None)
				{
					return null;
				}
				PaletteColorer colorer = colorers[colorPalette] as PaletteColorer;
				if (colorer == null)
				{
					if (rm == null)
					{
						string assemblyName = typeof(PaletteManager).Namespace;
						Assembly asm = Assembly.GetExecutingAssembly();
						rm = new ResourceManager(assemblyName + GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21098), asm);
					}
					// Entries are separated by semicolons and components by commas:
					// "255,0,0;0,128,0" yields two opaque colors, red then dark green.
					string[] colorsString = rm.GetString(GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21110) + colorPalette.ToString(), CultureInfo.CurrentCulture).Split(new char[]{';'});
					Color[] colors = new Color[colorsString.Length];
					for (int k = 0; k < colorsString.Length; k++)
					{
						string[] comp = colorsString[k].Split(new char[]{','});
						Color color = Color.FromArgb(int.Parse(comp[0], CultureInfo.InvariantCulture), 
							int.Parse(comp[1], CultureInfo.InvariantCulture), 
							int.Parse(comp[2], CultureInfo.InvariantCulture));
						colors[k] = color;
					}
					colorer = new PaletteColorer(colors);
					// Later calls for this palette return the cached colorer without parsing
					// again.
					colorers.Add(colorPalette, colorer);
				}
				return colorer;
			}
		}
		private static Hashtable colorers = new Hashtable();
		private static ResourceManager rm = null;
	}
}
