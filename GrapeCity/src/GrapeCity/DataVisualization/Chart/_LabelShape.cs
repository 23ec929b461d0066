/*
 * A chart label that measures its text through a render, caches the measured sizes until the text
 * changes, and draws a stroked background box with the text inside. Callers set the text and the
 * style options, then call _renderRefresh so the sizes exist before Box, Draw or _contain read
 * them. Default text and background styles are built once and shared by all instances. Each draw
 * clones them and applies this instance's options to the clone. The junction point comes from an
 * optional layouter, or else from the box center.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LabelShape : ILabelShapePrototype, IShapePrototype
	{
		protected string _text;
		protected ISize _size;
		protected ISize _textSize;
		/// <summary>
		/// These shared defaults are built lazily; the option values are applied to clones made by
		/// _cloneOf, not to these instances directly.
		/// </summary>
		private static IStyle _defaultTextStyle;
		private static IStyle _defaultBackgroundStyle;
		private _TextMetricsResult _tmr;
		/// <summary>
		/// Set by the constructor and by a text change, and cleared after a refresh; changing
		/// textStyle or backgroundStyle through their setters does not set it.
		/// </summary>
		protected bool _isDirty;
		/// <summary>
		/// Gets or sets the text area style of text.
		/// </summary>
		private GrapeCity.DataVisualization.Options.ITextStyleOption _textStyleOption;
		
		public GrapeCity.DataVisualization.Options.ITextStyleOption textStyle
		{
			get
			{
				return _textStyleOption;
			}
			set
			{
				_textStyleOption = value;
			}
		}
		/// <summary>
		/// Gets or sets the background area style of background.
		/// </summary>
		private GrapeCity.DataVisualization.Options.IStyleOption _backgroundStyleOption;
		
		public GrapeCity.DataVisualization.Options.IStyleOption backgroundStyle
		{
			get
			{
				return _backgroundStyleOption;
			}
			set
			{
				_backgroundStyleOption = value;
			}
		}
		/// <summary>
		/// Gets or sets the junction layouter of _LabelShape.
		/// </summary>
		private IJunctionLayouter _junctionLayouter;
		
		public IJunctionLayouter junctionLayouter
		{
			get
			{
				return _junctionLayouter;
			}
			set
			{
				_junctionLayouter = value;
			}
		}

		public _LabelShape(string text)
		{
			_tmr = null;
			_text = text;
			this._isDirty = true;
		}

		public string _getText()
		{
			return _text;
		}

		/// <summary>
		/// Sets the text of the label shape.
		/// </summary>
		/// <param name="value">The text.</param>
		public void _setText(string value)
		{
			// Only a real change marks the label dirty, so setting the same string does not force
			// a new measurement.
			if (_text != value)
			{
				_text = value;
				_dirty();
			}
		}

		protected void _dirty()
		{
			_isDirty = true;
		}

		/// <summary>
		/// The synchronized static method locks on the type, so concurrent first calls build a
		/// single shared default.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private static IStyle _getDefaultTextStyle()
		{
			if (_defaultTextStyle == null)
			{
				_defaultTextStyle = _StyleUtility._buildStyle();
				_defaultTextStyle.textFill = "#666666";
				_defaultTextStyle.fontSize = "16px";
			}
			return _defaultTextStyle;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private static IStyle _getDefaultBackgroundStyle()
		{
			if (_defaultBackgroundStyle == null)
			{
				_defaultBackgroundStyle = _StyleUtility._buildStyle(null, "none", null, "#666", 0d, null, null);
			}
			return _defaultBackgroundStyle;
		}

		protected IStyle _textStyle()
		{
			var result = _StyleCloneMaker._styleCloneMaker._cloneOf(_getDefaultTextStyle());
			_OptionUtility._applyTextStyleOption(result, this.textStyle);
			return result;
		}

		protected IStyle _backgroundStyle()
		{
			var result = _StyleCloneMaker._styleCloneMaker._cloneOf(_getDefaultBackgroundStyle());
			_OptionUtility._applyDataLabelStyleFromStyleOption(result, this.backgroundStyle);
			return result;
		}

		public virtual void _refresh(IRender render)
		{
			// Empty text gets zero sizes and returns early without clearing _isDirty;
			// _renderRefresh clears it afterward.
			if (_text.Length <= 0)
			{
				_textSize = new Size(0, 0);
				_size = new Size(0, 0);
				return;
			}
			render.beginTransform();
			_StyleUtility._applyAllStyle(render, this._textStyle());
			// The width is double.MaxValue, so the measurement is not limited by an available
			// width.
			var textSizeResult = this._measureMultiLineString(render, _text, double.MaxValue, GrapeCity.DataVisualization.Options.TextOverflow.Clip);
			var lineWidth = (double)this._backgroundStyle().strokeWidth;
			_textSize = textSizeResult.size.clone();
			_size = textSizeResult.size.clone();
			// The outer size adds one stroke width on each side, e.g. text 50x20 with stroke 1
			// gives 52x22.
			_size.width += lineWidth * 2;
			_size.height += lineWidth * 2;
			render.restoreTransform();
			this._isDirty = false;
		}

		protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, GrapeCity.DataVisualization.Options.TextOverflow overflow)
		{
			if (_tmr == null)
			{
				_tmr = new _TextMetricsResult();
			}
			return _tmr.measureMultiLineString(render, s, width, overflow);
		}

		public void _renderRefresh(IRender render)
		{
			if (_isDirty)
			{
				this._refresh(render);
			}
			// This is cleared here too, so an override of _refresh that leaves the flag set still
			// counts as refreshed.
			this._isDirty = false;
		}

		public virtual IRectangle Box()
		{
			return new Rect(0, 0, _size.width, _size.height);
		}

		public virtual void Draw(IRender render)
		{
			if (_text == "")
			{
				return;
			}
			//text background
			render.beginTransform();
			_StyleUtility._applyAllStyle(render, this._backgroundStyle());
			// The stroke width is read back from the render after the background style is applied,
			// and the rectangle is inset by half of it. For size 52x22 with stroke 1, this gives
			// (0.5, 0.5, 51, 21), so a centered stroke stays inside the box.
			var lineWidth = (double)render.strokeWidth.Value;
			var boxBackground = new Rect(lineWidth / 2, lineWidth / 2, _size.width - lineWidth, _size.height - lineWidth);
			render.drawRect(boxBackground.left, boxBackground.top, boxBackground.width, boxBackground.height);
			render.restoreTransform();
			//text
			var boxText = new Rect(lineWidth, lineWidth, _textSize.width, _textSize.height);
			render.beginTransform();
			_StyleUtility._applyAllStyle(render, this._textStyle());
			render.drawMultiLineString(_text, boxText, GrapeCity.DataVisualization.Options.TextOverflow.Wrap, GrapeCity.DataVisualization.Options.HAlign.Center);
			render.restoreTransform();
		}

		public virtual bool _contain(IPoint pt)
		{
			var size = _size;
			// Coordinates are local to the label; the left and top edges count as inside, but the
			// right and bottom edges do not.
			return pt.x >= 0
				&& pt.y >= 0
				&& pt.x < size.width
				&& pt.y < size.height;
		}

		public bool _containStroke(IPoint p)
		{
			// Always false, so hit tests can only match the label's area.
			return false;
		}

		public IPoint _junction(IMatrix matrix, PointAttachInfo info)
		{
			// Without a layouter, the junction is the box center passed through the matrix, e.g.
			// size 52x22 gives local (26, 11).
			if (junctionLayouter == null)
			{
				return _MatrixUtility._transformPoint(matrix, Box().center);
			}
			else
			{
				return junctionLayouter._getJunction(matrix, info);
			}
		}
	}
}
