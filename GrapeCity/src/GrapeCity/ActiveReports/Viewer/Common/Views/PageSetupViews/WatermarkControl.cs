/*
 * Editor for a page watermark. The constructor sets localized texts for the group box and labels.
 * BindToModel fills the font and size lists, then ties the text, font, size, color and angle
 * controls two-way to the view model's watermark properties. Color goes through the nested
 * adapter, which converts between the model's ARGB integer and the color box's Color.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews
{
    internal partial class WatermarkControl : UserControl
    {
        public WatermarkControl()
        {
            InitializeComponent();

            gbSettings.Text = PageSetupResources.WatermarkControl_WatermarkControl_Settings;
            lblAngle.Text = PageSetupResources.WatermarkControl_WatermarkControl_Angle;
            lblSize.Text = PageSetupResources.WatermarkControl_WatermarkControl_Size;
            lblColor.Text = PageSetupResources.WatermarkControl_WatermarkControl_Color;
            lblText.Text = PageSetupResources.WatermarkControl_WatermarkControl_Text;
            lblFont.Text = PageSetupResources.WatermarkControl_WatermarkControl_Font;
        }

        public void BindToModel(PageSetupViewModel model)
        {
            // The lists are filled before binding so the combo boxes already hold the values that
            // the font and size adapters select.
            FillFontsFamilyBox();
            FillFontSizesBox();
            model.TwoWayBind(tbText,
                m => m.WatermarkText, (t, v) => t.WatermarkText = v, new TextBoxAdapter(tbText, true));
            model.TwoWayBind(cbFontName,
                m => m.WatermarkFontFamily, (m, v) => m.WatermarkFontFamily = v, new ComboBoxValueAdapter<string>(cbFontName));
            model.TwoWayBind(cbFontSize,
                m => m.WatermarkFontSizeInPoints, (m, v) => m.WatermarkFontSizeInPoints = v, new ComboBoxValueAdapter<float>(cbFontSize));
            model.TwoWayBind(cbColor,
                m => m.WatermarkColorARGB, (m, v) => m.WatermarkColorARGB = v, new ColorComboBoxAdapter(cbColor));
            model.TwoWayBind(nudAngle,
                m => m.WatermarkRotationAngle, (m, s) => m.WatermarkRotationAngle = s, new NumericUpDownAdapter(nudAngle));
        }

        private void FillFontSizesBox()
        {
            cbFontSize.BeginUpdate();
            cbFontSize.Items.Clear();
            // The sizes are stored as float so each boxed item has the same type as the float
            // value bound to this box.
            float[] fontSizes = { 6, 8, 10, 11, 12, 13, 14, 16, 20, 24, 36, 48, 72 };
            cbFontSize.Items.AddRange(fontSizes.Cast<object>().ToArray());
            cbFontSize.EndUpdate();
        }

        private void FillFontsFamilyBox()
        {
            cbFontName.BeginUpdate();
            cbFontName.Items.Clear();
            var installedFonts = new InstalledFontCollection();
            cbFontName.Items.AddRange(installedFonts.Families.Select(family => family.Name).ToArray());
            // Preselects the first family; with no installed fonts the list is empty, and setting
            // index 0 throws.
            cbFontName.SelectedIndex = 0;
            cbFontName.EndUpdate();
        }

        /// <summary>
        /// Converts between the model's integer ARGB value and the ColorBox's Color in both
        /// directions, and reports user selections back as integers.
        /// </summary>
        internal class ColorComboBoxAdapter : ControlAdapter<int>
        {
            private readonly ColorBox _cb;

            public ColorComboBoxAdapter(ColorBox cb)
            {
                _cb = cb;
                _cb.SelectedValueChanged += ValueChanged;
            }

            private void ValueChanged(object by, EventArgs __)
            {
                // ToArgb packs alpha, red, green and blue into one int; Color.Empty gives 0, which
                // FromArgb turns back into transparent black rather than Empty.
                OnContentChanged(_cb.SelectedColor.ToArgb());
            }

            protected override void SetValueImpl(int val)
            {
                var c = Color.FromArgb(val);
                // Color equality also compares names, so a named color such as Color.Red differs
                // from Color.FromArgb(Color.Red.ToArgb()) and is reassigned even though its ARGB
                // value matches.
                if (!Equals(c, _cb.SelectedColor))
                {
                    _cb.SelectedColor = c;
                }
            }

            public override void Dispose()
            {
                // Unsubscribes from the box so its selection changes no longer go through this
                // adapter after disposal.
                _cb.SelectedValueChanged -= ValueChanged;
            }
        }
    }
}
