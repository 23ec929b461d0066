/*
 * Holds the placement, layout, visibility and style settings for the chart's zoom-in, zoom-out and
 * reset buttons. The constructor first fills each field with a default: right and bottom
 * alignment, vertical orientation, all buttons shown, a fresh style, and no margin or spacing.
 * Only then, when a JSON element is given, does it hand the object to
 * OptionSerializer.deserialize, so values read from the JSON overwrite those defaults. Each
 * property setter writes its field only when the new value differs; space also passes through
 * validate first, and style replaces null with a new style.
 */
using System.Numerics;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// _ZoomButtonOption
	/// </summary>
	public class _ZoomButtonOption : _Option, IZoomButtonOption
	{
		private HAlign _hAlign;
		private VAlign _vAlign;
		private IStyleOption _style;
		private bool _showButtons;
		private bool _showZoomInButton;
		private bool _showZoomOutButton;
		private bool _showZoomResetButton;
		private IMarginOption _margin;
		/// <summary>
		/// Null means no spacing was given; the constructor leaves it null until JSON or a caller
		/// supplies a value.
		/// </summary>
		private double? _space;
		private Orientation _orientation;

        /// <summary>
		/// Zoomin/Zoomout/Zoomreset按钮排列方向
		/// </summary>
		[JsonConverter(typeof(_EnumConverter), true, typeof(Orientation), Orientation.Vertical)]
		public Orientation orientation
		{
			get
			{
				return this._orientation;
			}
			set
			{
				if (this._orientation != value)
				{
					this._orientation = value;
				}
			}
		}
        /// <summary>
		/// 是否显示绘图控件的Zoom按钮
		/// </summary>
		[JsonConverter(typeof(_BooleanConverter), true, true)]
		public bool showButtons
		{
			get
			{
				return this._showButtons;
			}
			set
			{
				if (this._showButtons != value)
				{
					this._showButtons = value;
				}
			}
		}
        /// <summary>
		/// 是否显示绘图控件的ZoomIn按钮
		/// </summary>
		[JsonConverter(typeof(_BooleanConverter), true, true)]
		public bool showZoomInButton
		{
			get
			{
				return this._showZoomInButton;
			}
			set
			{
				if (this._showZoomInButton != value)
				{
					this._showZoomInButton = value;
				}
			}
		}
        /// <summary>
		/// 是否显示绘图控件的ZoomOut按钮
		/// </summary>
		[JsonConverter(typeof(_BooleanConverter), true, true)]
		public bool showZoomOutButton
		{
			get
			{
				return this._showZoomOutButton;
			}
			set
			{
				if (this._showZoomOutButton != value)
				{
					this._showZoomOutButton = value;
				}
			}
		}
        /// <summary>
		/// 是否显示绘图控件的ZoomReset按钮
		/// </summary>
		[JsonConverter(typeof(_BooleanConverter), true, true)]
		public bool showZoomResetButton
		{
			get
			{
				return this._showZoomResetButton;
			}
			set
			{
				if (this._showZoomResetButton != value)
				{
					this._showZoomResetButton = value;
				}
			}
		}
        /// <summary>
		/// 绘图控件中的ZoomButton的边距
		/// </summary>
		[JsonConverter(typeof(_MarginOptionConverter), false)]
		public IMarginOption margin
		{
			get
			{
				return this._margin;
			}
			set
			{
				if (this._margin != value)
				{
					this._margin = value;
				}
			}
		}

		/// <summary>
		/// The enum and boolean converter attributes on the other properties carry the same
		/// defaults the constructor assigns, such as Vertical, Right, Bottom and true.
		/// </summary>
		[JsonConverter(typeof(_NumberConverter), true)]
		[Validator(typeof(_NumberValidator), true, 0)]
		public double? space
		{
			get
			{
				return this._space;
			}
			set
			{
				// validate runs before the comparison, so both the equality check and the stored
				// field use the value the validator returns, not the raw input.
				value = this.validate(value);
				if (this._space != value)
				{
					this._space = value;
				}
			}
		}

		/// <summary>
		/// ZoomButton的水平对齐方式
		/// </summary>
		[JsonConverter(typeof(_EnumConverter), true, typeof(HAlign), HAlign.Right)]
		public HAlign hAlign
		{
			get
			{
				return this._hAlign;
			}
			set
			{
				if (this._hAlign != value)
				{
					this._hAlign = value;
				}
			}
		}

		/// <summary>
		/// ZoomButton的垂直对齐方式
		/// </summary>
		[JsonConverter(typeof(_EnumConverter), true, typeof(VAlign), VAlign.Bottom)]
		public VAlign vAlign
		{
			get
			{
				return this._vAlign;
			}
			set
			{
				if (this._vAlign != value)
				{
					this._vAlign = value;
				}
			}
		}

		/// <summary>
		/// ZoomButton的样式
		/// </summary>
		[JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
		public IStyleOption style
		{
			get
			{
				return this._style;
			}
			set
			{
				if (this._style != value)
				{
					// Assigning null stores a new default _StyleOption instead, so readers of
					// style get an object rather than null.
					if (value == null)
					{
						value = new _StyleOption();
					}
					this._style = value;
				}
			}
		}

		/// <summary>
		/// The base constructor receives no JSON element; option is read only at the end of this
		/// body, after the defaults below are set, so JSON values take precedence over them.
		/// </summary>
		public _ZoomButtonOption(JsonElement? option = default(JsonElement?), bool strictMode = false) : base(default(JsonElement?), strictMode)
		{
			this._space = default(double?);
			this._hAlign = HAlign.Right;
			this._vAlign = VAlign.Bottom;
			this._style = new _StyleOption();
			this._showButtons = true;
			this._showZoomInButton = true;
			this._showZoomOutButton = true;
			this._showZoomResetButton = true;
			// Margin starts null, unlike style, and its setter has no replacement for null, so a
			// null margin stays null.
			this._margin = null;
			this._orientation = Orientation.Vertical;
			// Without a JSON element the object keeps exactly the defaults assigned above.
			if (option != null)
			{
				OptionSerializer.deserialize(this, option);
			}
		}
	}
}
