/*
 * Holds the chart's zoom settings: a zoom mode string, whether mouse-wheel and double-click
 * zooming are on, and a nested zoom-button option. The constructor sets every field to null and
 * then, when a JSON element is given, fills them through OptionSerializer.deserialize. The two
 * mouse flags read as true while unset, so a config that has no value for them acts as enabled.
 */
using System.Numerics;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// _ZoomConfigOption
	/// </summary>
	public class _ZoomConfigOption : _Option, IZoomConfigOption
	{
		private string _zoomMode;
		private bool? _enableMouseWheel;
		private bool? _enableMouseDoubleClick;
		/// <summary>
		/// Starts null, and nothing here replaces a null, so code reading zoomButtons must handle a
		/// missing button option.
		/// </summary>
		private IZoomButtonOption _zoomButtons;

		/// <summary>
		/// Zoom按钮的选项
		/// </summary>
		[JsonConverter(typeof(_OptionConverter), false, "_ZoomButtonOption")]
		public IZoomButtonOption zoomButtons
		{
			get
			{
				return this._zoomButtons;
			}
			set
			{
				if (this._zoomButtons != value)
				{
				    this._zoomButtons = value;
				}
			}
		}
		/// <summary>
		/// 图表缩放的模式
		/// </summary>
		[JsonConverter(typeof(_StringConverter), true)]
		public string zoomMode
		{
			get
			{
				return this._zoomMode;
			}
			set
			{
				if (this._zoomMode != value)
				{
				    this._zoomMode = value;
				}
			}
		}
		/// <summary>
		/// 开启或禁用绘图控件对MouseDoubleClick事件。
		/// </summary>
		[JsonConverter(typeof(_BooleanConverter), true)]
		public bool? enableMouseDoubleClick
		{
			get
			{
				// An unset flag reads as true, so this getter never returns null even though the
				// type is nullable; for example, a new object built without JSON yields true.
				if (this._enableMouseDoubleClick == null)
				{
					return true;
				}
				return this._enableMouseDoubleClick;
			}
			set
			{
				// While the field is null any value is stored, including null; once it is set,
				// only a differing value is written.
				if (this._enableMouseDoubleClick == null || this._enableMouseDoubleClick != value)
				{
					this._enableMouseDoubleClick = value;
				}
			}
		}
		/// <summary>
		/// 开启或禁用绘图控件的Mousewheel事件。
		/// </summary>
		[JsonConverter(typeof(_BooleanConverter), true)]
		public bool? enableMouseWheel
		{
			get
			{
				if (this._enableMouseWheel == null)
				{
					return true;
				}
				return this._enableMouseWheel;
			}
			set
			{
				if (this._enableMouseWheel == null || this._enableMouseWheel != value)
				{
					this._enableMouseWheel = value;
				}
			}
		}

		/// <summary>
		/// The base receives no JSON element; option is read only after the null defaults below are
		/// in place.
		/// </summary>
		public _ZoomConfigOption(JsonElement? option = default(JsonElement?), bool strictMode = false) : base(default(JsonElement?), strictMode)
		{
			this._enableMouseWheel = default(bool?);
			this._enableMouseDoubleClick = default(bool?);
			this._zoomButtons = null;
			this._zoomMode = null;
			if (option != null)
			{
				OptionSerializer.deserialize(this, option);
			}
		}
	}
}
