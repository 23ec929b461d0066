/*
 * Watermark text, font, color, angle and drawing-order settings, with a change notification on
 * each property set. Setters check their input: Text rejects null, FontFamily rejects null or
 * empty, and FontSize must lie in (0, 500]. Angle is normalized into the 0 to 360 range. Clone
 * copies the fields directly. CreateDefault sets values through the setters.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class WatermarkSettingsModel : ActiveModel
	{
		public string Text
		{
			get
			{
				return this._text;
			}
			set
			{
				// An empty string is allowed here. Only null is rejected.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				this.SetProperty<string>(() => this.Text, ref this._text, value, null);
			}
		}
		public string FontFamily
		{
			get
			{
				return this._fontFamily;
			}
			set
			{
				// An empty name also throws ArgumentNullException, not ArgumentException.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("value");
				}
				this.SetProperty<string>(() => this.FontFamily, ref this._fontFamily, value, null);
			}
		}
		public float FontSize
		{
			get
			{
				return this._fontSizePt;
			}
			set
			{
				// 0 and negative sizes are rejected, and 500 itself is allowed.
				if (value <= 0f || value > 500f)
				{
					throw new ArgumentOutOfRangeException("value", value, "Expected positive value below or equal to 500");
				}
				this.SetProperty<float>(() => this.FontSize, ref this._fontSizePt, value, null);
			}
		}
		public Color TextColor
		{
			get
			{
				return this._textColor;
			}
			set
			{
				this.SetProperty<Color>(() => this.TextColor, ref this._textColor, value, null);
			}
		}
		public float Angle
		{
			get
			{
				return this._angle;
			}
			set
			{
				// Worked values: 400 gives 40, and -30 gives 360 - 30 = 330. A negative multiple
				// of 360, such as -360, gives 360 - 0 = 360.
				float num = Math.Abs(value) % 360f;
				if (value < 0f)
				{
					num = 360f - num;
				}
				this.SetProperty<float>(() => this.Angle, ref this._angle, num, null);
			}
		}
		public bool DrawOver
		{
			get
			{
				return this._drawOver;
			}
			set
			{
				this.SetProperty<bool>(() => this.DrawOver, ref this._drawOver, value, null);
			}
		}

		/// <summary>
		/// Writes the fields directly, so the setters' checks and change notifications do not run
		/// for the copy.
		/// </summary>
		public WatermarkSettingsModel Clone()
		{
			return new WatermarkSettingsModel
			{
				_textColor = this._textColor,
				_text = this._text,
				_fontSizePt = this._fontSizePt,
				_fontFamily = this._fontFamily,
				_angle = this._angle,
				_drawOver = this._drawOver
			};
		}

		public static WatermarkSettingsModel CreateDefault()
		{
			// Goes through the setters, so these values are checked. DrawOver keeps its field
			// default of true.
			return new WatermarkSettingsModel
			{
				Text = "",
				FontFamily = "Arial",
				FontSize = 72f,
				TextColor = Color.Gray,
				Angle = 45f
			};
		}
		private string _text = string.Empty;
		private string _fontFamily = "";
		private Color _textColor = Color.Black;
		/// <summary>
		/// A plain new instance has size 0, a value the FontSize setter would reject. CreateDefault
		/// sets 72.
		/// </summary>
		private float _fontSizePt;
		private float _angle;
		private bool _drawOver = true;
	}
}
