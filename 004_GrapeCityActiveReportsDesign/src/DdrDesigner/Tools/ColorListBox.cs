/*
 * A WinForms owner-drawn list box that shows colors as a swatch plus a name. It has two sources of
 * items: the public static Color properties of System.Drawing.Color, sorted by hue, saturation and
 * brightness, or theme entries given as string arrays whose first element is an HTML color.
 * OnDrawItem tells the two kinds apart by item type. Theme entries get their display name from a
 * resource lookup keyed by the item's position cast to BaseColor. Both add methods also set
 * SelectedIndex to the entry that matches a given color.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal partial class ColorListBox : ListBoxEx
	{
		public ColorListBox(IServiceProvider serviceProvider, Viewer.Win.Theming.IThemeManager themeManager = null) : base(serviceProvider, themeManager)
		{
			// Must be set before SetItemSize, which reads ColorBoxSize.Height as the minimum row
			// height.
			ColorBoxSize = new Size(22, 10);
			this._serviceProvider = serviceProvider;
			DrawMode = DrawMode.OwnerDrawFixed;

			this.SetItemSize();

			IntegralHeight = false;
		}

		public void AddPaletteItems(ColorPalette palette, Color selectedColor, bool includeTransparent, bool includeDefault)
		{
			// Delegates with capitalize set to true; that flag is not read in the body shown.
			AddPaletteItems(palette, selectedColor, includeTransparent, includeDefault, true);
		}

		// Convenience method for getting PB colors:
		public static Color[] GetColors(bool includeTransparent)
		{
			var colors = ColorsFromStaticMembers(typeof(Color), includeTransparent);
			// Sorting by hue, then saturation, then brightness groups similar shades together
			// instead of listing them by name.
			Array.Sort(colors, HsbColorComparer.Singleton);
			return colors;
		}

		public void AddPaletteItems(ColorPalette palette, Color selectedColor, bool includeTransparent, bool includeDefault, bool capitalize)
		{
			Color[] colors;
			int selected = -1;
			if (palette == ColorPalette.WebColors)
			{
				colors = GetColors(includeTransparent);
			}
			else
			{
				// WebColors is the only supported palette; any other value throws before any items
				// are added.
				throw new ArgumentOutOfRangeException(nameof(palette));
			}

			// The selected index is shifted by the entries already ahead of the colors.
			int offset = Items.Count;

			for (var i = 0; i < colors.Length; i++)
			{
				Color color = colors[i];
				Items.Add(color);
				// An empty selectedColor selects Transparent, but only if includeTransparent put
				// Transparent in the list. If several entries match, the last one wins.
				if (color == selectedColor || (selectedColor == Color.Empty && color == Color.Transparent))
				{
					selected = i + offset;
				}
			}

			// When nothing matched, selected stays -1, which clears any existing selection.
			SelectedIndex = selected;
		}

		public void AddThemeColors(string[][] themeColors, Color selectedColor)
		{
			var selected = -1;
			// Each entry's first element is parsed as an HTML color. The whole array is stored as
			// the item, so OnDrawItem can tell it from a Color item.
			for (var i = 0; i < themeColors.Length; i++)
			{
				var color = ColorTranslator.FromHtml(themeColors[i][0]);
				Items.Add(themeColors[i]);
				if (color == selectedColor)
				{
					selected = i;
				}
			}
			SelectedIndex = selected;
		}

		private void SetItemSize()
		{
			using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				// DpiY is a float, so the division keeps fractions. For example, 96 dpi with a
				// Font.Height of 13 gives 96/72*13 ≈ 17.3, and ItemHeight becomes 17.
				float dpi = graphics.DpiY / 72 * Font.Height;
				ItemHeight = (int)Math.Max(ColorBoxSize.Height, dpi);
			}
		}

		// Given a Type object, extract colors based on its static properties of type Color. (i.e. Color.Black, Color.AliceBlue...
		public static Color[] ColorsFromStaticMembers(Type type, bool includeTransparent)
		{
			// A null type yields an empty array rather than an exception.
			if (type == null)
			{
				return new Color[] { };
			}
			PropertyInfo[] colorProperties = type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty);
			var staticColors = new ArrayList(colorProperties.Length);
			foreach (PropertyInfo t in colorProperties)
			{
				MethodInfo pGetMethod = t.GetGetMethod();
				// Only static properties with a getter that returns Color are read. Other public
				// static members are skipped.
				if (pGetMethod != null && pGetMethod.ReturnType == typeof(Color))
				{
					// get color from property
					var color = (Color)t.GetValue(null, null);

					if (includeTransparent || color != Color.Transparent)
					{
						staticColors.Add(color);
					}
				}
			}
			return (Color[])staticColors.ToArray(typeof(Color));
		}

		private static string GetThemeColorName(string key)
		{
			return ResourceManager.GetString(key);
		}

		private static System.Resources.ResourceManager ResourceManager
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
			get
			{
				// Created on first use and cached in _resourceMan, so later theme-name lookups
				// reuse the same manager.
				return _resourceMan ?? (_resourceMan = new System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorListBox", typeof(ColorListBox).Assembly));
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs ea)
		{
			var rend = new ControlRendering(_serviceProvider, null);
			// The background is painted before the index check, so a call with index -1 still
			// clears the row.
			ea.DrawBackground();
			if (ea.Index < 0)
			{
				return;
			}

			var c = Color.Empty;
			var text = string.Empty;

			// Figure out if a color or string is being drawn
			switch (Items[ea.Index])
			{
				case Color _:
					{
						c = (Color)Items[ea.Index];
						text = c.Name;
						break;
					}
				// The color comes from the HTML string. The label is the resource for BaseColor at
				// this item's index, so item order must match the BaseColor order.
				case string[] _ when Items[ea.Index] is string[]:
					{
						c = ColorTranslator.FromHtml(((string[])Items[ea.Index])[0]);
						text = GetThemeColorName(((BaseColor)ea.Index).ToString());
						break;
					}
				// A null item leaves the color empty and the text blank, so only the swatch
				// outline is drawn.
				case null:
					break;
				default:
					text = Items[ea.Index].ToString();
					break;
			}

			// Select area for color drawing swatch
			var rect = new Rectangle(ea.Bounds.X, ea.Bounds.Y, ea.Bounds.Width - 1, ea.Bounds.Height);
			DrawItemRectangle(ea.State, ea.Index, ea.Graphics, rect);

			// The swatch sits 2 px inside the row. For bounds (0,34,150,17) it becomes
			// (2,36,22,12) after the offset, and the text then starts at r.Right + 4 = 28 with a
			// width of 122.
			var r = new Rectangle(2, 2, ColorBoxSize.Width, ea.Bounds.Height - 5);
			r.Offset(ea.Bounds.Location);

			// Draw color in small box
			if (!c.IsEmpty)
			{
				using (Brush b = new SolidBrush(c))
				{
					//draw color
					ea.Graphics.FillRectangle(b, r);
				}
			}

			using (Pen p = new Pen(Color.Black))
			{
				//draw edge rectangle
				ea.Graphics.DrawRectangle(p, r);
			}

			var rectText = new Rectangle(r.Right + 4, 2 + ea.Bounds.Y, ea.Bounds.Width - (r.Right + 4), ea.Bounds.Height - 2);
			using (SolidBrush brush = new SolidBrush(ForeColor))
			{
				rend.DrawString(ea.Graphics, text, Font, brush, rectText);
			}

			ea.DrawFocusRectangle();
		}

		// Comparers for sorting colors:
		internal sealed class HsbColorComparer : IComparer
		{
			public static readonly HsbColorComparer Singleton = new HsbColorComparer();

			private HsbColorComparer()
			{
			}

			/// <summary>
			/// Hue decides first, then saturation, then brightness. Black (hue 0, saturation 0)
			/// sorts before Red (hue 0, saturation 1), and Red (hue 0) sorts before Blue (hue 240).
			/// </summary>
			public int Compare(Color left, Color right)
			{
				// The float components are compared directly, so fractional differences are kept.
				var hueDiff = left.GetHue().CompareTo(right.GetHue());
				var saturationDiff = left.GetSaturation().CompareTo(right.GetSaturation());
				var brightnessDiff = left.GetBrightness().CompareTo(right.GetBrightness());

				var diff = hueDiff;
				if (diff == 0)
				{
					diff = saturationDiff;
				}

				if (diff == 0)
				{
					diff = brightnessDiff;
				}

				return diff;
			}

			int IComparer.Compare(object left, object right)
			{
				if (left is Color && right is Color)
				{
					return Compare((Color)left, (Color)right);
				}
				else
				{
					// A pair with any non-Color argument compares as equal, so it keeps no defined
					// order.
					return 0;
				}
			}
		}

		// Comparers for sorting colors:
		internal sealed class NamedColorComparer : IComparer
		{
			public static readonly NamedColorComparer Singleton = new NamedColorComparer();

			private NamedColorComparer()
			{
			}

			public int Compare(Color left, Color right)
			{
				// A case-sensitive comparison of the Name values using invariant culture rules.
				return string.Compare(left.Name, right.Name, false, System.Globalization.CultureInfo.InvariantCulture);
			}

			int IComparer.Compare(object left, object right)
			{
				if (left is Color && right is Color)
				{
					return Compare((Color)left, (Color)right);
				}
				else
				{
					return 0;
				}
			}
		}

	}
}
