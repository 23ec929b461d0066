using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    internal class FontCombobox : AdvancedComboboxControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="FontCombobox"/> class.
        /// </summary>
        public FontCombobox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each entry is drawn in its own face at a fixed 11 pt; the style of the control's font is
        /// used only when the family cannot be loaded.
        /// </summary>
        protected override void DrawItem(string item, DrawItemEventArgs e)
        {
            using(Brush textBrush = new SolidBrush(ForeColor))
            using (var format = new StringFormat()
            {
                LineAlignment = StringAlignment.Center,
                FormatFlags = StringFormatFlags.NoWrap
            })
            using (var source = new Font(Font.FontFamily, 11, Font.Style))
            using (var itemFont = GetFont(item, source.Size))
            {
                // GetFont returns a new Font that is disposed after drawing; when it returns null the
                // fallback in the control's family is drawn instead.
                e.Graphics.DrawString(item, itemFont ?? source, textBrush, e.Bounds,
                    format);
            }
        }

        /// <summary>
        /// Tries the styles in order Regular, Bold, Italic, Bold Italic, so a family without a
        /// regular face still previews in one it has. Returns null if none is available or the
        /// family name throws.
        /// </summary>
        private Font GetFont(string fontFamilyName, float fontSize)
        {
            try
            {
                using (var fontFamily = new FontFamily(fontFamilyName))
                {
                    if (fontFamily.IsStyleAvailable(FontStyle.Regular))
                        return GetFont(fontFamilyName, fontSize, FontStyle.Regular);
                    if (fontFamily.IsStyleAvailable(FontStyle.Bold))
                        return GetFont(fontFamilyName, fontSize, FontStyle.Bold);
                    if (fontFamily.IsStyleAvailable(FontStyle.Italic))
                        return GetFont(fontFamilyName, fontSize, FontStyle.Italic);
                    if (fontFamily.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                        return GetFont(fontFamilyName, fontSize, FontStyle.Bold | FontStyle.Italic);
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        private Font GetFont(string fontFamilyName, float fontSize, FontStyle fontStyle)
        {
            return new Font(fontFamilyName, fontSize, fontStyle);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        }
        #endregion
    }
}
