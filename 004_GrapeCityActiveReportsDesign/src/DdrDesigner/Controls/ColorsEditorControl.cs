/*
 * Edits a theme's color set through twelve color picker buttons and mirrors the choices into four
 * preview controls. Assigning Colors loads its HTML color strings into the pickers. Each picker's
 * change handler then updates the previews and writes the new hex value back into the same Colors
 * object. It also sets the dirty flag when the stored value really differs. Callers read IsDirty
 * to learn whether the user changed anything and call ResetIsDirtyState once they have taken the
 * edits.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    internal sealed partial class ColorsEditorControl : UserControl
    {
        /// <summary>
        /// Starts as a default set, so before any assignment the handlers compare against and write
        /// into this instance.
        /// </summary>
        private Colors _colors = new Colors();

        /// <summary>
        /// Set by any handler that stores a differing value; only ResetIsDirtyState clears it, and
        /// assigning Colors does not.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Colors is a class, so the assigned instance is kept by reference and picker edits change
        /// the caller's object itself; assigning null makes SetColors throw a
        /// NullReferenceException.
        /// </summary>
        internal Colors Colors
        {
            get => _colors;
            set
            {
                _colors = value;
                SetColors();
            }
        }

        public bool IsDirty => _isDirty;

        /// <summary>
        /// Lets the owner mark the current values as the new baseline after it has read or saved
        /// them.
        /// </summary>
        public void ResetIsDirtyState() => _isDirty = false;

        public ColorsEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pickers 1 to 4 take Dark1, Light1, Dark2 and Light2 in that order, not dark colors
        /// first; each string is parsed with ColorTranslator.FromHtml.
        /// </summary>
        private void SetColors()
        {
            colorPicker1.Color = ColorTranslator.FromHtml(_colors.Dark1);
            colorPicker2.Color = ColorTranslator.FromHtml(_colors.Light1);
            colorPicker3.Color = ColorTranslator.FromHtml(_colors.Dark2);
            colorPicker4.Color = ColorTranslator.FromHtml(_colors.Light2);
            colorPickerAccent1.Color = ColorTranslator.FromHtml(_colors.Accent1);
            colorPickerAccent2.Color = ColorTranslator.FromHtml(_colors.Accent2);
            colorPickerAccent3.Color = ColorTranslator.FromHtml(_colors.Accent3);
            colorPickerAccent4.Color = ColorTranslator.FromHtml(_colors.Accent4);
            colorPickerAccent5.Color = ColorTranslator.FromHtml(_colors.Accent5);
            colorPickerAccent6.Color = ColorTranslator.FromHtml(_colors.Accent6);
            // Accent pickers 7 and 8 carry Hyperlink and HyperlinkFollowed, so a picker's accent
            // number is not the theme slot it edits.
            colorPickerAccent7.Color = ColorTranslator.FromHtml(_colors.Hyperlink);
            colorPickerAccent8.Color = ColorTranslator.FromHtml(_colors.HyperlinkFollowed);
        }

        /// <summary>
        /// Dark1 becomes the text of preview 1 and the background of preview 2.
        /// ColorPicker2ColorChanged does the reverse with Light1, so the two previews show the pair
        /// both ways round.
        /// </summary>
        private void ColorPicker1ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.TextColor = colorPicker1.Color;
            colorsPreview2.BackgroundControl = colorPicker1.Color;
            var colorHex = ColorTranslator.ToHtml(colorPicker1.Color);
            // The comparison ignores case, so a stored "#ff0000" against "#FF0000" from ToHtml
            // counts as no change and leaves the dirty flag as it was.
            if (string.Compare(colorHex, Colors.Dark1, true) != 0)
            {
                Colors.Dark1 = colorHex;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Light1 is the background of preview 1 and the text of preview 2, mirroring
        /// ColorPicker1ColorChanged.
        /// </summary>
        private void ColorPicker2ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.BackgroundControl = colorPicker2.Color;
            colorsPreview2.TextColor = colorPicker2.Color;
            var colorHex = ColorTranslator.ToHtml(colorPicker2.Color);
            if (string.Compare(colorHex, Colors.Light1, true) != 0)
            {
                Colors.Light1 = colorHex;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Same crossing as Dark1 and Light1, but for Dark2 and Light2 on previews 3 and 4: Dark2
        /// is the text of preview 3 and the background of preview 4.
        /// </summary>
        private void ColorPicker3ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview3.TextColor = colorPicker3.Color;
            colorsPreview4.BackgroundControl = colorPicker3.Color;
            var colorHex = ColorTranslator.ToHtml(colorPicker3.Color);
            if (string.Compare(colorHex, Colors.Dark2, true) != 0)
            {
                Colors.Dark2 = colorHex;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Light2 is the text of preview 4 and the background of preview 3, completing the pairing
        /// with Dark2.
        /// </summary>
        private void ColorPicker4ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview4.TextColor = colorPicker4.Color;
            colorsPreview3.BackgroundControl = colorPicker4.Color;
            var colorHex = ColorTranslator.ToHtml(colorPicker4.Color);
            if (string.Compare(colorHex, Colors.Light2, true) != 0)
            {
                Colors.Light2 = colorHex;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Accent colors go to all four previews alike, because each preview draws the whole accent
        /// set over its own text and background pair.
        /// </summary>
        private void ColorPickerAccent1ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent1 = colorsPreview2.Accent1 = colorsPreview3.Accent1 = colorsPreview4.Accent1 = colorPickerAccent1.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent1.Color);
            if (string.Compare(colorHex, Colors.Accent1, true) != 0)
            {
                Colors.Accent1 = colorHex;
                _isDirty = true;
            }
        }

        private void ColorPickerAccent2ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent2 = colorsPreview2.Accent2 = colorsPreview3.Accent2 = colorsPreview4.Accent2 = colorPickerAccent2.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent2.Color);
            if (string.Compare(colorHex, Colors.Accent2, true) != 0)
            {
                Colors.Accent2 = colorHex;
                _isDirty = true;
            }
        }

        private void ColorPickerAccent3ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent3 = colorsPreview2.Accent3 = colorsPreview3.Accent3 = colorsPreview4.Accent3 = colorPickerAccent3.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent3.Color);
            if (string.Compare(colorHex, Colors.Accent3, true) != 0)
            {
                Colors.Accent3 = colorHex;
                _isDirty = true;
            }
        }

        private void ColorPickerAccent4ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent4 = colorsPreview2.Accent4 = colorsPreview3.Accent4 = colorsPreview4.Accent4 = colorPickerAccent4.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent4.Color);
            if (string.Compare(colorHex, Colors.Accent4, true) != 0)
            {
                Colors.Accent4 = colorHex;
                _isDirty = true;
            }
        }

        private void ColorPickerAccent5ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent5 = colorsPreview2.Accent5 = colorsPreview3.Accent5 = colorsPreview4.Accent5 = colorPickerAccent5.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent5.Color);
            if (string.Compare(colorHex, Colors.Accent5, true) != 0)
            {
                Colors.Accent5 = colorHex;
                _isDirty = true;
            }
        }

        private void ColorPickerAccent6ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent6 = colorsPreview2.Accent6 = colorsPreview3.Accent6 = colorsPreview4.Accent6 = colorPickerAccent6.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent6.Color);
            if (string.Compare(colorHex, Colors.Accent6, true) != 0)
            {
                Colors.Accent6 = colorHex;
                _isDirty = true;
            }
        }

        /// <summary>
        /// This picker shows as the seventh accent in the previews, but its value is stored as the
        /// theme's Hyperlink color.
        /// </summary>
        private void ColorPickerAccent7ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent7 = colorsPreview2.Accent7 = colorsPreview3.Accent7 = colorsPreview4.Accent7 = colorPickerAccent7.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent7.Color);
            if (string.Compare(colorHex, Colors.Hyperlink, true) != 0)
            {
                Colors.Hyperlink = colorHex;
                _isDirty = true;
            }
        }

        /// <summary>
        /// This picker shows as the eighth accent in the previews, but its value is stored as
        /// HyperlinkFollowed, the color for visited links.
        /// </summary>
        private void ColorPickerAccent8ColorChanged(object sender, System.EventArgs e)
        {
            colorsPreview1.Accent8 = colorsPreview2.Accent8 = colorsPreview3.Accent8 = colorsPreview4.Accent8 = colorPickerAccent8.Color;
            var colorHex = ColorTranslator.ToHtml(colorPickerAccent8.Color);
            if (string.Compare(colorHex, Colors.HyperlinkFollowed, true) != 0)
            {
                Colors.HyperlinkFollowed = colorHex;
                _isDirty = true;
            }
        }
    }
}
