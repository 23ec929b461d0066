/*
 * Holds child elements in order and draws them inside a named group on the render engine. It is
 * both an element and a parent, so children can be created with this group as their parent. draw
 * opens the group with this element's class name, clipping and transform, draws each child in list
 * order, then closes the group. Nested groups therefore produce nested start and end pairs.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _GroupRenderEngineElement : GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IGroupRenderEngineElement, GrapeCity.DataVisualization.Chart.IRenderEngineElementParent
	{
		public _GroupRenderEngineElement(GrapeCity.DataVisualization.Chart.IRenderEngineElementParent parent, string className, GrapeCity.DataVisualization.Chart.IRegion clipping, GrapeCity.DataVisualization.Chart.IMatrix transform) : base(parent, clipping, transform)
		{
			// The class name is fixed at construction and passed to startRenderGroup on every
			// draw.
			this.className = className;
			
			
			// The list starts empty and the setter is private. Callers add children through the
			// list returned by the getter.
			children = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IRenderEngineElement>();
		}
		public string className
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._GroupRenderEngineElement, string>((GrapeCity.DataVisualization.Chart._GroupRenderEngineElement __this) => __this._className)(this);
			}
			private set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._GroupRenderEngineElement, string>((GrapeCity.DataVisualization.Chart._GroupRenderEngineElement __this, string value) => __this._className = value)(this, value);
			}
		}
		public System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IRenderEngineElement> children
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._GroupRenderEngineElement, System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IRenderEngineElement>>((GrapeCity.DataVisualization.Chart._GroupRenderEngineElement __this) => __this._children)(this);
			}
			private set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._GroupRenderEngineElement, System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IRenderEngineElement>>((GrapeCity.DataVisualization.Chart._GroupRenderEngineElement __this, System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IRenderEngineElement> value) => __this._children = value)(this, value);
			}
		}

		/// <summary>
		/// With no children, this still emits an empty start and end pair. If a child's draw
		/// throws, endRenderGroup is skipped.
		/// </summary>
		public override void draw(GrapeCity.DataVisualization.Chart.IRenderEngineApi renderEngine)
		{
			renderEngine.startRenderGroup(className, clipping, transform);
			// Changing children while this loop runs makes the List enumerator throw an
			// InvalidOperationException.
			foreach(var c in children)
			{
				c.draw(renderEngine);
			}
			renderEngine.endRenderGroup();
		}
		private string _className;
		private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IRenderEngineElement> _children;
	}
}
