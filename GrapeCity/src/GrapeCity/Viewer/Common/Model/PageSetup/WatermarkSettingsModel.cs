using System;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
    /// <summary>
    /// Setting for a page watermark
    /// </summary>
    public class WatermarkSettingsModel : ActiveModel
    {
        private float _fontSizePt;
        private float _angle;
        private string _text = string.Empty;
        private string _fontFamily = "";
        private Color _textColor = Color.Black;
        private bool _drawOver = true;

        public static WatermarkSettingsModel CreateDefault()
        {
            return new WatermarkSettingsModel
                   {
                       Text = "",
                       FontFamily = "Arial",
                       FontSize = 72,
                       TextColor = Color.Gray,
                       Angle = 45
                   };
        }

        /// <summary>
        /// Gets or sets the overlay text
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetProperty(() => Text, ref _text, value);
            }
        }

        /// <summary>
        /// Gets or sets the font family
        /// </summary>
        public string FontFamily
        {
            get
            {
                return _fontFamily;
            }
            set
            {
                // An empty string is also rejected here, although the field's initial value is
                // empty.
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
                SetProperty(() => FontFamily, ref _fontFamily, value);
            }
        }

        /// <summary>
        /// Gets or sets the font size expressed in units of pt (1/72 in)
        /// </summary>
        public float FontSize
        {
            get { return _fontSizePt; }
            set
            {
                // Valid range is (0, 500] pt. The field itself starts at 0 until a value is set,
                // as CreateDefault does with 72.
                if (value <= 0 || value > 500) throw new ArgumentOutOfRangeException("value", value, "Expected positive value below or equal to 500");
                SetProperty(() => FontSize, ref _fontSizePt, value);
            }
        }

        /// <summary>
        /// Gets or sets the text color
        /// </summary>
        public Color TextColor
        {
            get { return _textColor; }
            set { SetProperty(() => TextColor, ref _textColor, value); }
        }

        /// <summary>
        /// Gets or sets the angle of rotation of the overlay
        /// </summary>
        public float Angle
        {
            get { return _angle; }
            set
            {
                // Normalises to [0, 360). For example, -30 gives 330 and 725 gives 5. Note that
                // -360 gives 360, because 360 - 0 is not wrapped again.
                var sanitized = Math.Abs(value) % 360;
                if (value < 0)
                {
                    sanitized = 360 - sanitized;
                }

                SetProperty(() => Angle, ref _angle, sanitized);
            }
        }

        /// <summary>
        /// Gets or sets whether the watermark overlay will be drawn in front of or behind the page content.
        /// Defaults to true (overlay drawn in front of page).
        /// </summary>
        public bool DrawOver
        {
            get { return _drawOver; }
            set { SetProperty(() => DrawOver, ref _drawOver, value); }
        }

        /// <summary>
        /// Clone the current instance.
        /// </summary>
        public WatermarkSettingsModel Clone()
        {
            // Copies the fields directly so no change notifications are raised while building the
            // clone.
            return new WatermarkSettingsModel
                   {
                       _textColor = _textColor,
                       _text = _text,
                       _fontSizePt = _fontSizePt,
                       _fontFamily = _fontFamily,
                       _angle = _angle,
                       _drawOver = _drawOver
                   };
        }
    }
}
