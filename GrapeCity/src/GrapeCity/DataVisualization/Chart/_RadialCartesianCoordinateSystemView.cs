/*
 * Lays out and renders a radial cartesian coordinate system, where vertical axis views are drawn
 * as donut rings and horizontal ones are traversed as rays. _layoutContent asks the layout policy
 * for the plot rectangle and stores its center in centerPoint. _layoutPlotViews then hands that
 * center to each plot view before the base layout runs, so content layout must come first.
 * Rendering draws the axis donuts in two passes, one for the background fill and one for the inner
 * border stroke. A builder at the end creates _MirrorRadialCartesianCoordinateSystemView
 * instances.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using global::GrapeCity.DataVisualization.TypeScript;
	using System.Collections.Generic;
	
	public partial class _RadialCartesianCoordinateSystemView: _CartesianCoordinateSystemView,IRadialCartesianCoordinateSystemView
	{
		public _RadialCartesianCoordinateSystemView(ILayoutView ownerView,ICoordinateSystemDefinition coordinateSystemDefinition):base(ownerView,coordinateSystemDefinition){
			// Stays null until a layout pass gets a non-null result from the layout policy.
			this.centerPoint=null;
		}
		protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy () 
		{
			return new _DefaultRadialCartesianCoordinateSystemViewLayoutPolicy();
		}
		protected override void _layoutContent (IRender render, IRectangle rectangle, IRenderContext context) 
		{
			var t=this;
			var p=t._getLayoutPolicy()._layoutCoordinateSystem(render,rectangle,context,t);
			// If the policy returns null, the center from any earlier layout is kept.
			if(p!=null)
			{
				var plotLogicRect=p._plotLogicRect;
				this.centerPoint=plotLogicRect.center;
			}
			var horizontalAxesView=t._horizontalAxesView();
			var verticalAxesView=t._verticalAxesView();
			// Clearing before re-adding keeps axis views from piling up across repeated layout
			// passes.
			horizontalAxesView._clear();
			verticalAxesView._clear();
			// Axes whose scale model has no scale are left out of the collections and their
			// layout.
			t._getHorizontalAxisViews().filter((a)=>a._scaleModel._hasScale()).forEach((a)=>horizontalAxesView._add(a));
			t._getVerticalAxisViews().filter((a)=>a._scaleModel._hasScale()).forEach((a)=>verticalAxesView._add(a));
			verticalAxesView._layout(render,rectangle,context);
			horizontalAxesView._layout(render,rectangle,context);
			// The base layout runs last, after the center and the axis collections are ready.
			base._layoutContent(render,rectangle,context);
		}
		protected override void _layoutPlotViews (IRender render, IRectangle rectangle, IRenderContext context) 
		{
			var plotViews=this._getPlotViews();
			// Each plot view receives the same center, which is still null if no policy result was
			// ever obtained.
			for(var i = 0;i < plotViews.Length;i++)
			{
				((plotViews[i])as ICartesianPlotView)._setCenter(this.centerPoint);
			}
			base._layoutPlotViews(render,rectangle,context);
		}
		public override void _renderCartesianSystem (IRender render, IRenderContext context) 
		{
			// Label rendering passes skip the coordinate system entirely.
			if(context._renderLabel)
			{
				return;
			}
			render.beginTransform();
			render.strokeWidth = 0;
			_applyBackgroundStyle(render);
			// In the fill pass, rings are drawn only when the background style leaves a
			// non-transparent fill.
			if(!_ColorUtility._isTransparent(render.fill))
			{
				foreach(var current in _getVerticalAxisViews())
				{
					drawAxisDonut(render,(current)as IRadialAxisView);
				}
			}
			// The fill is cleared so the second pass strokes the ring outlines without filling
			// them again.
			_StyleUtility._applyFill(render,_CssColor.NoneColor());
			_applyInnerBorderStyle(render);
			var strokeWidth=render.strokeWidth;
			// The stroke width was reset to 0 earlier, so this border pass runs only if the inner
			// border style sets a positive width.
			if(strokeWidth.HasValue&&strokeWidth.GetValueOrDefault()>0)
			{
				foreach(var current in _getVerticalAxisViews())
				{
					drawAxisDonut(render,(current)as IRadialAxisView);
				}
			}
			render.restoreTransform();
		}
		void drawAxisDonut(IRender render,IRadialAxisView axisView)
		{
			// _innerRadius is a fraction of _radius; for example, with a _radius of 100 and an
			// _innerRadius of 0.4 the hole radius is 40.
			var innerRadius=axisView._innerRadius*axisView._radius;
			var radius=axisView._radius;
			var startAngle=axisView._startAngle();
			var sweep=axisView._sweep;
			var cx=axisView._cx;
			var cy=axisView._cy;
			render.drawDonut(cx,cy,radius,innerRadius,startAngle,sweep,null,null);
		}
		/// <summary>
		/// Calls the callback once for each horizontal axis view, cast to IRadialAxisView.
		/// </summary>
		public void _traverseRayAxisView<TContext> (ITraverseViewCallBack<IRadialAxisView,TContext> callback, TContext context) 
		{
			foreach(var current in _getHorizontalAxisViews())
			{
				callback((current)as IRadialAxisView,context);
			}
		}
		/// <summary>
		/// Calls the callback once for each vertical axis view, cast to IRadialAxisView.
		/// </summary>
		public void _traverseCircleAxisView<TContext> (ITraverseViewCallBack<IRadialAxisView,TContext> callback, TContext context) 
		{
			foreach(var current in _getVerticalAxisViews())
			{
				callback((current)as IRadialAxisView,context);
			}
		}
		/// <summary>
		/// Center of the plot logic rectangle from the last layout that got a policy result; read
		/// by _layoutPlotViews.
		/// </summary>
		IPoint centerPoint;
	}
	/// <summary>
	/// Has no fields; the shared _viewBuilder instance creates a new mirrored radial view on each
	/// call.
	/// </summary>
	public class _MirrorRadialCartesianCoordinateSystemViewBuilder: ICoordinateSystemViewBuilder{
		public ICoordinateSystemView _buildCoordinateSystemView (ILayoutView layoutView, ICoordinateSystemDefinition definition) 
		{
			return new _MirrorRadialCartesianCoordinateSystemView(layoutView,definition);
		}
		public static readonly _MirrorRadialCartesianCoordinateSystemViewBuilder _viewBuilder=new _MirrorRadialCartesianCoordinateSystemViewBuilder();
	}
}
