/*
 * Fills an owner-drawn list box with colors and paints each row as a black-framed swatch followed
 * by a caption. Rows are either Color values, taken from the public static Color properties and
 * sorted by hue, saturation and brightness, or string arrays whose first entry is an HTML color
 * string, added as theme colors. Both adding methods select the row matching a given color.
 * OnDrawItem turns either kind of item into a fill color and a caption, and looks up theme
 * captions in the class's resources.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class ColorListBox : ListBoxEx
	{
		internal enum ColorPalette
		{
			AllKnownColors,
			SystemColors,
			WebColors
		}

		/// <summary>
		/// Sorts colors by name with a case-sensitive, culture-invariant comparison; the untyped
		/// overload treats any pair that is not two colors as equal.
		/// </summary>
		internal sealed class NamedColorComparer : IComparer
		{
			public static readonly NamedColorComparer Singleton;

			private NamedColorComparer() { }

			int IComparer.Compare(object x, object y)
			{
				if ((x is Color) && (y is Color))
					return Compare((Color)x, (Color)y);
				return 0;
			}

			public int Compare(Color x, Color y)
			{
				return string.Compare(x.Name, y.Name, false, System.Globalization.CultureInfo.InvariantCulture);
			}
#region Instance
			static NamedColorComparer() => Singleton = new NamedColorComparer();
#endregion
		}

		internal sealed class HsbColorComparer : IComparer
		{
			public static readonly HsbColorComparer Singleton;

			private HsbColorComparer() { }

			int IComparer.Compare(object x, object y)
			{
				if ((x is Color) && (y is Color))
					return Compare((Color)x, (Color)y);
				return 0;
			}

			/// <summary>
			/// Hue decides first, and ties fall to saturation and then brightness. Each of these is
			/// scaled by 10,000,000 and truncated to int so the difference can be returned
			/// directly: saturations 0.5 and 0.25 give 5000000 - 2500000, a positive result, so the
			/// first color sorts after the second.
			/// </summary>
			public int Compare(Color x, Color y)
			{
				int diff;
				diff = x.GetHue().CompareTo(y.GetHue());
				if (diff == 0)
				{
					diff = (int)(x.GetSaturation() * 10000000) - (int)(y.GetSaturation() * 10000000);
				}
				if (diff == 0)
				{
					diff = (int)(x.GetBrightness() * 10000000) - (int)(y.GetBrightness() * 10000000);
				}
				return diff;
			}
#region Instance
			static HsbColorComparer() => Singleton = new HsbColorComparer();
#endregion
		}

		private const int ColorBoxTextSpacePixels = 4;
		private const int VSpacePixels = 0;
		private const int ListItemTopAndLeftPadding = 2;
		private const int ColorBoxBottomPadding = 3;

		private readonly System.IServiceProvider _serviceProvider;
		/// <summary>
		/// Swatch width in pixels; the height is only a lower bound for ItemHeight, since
		/// OnDrawItem sizes the swatch from the row height.
		/// </summary>
		private readonly Size ColorBoxSize = new Size(22, 10);
		private static global::System.Resources.ResourceManager _resourceMan;

		public ColorListBox(System.IServiceProvider serviceProvider, IThemeManager themeManager = null)
			:base(serviceProvider, themeManager)
		{
			_serviceProvider = serviceProvider;

			DrawMode = DrawMode.OwnerDrawFixed;
			SetItemSize();
			IntegralHeight = false;
		}

		public void AddPaletteItems(ColorPalette palette, Color selectedColor, bool useGray, bool useTransparent)
		{
			AddPaletteItems(palette, selectedColor, useGray, useTransparent, true);
		}

		public static Color[] GetColors(bool useGray)
		{
		    var colors = ColorsFromStaticMembers(typeof(Color), useGray);
			Array.Sort(colors, HsbColorComparer.Singleton);
			return colors;
		}

		/// <summary>
		/// Existing items stay and the palette is appended after them. The selection goes to the
		/// last appended color equal to selectedColor, or to Transparent when selectedColor is
		/// Empty, or to no row when nothing matches.
		/// </summary>
		public void AddPaletteItems(ColorPalette palette, Color selectedColor, bool useGray, bool useTransparent, bool useBlack)
		{
			Color[] paletteColors;
			int selectedIndex = -1;

			switch (palette)
			{
				case ColorPalette.WebColors:
					paletteColors = GetColors(useGray);
					selectedIndex = -1;
					break;

				default:
					throw new ArgumentOutOfRangeException("palette");
			}

			// Selected positions are shifted by the number of entries already ahead of the
			// palette.
			int selectedIndexOffset = Items.Count;
			for (int i = 0; i < paletteColors.Length; i++)
			{
				Color c = paletteColors[i];
				Items.Add(c);
				// Color equality also compares whether a color is named, so a known color and an
				// ARGB value with the same channels do not match.
				if (c == selectedColor 
					|| (selectedColor == Color.Empty && c == Color.Transparent))
					selectedIndex = i + selectedIndexOffset;
			}
			SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// The selected index is the position within themeColors, with no Items.Count offset, and
		/// OnDrawItem names theme rows by their list index, so these entries belong at the start of
		/// the list.
		/// </summary>
		public void AddThemeColors(string[][] themeColors, Color selectedColor)
		{
			int selectedIndex = -1;
			for (int i = 0; i < themeColors.Length; i++)
			{
				Color c = ColorTranslator.FromHtml(themeColors[i][0]);
				Items.Add(themeColors[i]);
				if (c == selectedColor)
					selectedIndex = i;
			}
			SelectedIndex = selectedIndex;
		}

		private void SetItemSize()
		{
			using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				// Scales Font.Height by the screen's vertical DPI over 72: at 96 DPI, a font
				// height of 15 gives 20, so ItemHeight becomes 20, never less than the 10-pixel
				// swatch height.
				float itemHeightForFont = (graphics.DpiY / 72.0f) * Font.Height;
				ItemHeight = (int)Math.Max(ColorBoxSize.Height, VSpacePixels + itemHeightForFont);
			}
		}

		/// <summary>
		/// Collects every public static property of the type whose getter returns Color; a null
		/// type yields an empty array, and Transparent is left out unless includeGray is true.
		/// </summary>
		public static Color[] ColorsFromStaticMembers(Type type, bool includeGray)
		{
			if(type == null)
				return new Color[0];
			
			PropertyInfo[] props = type.GetProperties(BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public);
			ArrayList colors = new ArrayList(props.Length);
			foreach (PropertyInfo prop in props)
			{
				MethodInfo getMethod = prop.GetGetMethod();
				if (getMethod != null && getMethod.ReturnType == typeof(Color))
				{
					Color color = (Color)prop.GetValue(null, null);
					if (includeGray || color != Color.Transparent)
					{
						colors.Add(color);
					}
				}
			}
			
			return (Color[])colors.ToArray(typeof(Color));
		}

		static string GetThemeColorName(string str)
		{
		    return ResourceManager.GetString(str);
		}
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        private static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorListBox", typeof(ColorListBox).Assembly);
                    _resourceMan = temp;
                }
                return _resourceMan;
    }

        }
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			ControlRendering cr = new ControlRendering(_serviceProvider, null);
			e.DrawBackground();
			// The background is painted before the index check, so a -1 index still clears the row
			// area.
			if (e.Index < 0)
				return;
			Color itemColor = Color.Empty;
			string itemStr = string.Empty;
			// Color items use their name as the caption. String-array items take their fill from
			// the HTML string and their caption from the resource keyed by the BaseColor member at
			// this row's index. Any other item shows its ToString text with no fill.
			if (Items[e.Index] is Color)
			{
				itemColor = (Color) Items[e.Index];
				itemStr = itemColor.Name;
			}
			else if (Items[e.Index] is string[])
			{
				itemColor = ColorTranslator.FromHtml(((string[])Items[e.Index])[0]);
				itemStr = GetThemeColorName(((GrapeCity.ActiveReports.Rdl.Themes.Colors.BaseColor)e.Index).ToString());
			}
			else if(Items[e.Index] != null)
				itemStr = Items[e.Index].ToString();

			var itemRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);
			DrawItemRectangle(e.State, e.Index, e.Graphics, itemRect);

			// The swatch sits 2 pixels in from the row's top-left corner and is five pixels
			// shorter than the row, so a 20-pixel row gives a 22×15 box.
			Rectangle colorRect = new Rectangle(ListItemTopAndLeftPadding, ListItemTopAndLeftPadding, ColorBoxSize.Width,
			                                    e.Bounds.Height - (ListItemTopAndLeftPadding + ColorBoxBottomPadding));
			colorRect.Offset(e.Bounds.Location);
			if (!itemColor.IsEmpty)
			{
				using (Brush b = new SolidBrush(itemColor))
				{
					e.Graphics.FillRectangle(b, colorRect);
				}
			}
			using (Pen p = new Pen(Color.Black))
			{
				e.Graphics.DrawRectangle(p, colorRect);
			}
			
			// The caption starts four pixels right of the swatch and 2 pixels below the row top.
			Rectangle textRect = new Rectangle(colorRect.Right + ColorBoxTextSpacePixels, ListItemTopAndLeftPadding + e.Bounds.Y,
				                                  e.Bounds.Width - (colorRect.Right + ColorBoxTextSpacePixels),
			                                  e.Bounds.Height - ListItemTopAndLeftPadding);
			using (SolidBrush b = new SolidBrush(ForeColor))
			{
				cr.DrawString(e.Graphics, itemStr, Font, b, textRect);
			}
			e.DrawFocusRectangle();
		}
	}
}
