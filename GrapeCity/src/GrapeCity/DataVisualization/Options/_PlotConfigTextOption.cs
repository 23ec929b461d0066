/*
 * Holds the text options for a plot configuration on top of the data label options it inherits,
 * and can fill them from a JSON element. Each public property has JSON converter attributes and a
 * setter that stores the value only when it differs. maxWidth and angle also pass the value
 * through validate first. The _get/_set pairs reach the same backing fields directly. The
 * constructor resets every field to its default before any JSON is read.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
#pragma warning disable 1591
	public class _PlotConfigTextOption : _DataLabelOption, IPlotConfigTextOption, IInternalPlotConfigTextOption
	{
		/// <summary>
		/// 表示位置
		/// </summary>
		private TextPosition? _position;
		/// <summary>
		/// Position is nullable and starts as null, and its setter stores any value, including
		/// null, without checks.
		/// </summary>
		[JsonConverter(typeof(_EnumConverter), true, typeof(TextPosition))]
		public TextPosition? position
		{
			#region "自社コード"
			get { return this._position; }
			set
			{
				if (this._position != value)
				{
					this._position = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// 配置
		/// </summary>
		private Placement _placement = Placement.Auto;
		/// <summary>
		/// The Placement.Auto passed as the converter's last argument is the same value the field
		/// starts with.
		/// </summary>
		[JsonConverter(typeof(_EnumConverter), true, typeof(Placement), Placement.Auto)]
		public Placement placement
		{
			#region "自社コード"
			get { return this._placement; }
			set
			{
				if (this._placement != value)
				{
					this._placement = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// プロットの現在の位置からの表示位置のオフセット
		/// </summary>
		private double _offset = 0;
		/// <summary>
		/// Offset starts at 0, the same number given as the converter's last argument.
		/// </summary>
		[JsonConverter(typeof(_NumberConverter), false, 0)]
		public double offset
		{
			#region "自社コード"
			get { return this._offset; }
			set
			{
				if (this._offset != value)
				{
					this._offset = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// プロットと表示位置の間を結ぶ線の位置のオプション false(auto)
		/// </summary>
		private LinePosition _linePosition = LinePosition.Auto;
		[JsonConverter(typeof(_EnumConverter), true, typeof(LinePosition), LinePosition.Auto)]
		public LinePosition linePosition
		{
			#region "自社コード"
			get { return this._linePosition; }
			set
			{
				if (this._linePosition != value)
				{
					this._linePosition = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// プロット と表示位置の間を結ぶ線の水平方向の幅。
		/// </summary>
		private double? _maxWidth;
		[JsonConverter(typeof(_NumberConverter), true)]
		[Validator(typeof(_NumberValidator), true, 0)]
		public double? maxWidth
		{
			#region "自社コード"
			get { return this._maxWidth; }
			set
			{
				// validate runs before the comparison, so both the change check and the stored
				// field use its result rather than the raw input.
				value = this.validate(value);
				if (this._maxWidth != value)
				{
					this._maxWidth = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// 線の角の角度
		/// </summary>
		private double? _angle;
		/// <summary>
		/// Angle is validated through the type named in its Validator attribute, not the number
		/// validator that maxWidth uses.
		/// </summary>
		[JsonConverter(typeof(_NumberOrNullOrAutoNumberConverter), true)]
		[Validator(typeof(_PlotConfigTextAngleValidator), false)]
		public double? angle
		{
			#region "自社コード"
			get { return this._angle; }
			set
			{
				value = this.validate(value);
				if (this._angle != value)
				{
					this._angle = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// プロットと表示位置の線のオプション
		/// </summary>
		private ILineStyleOption _connectingLine;
		[JsonConverter(typeof(_LineStyleOptionConverter), true)]
		public ILineStyleOption connectingLine
		{
			#region "自社コード"
			get { return this._connectingLine; }
			set
			{
				if (this._connectingLine != value)
				{
					this._connectingLine = value;
				}
			}
			#endregion
		}
#pragma warning disable 1591
		/// <summary>
		/// These pairs read and write the backing fields directly and skip validate, so
		/// _setMaxWidth and _setAngle store values that the public setters would first pass through
		/// validation.
		/// </summary>
		public TextPosition? _getPosition() { return this._position; }
		public void _setPosition(TextPosition? value) { this._position = value; }
		public Placement _getPlacement() { return this._placement; }
		public void _setPlacement(Placement value) { this._placement = value; }
		public double _getOffset() { return this._offset; }
		public void _setOffset(double value) { this._offset = value; }
		public LinePosition _getLinePosition() { return this._linePosition; }
		public void _setLinePosition(LinePosition value) { this._linePosition = value; }
		public double? _getMaxWidth() { return this._maxWidth; }
		public void _setMaxWidth(double? value) { this._maxWidth = value; }
		public double? _getAngle() { return this._angle; }
		public void _setAngle(double? value) { this._angle = value; }
		public ILineStyleOption _getConnectingLine() { return this._connectingLine; }
		public void _setConnectingLine(ILineStyleOption value) { this._connectingLine = value; }

		/// <summary>
		/// The base receives null instead of option, so the JSON is read only once, here, after
		/// this class's defaults are in place.
		/// </summary>
		public _PlotConfigTextOption(System.Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false)
			: base(null, strictMode)
		{
			this._angle = null;
			this._connectingLine = null;
			this._position = null;
			this._offset = 0;
			this._linePosition = LinePosition.Auto;
			this._placement = Placement.Auto;
			this._maxWidth = null;
			// With no option, the fields keep their defaults: position, maxWidth, angle and
			// connectingLine are null, offset is 0, and placement and linePosition are Auto.
			if (option.HasValue)
			{
				OptionSerializer.deserialize<_PlotConfigTextOption>(this, option, null);
			}
		}
#pragma warning restore 1591
	}
}
