/*
 * Describes one ellipse by its center and radii, together with a copy of its paint settings, and
 * replays them onto a render engine when drawn. The constructor copies each style value into the
 * element's own properties, so later changes to the style object are not seen, but the properties
 * can still be reassigned before drawing. draw first pushes all seven paint settings onto the
 * engine. It then asks the engine to render the ellipse with the clipping and transform held by
 * the base class.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// A leaf element with no children, created with its parent, geometry, style, clipping and
	/// transform all supplied up front.
	/// </summary>
	public class _EllipseRenderEngineElement : GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IEllipseRenderEngineElement
	{
		/// <summary>
		/// style is read straight away, so a null style throws a NullReferenceException. parent,
		/// clipping and transform go to the base class. The center and radii are not checked, so
		/// zero or negative radii reach the engine unchanged.
		/// </summary>
		public _EllipseRenderEngineElement(GrapeCity.DataVisualization.Chart.IRenderEngineElementParent parent, double cx, double cy, double rx, double ry, GrapeCity.DataVisualization.Chart.IStyle style, GrapeCity.DataVisualization.Chart.IRegion clipping, GrapeCity.DataVisualization.Chart.IMatrix transform) : base(parent, clipping, transform)
		{
			// Geometry is set only here, because the four geometry setters are private.
			this.CenterX = cx;
			this.CenterY = cy;
			this.RadiusX = rx;
			this.RadiusY = ry;
			
			// Each paint setting is copied once from style, including null values, and is not
			// linked to style afterwards.
			fillOpacity = style.fillOpacity;
			fill = style.fill;
			strokeOpacity = style.strokeOpacity;
			stroke = style.stroke;
			strokeWidth = style.strokeWidth;
			strokeDasharray = style.strokeDasharray;
			scalingStroke = style.scalingStroke;
		}
		/// <summary>
		/// Horizontal center, readable from outside but fixed after construction.
		/// </summary>
		public double CenterX
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._cx)(this);
			}
			private set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, double value) => __this._cx = value)(this, value);
			}
		}
		public double CenterY
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._cy)(this);
			}
			private set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, double value) => __this._cy = value)(this, value);
			}
		}
		/// <summary>
		/// Horizontal half-width. For example, CenterX 50 with RadiusX 20 spans x from 30 to 70,
		/// before any transform passed to the engine.
		/// </summary>
		public double RadiusX
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._rx)(this);
			}
			private set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, double value) => __this._rx = value)(this, value);
			}
		}
		/// <summary>
		/// Vertical half-height, kept separately from RadiusX so the shape can be an ellipse rather
		/// than only a circle.
		/// </summary>
		public double RadiusY
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._ry)(this);
			}
			private set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, double>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, double value) => __this._ry = value)(this, value);
			}
		}

		/// <summary>
		/// Backing field for fillOpacity. A null value is passed to the engine as null, and the
		/// engine decides what an unset value means.
		/// </summary>
		private System.Nullable<double> _fillOpacity;
		public System.Nullable<double> fillOpacity
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<double>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._fillOpacity)(this);
			}
			set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<double>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, System.Nullable<double> value) => __this._fillOpacity = value)(this, value);
			}
		}
		/// <summary>
		/// Backing field for the fill color, which stays null if the style had none.
		/// </summary>
		private GrapeCity.DataVisualization.Chart.IColor _fill;
		public GrapeCity.DataVisualization.Chart.IColor fill
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, GrapeCity.DataVisualization.Chart.IColor>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._fill)(this);
			}
			set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, GrapeCity.DataVisualization.Chart.IColor>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, GrapeCity.DataVisualization.Chart.IColor value) => __this._fill = value)(this, value);
			}
		}
		private System.Nullable<double> _strokeOpacity;
		public System.Nullable<double> strokeOpacity
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<double>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._strokeOpacity)(this);
			}
			set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<double>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, System.Nullable<double> value) => __this._strokeOpacity = value)(this, value);
			}
		}
		private GrapeCity.DataVisualization.Chart.IColor _stroke;
		public GrapeCity.DataVisualization.Chart.IColor stroke
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, GrapeCity.DataVisualization.Chart.IColor>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._stroke)(this);
			}
			set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, GrapeCity.DataVisualization.Chart.IColor>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, GrapeCity.DataVisualization.Chart.IColor value) => __this._stroke = value)(this, value);
			}
		}
		/// <summary>
		/// Backing field for strokeWidth. Like the other paint settings it is public and settable,
		/// so it can be changed after construction and before draw.
		/// </summary>
		private System.Nullable<double> _strokeWidth;
		public System.Nullable<double> strokeWidth
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<double>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._strokeWidth)(this);
			}
			set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<double>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, System.Nullable<double> value) => __this._strokeWidth = value)(this, value);
			}
		}
		/// <summary>
		/// Backing field for the dash pattern string, which is copied and forwarded as is without
		/// being parsed here.
		/// </summary>
		private string _strokeDasharray;
		public string strokeDasharray
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, string>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._strokeDasharray)(this);
			}
			set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, string>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, string value) => __this._strokeDasharray = value)(this, value);
			}
		}
		/// <summary>
		/// Backing field for scalingStroke, a nullable flag forwarded to the engine without being
		/// read here.
		/// </summary>
		private System.Nullable<bool> _scalingStroke;
		public System.Nullable<bool> scalingStroke
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<bool>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this) => __this._scalingStroke)(this);
			}
			set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement, System.Nullable<bool>>((GrapeCity.DataVisualization.Chart._EllipseRenderEngineElement __this, System.Nullable<bool> value) => __this._scalingStroke = value)(this, value);
			}
		}

		/// <summary>
		/// Every setting is assigned on the engine, null included, before renderEllipse reads it as
		/// current state. Because of this, these seven values left behind by an earlier element are
		/// always replaced.
		/// </summary>
		public override void draw(GrapeCity.DataVisualization.Chart.IRenderEngineApi renderEngine)
		{
			renderEngine.fillOpacity = fillOpacity;
			renderEngine.fill = fill;
			renderEngine.strokeOpacity = strokeOpacity;
			renderEngine.stroke = stroke;
			renderEngine.strokeWidth = strokeWidth;
			renderEngine.strokeDasharray = strokeDasharray;
			renderEngine.scalingStroke = scalingStroke;
			// Must come after the settings above. Moving it earlier would draw with whatever
			// settings the engine already held.
			renderEngine.renderEllipse(CenterX, CenterY, RadiusX, RadiusY, clipping, transform);
		}
		/// <summary>
		/// Backing fields for the geometry, written only through the private setters called by the
		/// constructor.
		/// </summary>
		private double _cx;
		private double _cy;
		private double _rx;
		private double _ry;
	}
}
