/*
 * Holds one straight segment with stroke settings copied from a style at construction. When drawn,
 * it loads those settings into the render engine, then asks the engine to render the line with the
 * element's clipping and transform.
 */
#nullable disable

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineRenderEngineElement : _RenderEngineElement, ILineRenderEngineElement, IRenderEngineElement
	{
		public _LineRenderEngineElement(IRenderEngineElementParent parent, double x1, double y1, double x2, double y2, IStyle style, IRegion clipping, IMatrix transform) : base(parent, clipping, transform)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
			// Style values are read only here; after construction they change only through the
			// setters below.
			strokeOpacity = style.strokeOpacity;
			stroke = style.stroke;
			strokeWidth = style.strokeWidth;
			strokeDasharray = style.strokeDasharray;
			scalingStroke = style.scalingStroke;
		}

		public double x1
		{
			get; private set;
		}
		public double y1
		{
			get; private set;
		}
		public double x2
		{
			get; private set;
		}
		public double y2
		{
			get; private set;
		}
		public double? strokeOpacity
		{
			get; set;
		}
		public IColor stroke
		{
			get; set;
		}
		public double? strokeWidth
		{
			get; set;
		}
		public string strokeDasharray
		{
			get; set;
		}
		public bool? scalingStroke
		{
			get; set;
		}
		public override void draw(IRenderEngineApi renderEngine)
		{
			// A zero-length segment, such as (3,4) to (3,4), returns before touching the engine,
			// so the engine keeps whatever stroke state it already had.
			if (x1 == x2 && y1 == y2)
				return;
			// The engine's stroke state must be set before renderLine, which draws with it; null
			// values are passed through as they are.
			renderEngine.strokeOpacity = strokeOpacity;
			renderEngine.stroke = stroke;
			renderEngine.strokeWidth = strokeWidth;
			renderEngine.strokeDasharray = strokeDasharray;
			renderEngine.scalingStroke = scalingStroke;
			renderEngine.renderLine(x1, y1, x2, y2, clipping, transform);
		}
	}
}
