/*
 * Turns a ColorPalette value into a cycling color list read from string resources and caches one
 * PaletteColorer per palette. GetColorer returns null for None; otherwise it reads the resource
 * "color-" plus the palette name, splits it into ';'-separated entries of three ','-separated
 * integers used as red, green and blue, and stores the result for later calls.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	internal sealed class PaletteColorer
	{
		private Color[] colors;

		private PaletteColorer() {}

		public PaletteColorer(Color[] colors)
		{
			Debug.Assert(colors != null && colors.Length > 0, "bad palette colors");

			this.colors = colors;
		}

		public Color GetNextColor(int index)
		{
			// Wraps around: with 5 colors, index 7 gives colors[2]; a negative index gives a
			// negative remainder and throws.
			return colors[index%colors.Length];
		}
	}

	internal sealed class PaletteManager
	{
		static Hashtable colorers = new Hashtable();
		
		public static PaletteColorer GetColorer(ColorPalette colorPalette)
		{
			// The lock covers both the lazy ResourceManager and the Hashtable insert, so
			// concurrent first calls build one colorer per palette.
			lock(typeof(PaletteManager)) 
			{
				if(colorPalette == ColorPalette.None) 
				{ 
					return null;
				}
				PaletteColorer c = colorers[colorPalette] as PaletteColorer;
				if(c == null) 
				{ 
					if(rm == null)
					{
						string bundleName = typeof(PaletteManager).Namespace + ".Control.ControlTemplates"; 
						Assembly ass = Assembly.GetExecutingAssembly(); 
						rm = new ResourceManager(bundleName, ass);
					}
					string[] s = rm.GetString("color-"+colorPalette.ToString(), CultureInfo.CurrentCulture).Split(new char[]{';'});
					Color[] colors = new Color[s.Length];
					for (int i =0; i < s.Length; i++)
					{ 
						string[] s0 = s[i].Split(new char[]{','});
						Color temp = Color.FromArgb(int.Parse(s0[0], CultureInfo.InvariantCulture), int.Parse(s0[1], CultureInfo.InvariantCulture), int.Parse(s0[2], CultureInfo.InvariantCulture));
						colors[i] = temp;
					}
					c = new PaletteColorer(colors);
					colorers.Add(colorPalette, c);
				}
				return c;
			}
		}
		static ResourceManager rm = null;
	}
}
