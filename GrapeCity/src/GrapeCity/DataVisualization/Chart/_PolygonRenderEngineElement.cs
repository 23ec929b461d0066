/*
 * A polygon chart element that stores its vertex coordinates and paint settings when built, then
 * applies them to a render engine on each draw. Style values are read once in the constructor, so
 * setting new values on the style object afterwards does not change the element.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public class _PolygonRenderEngineElement : _RenderEngineElement, IPolygonRenderEngineElement, IRenderEngineElement
	{
		/// <summary>
		/// Parallel coordinate lists: vertex i is (xs[i], ys[i]). They are stored as given rather
		/// than copied, so later changes to the caller's lists affect what is drawn.
		/// </summary>
		private List<double> _xs;

		private List<double> _ys;

		/// <summary>
		/// Nullable so that an unset style value reaches the engine as null rather than a default.
		/// </summary>
		private double? _fillOpacity;

		private IColor _fill;

		private double? _strokeOpacity;

		private IColor _stroke;

		private double? _strokeWidth;

		private string _strokeDasharray;

		private bool? _scalingStroke;

		public List<double> xs
		{
			get
			{
				return _xs;
			}
			private set
			{
				_xs = value;
			}
		}

		public List<double> ys
		{
			get
			{
				return _ys;
			}
			private set
			{
				_ys = value;
			}
		}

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
		/// style is dereferenced at once and must not be null; xs and ys are not checked.
		/// </summary>
		public _PolygonRenderEngineElement(IRenderEngineElementParent parent, List<double> xs, List<double> ys, IStyle style, IRegion clipping, IMatrix transform)
			: base(parent, clipping, transform)
		{
			this.xs = xs;
			this.ys = ys;
			fillOpacity = style.fillOpacity;
			fill = style.fill;
			strokeOpacity = style.strokeOpacity;
			stroke = style.stroke;
			strokeWidth = style.strokeWidth;
			strokeDasharray = style.strokeDasharray;
			scalingStroke = style.scalingStroke;
		}

		/// <summary>
		/// Every paint property is assigned before rendering, nulls included, so no setting left on
		/// the shared engine by an earlier element carries into this polygon.
		/// </summary>
		public override void draw(IRenderEngineApi renderEngine)
		{
			renderEngine.fillOpacity = fillOpacity;
			renderEngine.fill = fill;
			renderEngine.strokeOpacity = strokeOpacity;
			renderEngine.stroke = stroke;
			renderEngine.strokeWidth = strokeWidth;
			renderEngine.strokeDasharray = strokeDasharray;
			renderEngine.scalingStroke = scalingStroke;
			// clipping and transform are the values kept by the base constructor.
			renderEngine.renderPolygon(xs, ys, clipping, transform);
		}
	}
}
