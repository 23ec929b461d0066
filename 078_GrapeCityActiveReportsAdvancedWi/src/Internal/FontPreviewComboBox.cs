/*
 * A combo box that previews each item, a font family name, in its own typeface. DrawItem builds an
 * 11-point font from the control's family and style. It then asks GetFont for a font of the item's
 * family at that size and draws the name with it, falling back to the control-based font when
 * GetFont returns null. GetFont tries the styles Regular, Bold, Italic and Bold Italic in that
 * order and uses the first one the family supports.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Advanced.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    internal class FontPreviewComboBox : AdvancedComboboxControl
    {
        private IContainer components;

        public FontPreviewComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text is centred vertically in the item bounds and never wrapped; horizontal
        /// alignment stays at the default near edge.
        /// </summary>
        protected override void DrawItem(string item, DrawItemEventArgs e)
        {
            using (var brush = new SolidBrush(ForeColor))
            {
                StringFormat stringFormat = new StringFormat()
                {
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap,
                };
                // A fixed 11-point size gives every preview the same height whatever this.Font's
                // size is; only this.Font's family and style carry over.
                using (var font = new Font(this.Font.FontFamily, 11, this.Font.Style))
                {
                    // The font returned by GetFont is disposed after drawing.
                    using (var itemFont = GetFont(item, font.Size))
                    {
                        // Because of `itemFont ?? font`, a name that is not a usable family still
                        // shows, drawn in the control's own family.
                        e.Graphics.DrawString(item, itemFont ?? font, brush, e.Bounds, stringFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new Font that the caller must dispose. It returns null when the family offers
        /// none of the four tried styles, or when creating the FontFamily or Font throws, for
        /// example on an unknown family name.
        /// </summary>
        private Font GetFont(string fontFamilyName, float fontSize)
        {
            Font tmpFont;
            try
            {
                // This FontFamily only probes which styles exist and is disposed here; the
                // returned Font is built again from the name.
                using (var tmpFontFamily = new FontFamily(fontFamilyName))
                {
                    //Check the styles and see which one is available.
                    if (tmpFontFamily.IsStyleAvailable(FontStyle.Regular))
                    {
                        tmpFont = GetFont(fontFamilyName, fontSize, FontStyle.Regular);
                    }
                    else if (tmpFontFamily.IsStyleAvailable(FontStyle.Bold))
                    {
                        // This branch is reached only when Regular is missing; a family with just
                        // Bold and Bold Italic ends up Bold here.
                        tmpFont = GetFont(fontFamilyName, fontSize, FontStyle.Bold);
                    }
                    else if (tmpFontFamily.IsStyleAvailable(FontStyle.Italic))
                    {
                        tmpFont = GetFont(fontFamilyName, fontSize, FontStyle.Italic);
                    }
                    else if (tmpFontFamily.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                    {
                        tmpFont = GetFont(fontFamilyName, fontSize, FontStyle.Bold | FontStyle.Italic);
                    }
                    else
                    {
                        tmpFont = null;
                    }
                }
            }
            catch
            {
                //Font not valid, return a null font
                return null;
            }
            return tmpFont;
        }

        private Font GetFont(string fontFamilyName, float fontSize, FontStyle fontStyle)
        {
            return new Font(fontFamilyName, fontSize, fontStyle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
        }
    }
}
