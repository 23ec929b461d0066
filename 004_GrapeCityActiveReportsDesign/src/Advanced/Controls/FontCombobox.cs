/*
 * Combo box that draws each entry in the font it names, so the list previews the fonts. Each item
 * is drawn at 11 points, centred vertically and without wrapping. GetFont tries the family's
 * styles in the order regular, bold, italic, bold italic and uses the first one available. It
 * returns null if no style is available or the name cannot be loaded, and the item is then drawn
 * in the control's own family at 11 points.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class FontCombobox : AdvancedCombobox
    {
        public FontCombobox()
            : base()
        {
            InitializeComponent();
        }

        protected override void DrawItem(string name, DrawItemEventArgs e)
        {
            using (Brush foreBrush = new SolidBrush(this.ForeColor))
            {
                using (var strFormat = new StringFormat
                {
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap
                })
                using (Font defaultFont = new Font(Font.FontFamily, 11F, Font.Style))
                {
                    // GetFont may return null, which the using statement allows. The default font
                    // is drawn with instead, and any font created for the item is disposed after
                    // this one draw.
                    using (Font itemFont = GetFont(name, defaultFont.Size))
                    {
                        e.Graphics.DrawString(name, itemFont ?? defaultFont, foreBrush, e.Bounds, strFormat);
                    }
                }
            }
        }

        private Font GetFont(string item, float size)
        {
            try
            {
                // FontFamily throws for a name that is not installed, and the catch below turns
                // that into null instead of an exception during painting.
                using var family = new FontFamily(item);
                if (family.IsStyleAvailable(FontStyle.Regular))
                    return GetFont(item, size, FontStyle.Regular);
                else if (family.IsStyleAvailable(FontStyle.Bold))
                    return GetFont(item, size, FontStyle.Bold);
                else if (family.IsStyleAvailable(FontStyle.Italic))
                    return GetFont(item, size, FontStyle.Italic);
                else if (family.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                    return GetFont(item, size, FontStyle.Bold | FontStyle.Italic);
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        private Font GetFont(string family, float size, FontStyle style)
        {
            return new Font(family, size, style);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
        }
    }
}
