using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// Update the DrawItem method for FontCombobox.
    /// </summary>
    internal class FontCombobox : AdvancedCombobox
    {
        #region Init

        /// <summary>
        /// The default constructor.
        /// </summary>
        public FontCombobox()
        {
            InitializeComponent();
        }

        #endregion Init

        #region Protected

        /// <summary>
        /// Update the default method for an owner draw combobox font.
        /// </summary>
        /// <param name="item">Item name.</param>
        /// <param name="e">DrawItemEventArgs parameters.</param>
        protected override void DrawItem(string item, DrawItemEventArgs e)
        {
            // Each font name in the list is drawn in its own face, vertically centered and on a
            // single line.
            using (Brush brush = new SolidBrush(ForeColor))
            {
                StringFormat stringFormat = new StringFormat
                {
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap
                };
                // The fallback is the control's own family at a fixed 11 points. It is used for
                // names for which no installed font can be created.
                using (var defaultFont = new Font(Font.FontFamily, 11f, Font.Style))
                using (var itemFont = GetFont(item, defaultFont.Size))
                {
                    // GetFont returns null when a family is missing or has none of the four basic
                    // styles. In that case the item is still drawn, using the fallback font.
                    e.Graphics.DrawString(item, itemFont ?? defaultFont, brush,
                        e.Bounds,
                        stringFormat);
                }
            }
        }

        /// <summary>
        /// Gets the first available installed font for font family and assigns it with font size.
        /// </summary>
        /// <param name="fontFamily">Font family to check.</param>
        /// <param name="size">Font size.</param>
        /// <returns>Default installed font</returns>
        private Font GetFont(string fontFamily, float size)
        {
            // Creating a family for a name that is not installed throws an exception. That case is
            // caught below and reported as null, so drawing can continue.
            try
            {
                using (FontFamily font = new FontFamily(fontFamily))
                {
                    // Styles are tried in this order: Regular, Bold, Italic, then Bold Italic. For
                    // example, a family that has only a bold face is drawn in bold.
                    if (font.IsStyleAvailable(FontStyle.Regular))
                    {
                        return GetFont(fontFamily, size, FontStyle.Regular);
                    }
                    if (font.IsStyleAvailable(FontStyle.Bold))
                    {
                        return GetFont(fontFamily, size, FontStyle.Bold);
                    }
                    if (font.IsStyleAvailable(FontStyle.Italic))
                    {
                        return GetFont(fontFamily, size, FontStyle.Italic);
                    }
                    if (font.IsStyleAvailable(FontStyle.Italic | FontStyle.Bold))
                    {
                        return GetFont(fontFamily, size, FontStyle.Italic | FontStyle.Bold);
                    }
                    // A family that offers none of these four styles is treated as unavailable.
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        private Font GetFont(string fontFamily, float size, FontStyle style)
        {
            return new Font(fontFamily, size, style);
        }

        #endregion Protected

        #region Component Designer generated code

        private IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
