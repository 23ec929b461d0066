/*
 * Shows an owner-drawn list of colors, each painted as a bordered swatch followed by a label.
 * Items come from one of two sources: the named static Color properties, sorted by hue, then
 * saturation, then brightness, or theme entries given as string arrays whose first element is an
 * HTML color. AddPaletteItems and AddThemeColors append to Items and set SelectedIndex to the
 * matching entry, or to -1 when nothing matches. OnDrawItem then reads each item back by its type
 * to pick the swatch color and label. ItemHeight is computed once in the constructor from the font
 * and the screen DPI.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal partial class ColorListBox : ListBoxEx
    {
        public ColorListBox(IServiceProvider serviceProvider, IThemeManager provider = null)
            :base(serviceProvider, provider)
        {
            // ColorBoxSize must be set before SetItemSize, which uses its Height as the minimum
            // item height.
            ColorBoxSize = new Size(22, 10);
            _serviceProvider = serviceProvider;
            // OwnerDrawFixed hands all painting to OnDrawItem and gives every row the same
            // ItemHeight.
            DrawMode = DrawMode.OwnerDrawFixed;
            SetItemSize();
            IntegralHeight = false;
        }

        /// <summary>
        /// Orders colors by Name in a case-sensitive comparison under the invariant culture.
        /// </summary>
        internal sealed class NamedColorComparer : IComparer
        {
            public static NamedColorComparer Singleton = new NamedColorComparer();

            private NamedColorComparer() { }
            
            public int Compare(Color x, Color y)
            {
                return string.Compare(x.Name, y.Name, false, CultureInfo.InvariantCulture);
            }

            int IComparer.Compare(object x, object y)
            {
                if (x is Color && y is Color)
                    return Compare((Color)x, (Color)y);
                // A non-Color argument compares equal to anything, so such items get no defined
                // order.
                return 0;
            }
        }
        internal sealed class HsbColorComparer : IComparer
        {
            public static HsbColorComparer Singleton = new HsbColorComparer();

            private HsbColorComparer() { }

            public int Compare(Color x, Color y)
            {
                // Each float component is scaled by 10^7 and truncated before subtracting. Hues
                // that differ by less than 1e-7 compare equal. Hue runs 0 to 360, so 359.9 scales
                // to 3,599,000,000, which is above int.MaxValue, so hue is scaled into a long and
                // only the sign of its difference is kept.
                int harmony = Math.Sign((long)(x.GetHue() * 10000000) - (long)(y.GetHue() * 10000000));
                // Saturation and brightness lie in 0 to 1, so their scaled values stay at or below
                // 10,000,000 and the int subtraction cannot overflow. For example, saturation 0.5
                // against 0.25 gives 5,000,000 - 2,500,000 = 2,500,000, so x sorts after y.
                if (harmony == 0)
                    harmony = (int)(x.GetSaturation() * 10000000) - (int)(y.GetSaturation() * 10000000);

                if (harmony == 0)
                    harmony = (int)(x.GetBrightness() * 10000000) - (int)(y.GetBrightness() * 10000000);

                return harmony;
            }

            int IComparer.Compare(object x, object y)
            {
                if (x is Color && y is Color)
                    return Compare((Color)x, (Color)y);
                return 0;
            }
        }

        /// <summary>
        /// Passes hasAutomatic as true, so the selected index is shifted by 1, or by 2 when
        /// hasAutoValue is set.
        /// </summary>
        public void AddPaletteItems(ColorPalette palette, Color selectedColor, bool includeSpecialColors, bool hasAutoValue) => 
            AddPaletteItems(palette, selectedColor, includeSpecialColors, hasAutoValue, true);

        /// <summary>
        /// Black, white and the grays have hue 0 and saturation 0, so they sort first by
        /// brightness, ahead of Red, which also has hue 0 but saturation 1.
        /// </summary>
        public static Color[] GetColors(bool includeSpecialColors)
        {
            Color[] colors = ColorsFromStaticMembers(typeof(Color), includeSpecialColors);
            Array.Sort(colors, HsbColorComparer.Singleton);
            return colors;
        }

        public void AddPaletteItems(ColorPalette palette, Color selectedColor, bool includeSpecialColors, bool hasAutoValue, bool hasAutomatic)
        {
            Color[] colors;
            int selectedIndex;
            // WebColors is the only palette accepted; any other value throws before Items is
            // touched.
            if (palette == ColorPalette.WebColors)
            {
                colors = GetColors(includeSpecialColors);
                selectedIndex = -1;
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(palette));
            }
            // Colors are appended after whatever Items already holds, so the offset is correct
            // only when exactly that many entries precede them.
            int indexOffset = hasAutomatic ? (hasAutoValue ? 2 : 1) : 0;
            for (int i = 0; i < colors.Length; i++)
            {
                Color color = colors[i];
                this.Items.Add(color);
                // An Empty selectedColor selects Transparent. When includeSpecialColors is false,
                // Transparent is filtered out and the index stays -1. A later match overwrites an
                // earlier one.
                if (color == selectedColor || (selectedColor == Color.Empty && color == Color.Transparent))
                {
                    selectedIndex = i + indexOffset;
                }
            }

            SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Stores each whole string array as the item and matches the selection on its first
        /// element parsed as an HTML color. No index offset is applied here.
        /// </summary>
        public void AddThemeColors(string[][] themeColors, Color selectedColor)
        {
            int selectedIndex = -1;
            for (int i = 0; i < themeColors.Length; i++)
            {
                var color = ColorTranslator.FromHtml(themeColors[i][0]);
                this.Items.Add(themeColors[i]);
                if (color == selectedColor)
                {
                    selectedIndex = i;
                }
            }

            SelectedIndex = selectedIndex;
        }

        private void SetItemSize()
        {
            // A Graphics for the screen (IntPtr.Zero) is used only to read DpiY and is disposed
            // right after.
            using (var grph = Graphics.FromHwnd(IntPtr.Zero))
            {
                // At 96 DPI with a Font.Height of 13, height is 96 / 72 * 13 ≈ 17.33, and
                // ItemHeight becomes 17 after truncation. The Max keeps rows at least as tall as
                // the swatch.
                var height = grph.DpiY / 72 * Font.Height;
                var colorBoxHeight = ColorBoxSize.Height;
                ItemHeight = (int)Math.Max(colorBoxHeight, 0d + height);
            }
        }
        /// <summary>
        /// Reads every public static property whose getter returns Color and invokes it with no
        /// instance. Transparent is dropped unless includeSpecialColors is set. A null type yields
        /// an empty array.
        /// </summary>
        public static Color[] ColorsFromStaticMembers(Type type, bool includeSpecialColors)
        {
            if (type == null)
            {
                return new Color[0];
            }

            PropertyInfo[] props = type.GetProperties(BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public);
            ArrayList colors = new ArrayList(props.Length);
            foreach (PropertyInfo prop in props)
            {
                var getter = prop.GetGetMethod();
                if (getter != null && getter.ReturnType == typeof(Color))
                {
                    Color color = (Color)prop.GetValue(null, null);
                    if (includeSpecialColors || color != Color.Transparent)
                    {
                        colors.Add(color);
                    }
                }
            }
            return (Color[])colors.ToArray(typeof(Color));
        }

        private static string GetThemeColorName(string colorValue)
        {
            return ResourceManager.GetString(colorValue);
        }

        /// <summary>
        /// Created on the first lookup and reused for later lookups.
        /// </summary>
        private static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceMan == null)
                {
                    _resourceMan = new ResourceManager("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorListBox", typeof(ColorListBox).Assembly);
                }
                return _resourceMan;
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // A new renderer is built for each item drawn.
            var _renderer = new ControlRendering(this._serviceProvider);
            e.DrawBackground();
            // A negative index, as happens with an empty list, gets only the background.
            if (e.Index < 0)
                return;

            Color color = Color.Empty;
            string text = string.Empty;

            if (this.Items[e.Index] is Color)
            {
                color = (Color)this.Items[e.Index];
                text = color.Name;
            }
            else if (this.Items[e.Index] is string[])
            {
                color = ColorTranslator.FromHtml(((string[])Items[e.Index])[0]);
                // The label is looked up by the item's position cast to BaseColor, not by its
                // content. Entry i is therefore named after BaseColor value i, whatever color it
                // holds.
                text = GetThemeColorName(((BaseColor)e.Index).ToString());
            }
            else if (this.Items[e.Index] != null)
            {
                text = this.Items[e.Index].ToString();
            }
            Rectangle focusRect = new Rectangle(
                e.Bounds.X, e.Bounds.Y,
                e.Bounds.Width - 1, e.Bounds.Height);
            DrawItemRectangle(e.State, e.Index, e.Graphics, focusRect);
            // The swatch is inset 2 pixels and is 5 pixels shorter than the row. With a 17-pixel
            // row it is 22 by 12 before being offset into the item bounds.
            Rectangle swatchRectangle = new Rectangle(
                2, 2, ColorBoxSize.Width, e.Bounds.Height - 5);
            swatchRectangle.Offset(e.Bounds.Location);

            // An Empty color skips the fill, but the border is still drawn, so plain text items
            // show an empty outlined box.
            if (!color.IsEmpty)
            {
                using (Brush brush = new SolidBrush(color))
                {
                    e.Graphics.FillRectangle(brush, swatchRectangle);
                }
            }

            using (Pen borderPen = new Pen(Color.Black))
            {
                e.Graphics.DrawRectangle(borderPen, swatchRectangle);
            }

            // The text starts 4 pixels right of the swatch and fills the rest of the row width.
            Rectangle textRect = new Rectangle(
                swatchRectangle.Right + 4, 2 + e.Bounds.Y,
                e.Bounds.Width - (swatchRectangle.Right + 4), e.Bounds.Height - 2);

            using (SolidBrush textBrush = new SolidBrush(this.ForeColor))
            {
                _renderer.DrawString(e.Graphics, text, this.Font, textBrush, textRect);
            }

            e.DrawFocusRectangle();
            
        }        
    }
}
