/*
 * Holds drawing state for chart render elements and replays it on a render engine. The reference
 * group keeps a style context, a viewport and a fixed size set at construction, plus offsets that
 * raise change notifications. The image and lines elements copy the style values they need into
 * their own properties when built, so reassigning that style's properties later does not change
 * them. Their draw methods first push those values onto the engine's state and then issue the
 * single render call that uses them.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ReferenceGroupRenderEngineElement : _GroupRenderEngineElement, IReferenceGroupRenderEngineElement
	{
		public _ReferenceGroupRenderEngineElement(IRenderEngineElementParent parent, string className, IRegion clipping, IMatrix transform, IStyle style, IRectangle viewport, double width, double height)
		 : base(parent,className, clipping, transform)
		{
			// Stores whatever _cloneOf returns for the given style, not the style argument itself.
			this._styleContext = _StyleCloneMaker._styleCloneMaker._cloneOf(style);
			this._viewport = viewport;
			this._width = width;
			this._height = height;
			// Offsets start at zero and are the only mutable state of this element; the viewport,
			// size and style context are readonly after construction.
			this._offsetX = 0.0;
			this._offsetY = 0.0;
		}

		private readonly IStyle _styleContext;

		private readonly IRectangle _viewport;

		private readonly double _width;

		private readonly double _height;

		private double _offsetX;

		private double _offsetY;




		public IStyle styleContext
		{
			get
			{
				return this._styleContext;
			}
		}




		public IRectangle viewport
		{
			get
			{
				return this._viewport;
			}
		}

		public double width
		{
			get
			{
				return this._width;
			}
		}

		public double height
		{
			get
			{
				return this._height;
			}
		}

		public double offsetX
		{
			get
			{
				return this._offsetX;
			}
			set
			{
					// Notifies only on an actual change, so setting 3.0 twice in a row raises one
					// "offsetX" notification. The string passed must match the property name for
					// listeners to recognise it.
					if (this._offsetX != value)
					{
						this._offsetX = value;
						this._onPropertyChanged("offsetX");
					}
			}
		}

		public double offsetY
		{
			get
			{
				return this._offsetY;
			}
			set
			{
					if (this._offsetY != value)
					{
						this._offsetY = value;
						this._onPropertyChanged("offsetY");
					}
			}
		}

		/// <summary>
		/// Empty here; both flush and dirty are virtual so derived elements can attach behaviour,
		/// and calling them on this class has no effect.
		/// </summary>
		public virtual void flush()
		{
		}

		public virtual void dirty()
		{
		}
	}




	public class _ImageRenderEngineElement : _RenderEngineElement , IImageRenderEngineElement
	{
		public _ImageRenderEngineElement(IRenderEngineElementParent parent, IImageInfo image, double left, double top, double width, double height, IStyle style, IRegion clipping, IMatrix transform)
		: base(parent, clipping, transform)
		{
			this.image = image;
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
			// Image opacity is taken from the style's fill opacity and stays null when that is
			// null.
			this.opacity = style.fillOpacity;
		}

		public IImageInfo image
		{
			get
			{
				return this._image;
			}
			private set
			{
				this._image = value;
			}
		}

		public double left
		{
			get
			{
				return this._left;
			}
			private set
			{
				this._left = value;
			}
		}

		public double top
		{
			get
			{
				return this._top;
			}
			private set
			{
				this._top = value;
			}
		}

		public double width
		{
			get
			{
				return this._width;
			}
			private set
			{
				this._width = value;
			}
		}

		public double height
		{
			get
			{
				return this._height;
			}
			private set
			{
				this._height = value;
			}
		}

		public double? opacity
		{
			get
			{
				return this._opacity;
			}
			set
			{
				this._opacity = value;
			}
		}

		public override void draw(IRenderEngineApi renderEngine)
		{
			// Set before renderImage so the engine draws with this element's opacity rather than a
			// value left in its state by an earlier element.
			renderEngine.fillOpacity = this.opacity;
			renderEngine.renderImage(this.image, this.left, this.top, this.width, this.height, this.clipping, this.transform);
		}


		private IImageInfo _image;

		private double _left;

		private double _top;

		private double _width;

		private double _height;

		private double? _opacity;
	}




	public class _LinesRenderEngineElement : _RenderEngineElement, ILinesRenderEngineElement
	{
		public _LinesRenderEngineElement(IRenderEngineElementParent parent, List<double> xs, List<double> ys, IStyle style, IRegion clipping, IMatrix transform)
		 : base(parent, clipping, transform)
		{
			// The lists are stored by reference, not copied, so changes the caller makes to them
			// afterwards show up on the next draw.
			this.xs = xs;
			this.ys = ys;
			this.strokeOpacity = style.strokeOpacity;
			this.stroke = style.stroke;
			this.strokeWidth = style.strokeWidth;
			this.strokeDasharray = style.strokeDasharray;
			this.scalingStroke = style.scalingStroke;
		}

		public List<double> xs
		{
			get
			{
				return this._xs;
			}
			private set
			{
				this._xs = value;
			}
		}

		public List<double> ys
		{
			get
			{
				return this._ys;
			}
			private set
			{
				this._ys = value;
			}
		}

		public double? strokeOpacity
		{
			get
			{
				return this._strokeOpacity;
			}
			set
			{
				this._strokeOpacity = value;
			}
		}

		public IColor stroke
		{
			get
			{
				return this._stroke;
			}
			set
			{
				this._stroke = value;
			}
		}

		public double? strokeWidth
		{
			get
			{
				return this._strokeWidth;
			}
			set
			{
				this._strokeWidth = value;
			}
		}

		public string strokeDasharray
		{
			get
			{
				return this._strokeDasharray;
			}
			set
			{
				this._strokeDasharray = value;
			}
		}

		public bool? scalingStroke
		{
			get
			{
				return this._scalingStroke;
			}
			set
			{
				this._scalingStroke = value;
			}
		}

		public override void draw(IRenderEngineApi renderEngine)
		{
			// Each of the five stroke settings is assigned, null included, before renderLines
			// runs, so the call sees this element's values and not those of a previously drawn
			// element.
			renderEngine.strokeOpacity = this.strokeOpacity;
			renderEngine.stroke = this.stroke;
			renderEngine.strokeWidth = this.strokeWidth;
			renderEngine.strokeDasharray = this.strokeDasharray;
			renderEngine.scalingStroke = this.scalingStroke;
			renderEngine.renderLines(this.xs, this.ys, this.clipping, this.transform);
		}


		private List<double> _xs;

		private List<double> _ys;

		private double? _strokeOpacity;

		private IColor _stroke;

		private double? _strokeWidth;

		private string _strokeDasharray;

		private bool? _scalingStroke;
	}

}
