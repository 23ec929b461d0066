namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Provides the implementation of the <see cref="IRectangleRenderEngineElement"/> interface.
	/// Represents the rectangle drawable rendering element.
	/// </summary>
	/// <exclude/>
	public class _RectangleRenderEngineElement : _RenderEngineElement, IRectangleRenderEngineElement
	{
		public _RectangleRenderEngineElement(
			IRenderEngineElementParent parent,
			double left,
			double top,
			double width,
			double height,
			IStyle style,
			IRegion clipping,
			IMatrix transform
		) : base (parent, clipping, transform)
		{
			// Geometry is fixed here, since its setters are private. The style values are read
			// once, so later reassignment of properties on the passed style does not reach this
			// element, while the public style setters on this element can still change it.
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
			// A null style throws a NullReferenceException here before any field beyond the
			// geometry is set.
			this.fillOpacity = style.fillOpacity;
			this.fill = style.fill;
			this.strokeOpacity = style.strokeOpacity;
			this.stroke = style.stroke;
			this.strokeWidth = style.strokeWidth;
			this.strokeDasharray = style.strokeDasharray;
			this.scalingStroke = style.scalingStroke;
		}

		private double _left;
        /// <summary>
        /// Gets or sets the 'left' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double left
		{
			get
			{
				return _left;
			}

			private set
			{
				_left = value;
			}
		}

		private double _top;
        /// <summary>
        /// Gets or sets the 'top' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double top
		{
			get
			{
				return _top;
			}

			private set
			{
				_top = value;
			}
		}

		private double _width;
        /// <summary>
        /// Gets or sets the 'width' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double width
		{
			get
			{
				return _width;
			}

			private set
			{
				_width = value;
			}
		}

		private double _height;
        /// <summary>
        /// Gets or sets the 'height' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double height
		{
			get
			{
				return _height;
			}

			private set
			{
				_height = value;
			}
		}

		/// <summary>
		/// Style values are nullable and are handed to the engine unchanged, so null is passed
		/// through to the engine instead of being replaced with a default here.
		/// </summary>
		private double? _fillOpacity;
        /// <summary>
        /// Gets or sets the 'fillOpacity' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double? fillOpacity
		{
			get
			{
				return _fillOpacity;
			}

			set
			{
				_fillOpacity = value;
			}
		}

		private IColor _fill;
        /// <summary>
        /// Gets or sets the 'fill' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public IColor fill
		{
			get
			{
				return _fill;
			}

			set
			{
				_fill = value;
			}
		}

		private double? _strokeOpacity;
        /// <summary>
        /// Gets or sets the 'strokeOpacity' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double? strokeOpacity
		{
			get
			{
				return _strokeOpacity;
			}

			set
			{
				_strokeOpacity = value;
			}
		}

		private IColor _stroke;
        /// <summary>
        /// Gets or sets the 'stroke' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public IColor stroke
		{
			get
			{
				return _stroke;
			}

			set
			{
				_stroke = value;
			}
		}

		private double? _strokeWidth;
        /// <summary>
        /// Gets or sets the 'strokeWidth' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public double? strokeWidth
		{
			get
			{
				return _strokeWidth;
			}

			set
			{
				_strokeWidth = value;
			}
		}

		private string _strokeDasharray;
        /// <summary>
        /// Gets or sets the 'strokeDasharray' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public string strokeDasharray
		{
			get
			{
				return _strokeDasharray;
			}

			set
			{
				_strokeDasharray = value;
			}
		}

		private bool? _scalingStroke;
        /// <summary>
        /// Gets or sets the 'scalingStroke' value.
        /// </summary>
        /// <exclude/>
        /// <since>R6.12.5</since>
		public bool? scalingStroke
		{
			get
			{
				return _scalingStroke;
			}

			set
			{
				_scalingStroke = value;
			}
		}

		/// <summary>
        /// Draws a rectangle element by means of the specified render engine.
        /// </summary>
        /// <param name="renderEngine">The render engine to draw this element.</param>
        /// <exclude/>
        /// <since>R6.12.5</since>
        public override void draw(IRenderEngineApi renderEngine)
		{
			// Nothing is drawn when either side is zero or negative, so a collapsed or inverted
			// rectangle is skipped silently rather than passed to the engine.
			if (this.width <= 0 || this.height <= 0) {
				return;
			}

			// Every style property is assigned on each draw, even when null, so values left on the
			// shared engine by an earlier element never carry over to this rectangle.
			renderEngine.fillOpacity = this.fillOpacity;
			renderEngine.fill = this.fill;
			renderEngine.strokeOpacity = this.strokeOpacity;
			renderEngine.stroke = this.stroke;
			renderEngine.strokeWidth = this.strokeWidth;
			renderEngine.strokeDasharray = this.strokeDasharray;
			renderEngine.scalingStroke = this.scalingStroke;
			// The rectangle draws with its own clipping and transform from the base element rather
			// than with engine state set by other elements.
			renderEngine.renderRect(this.left, this.top, this.width, this.height, this.clipping, this.transform);
		}
	}
}
