/*
 * Lays out a parallel-coordinates chart whose value axes stand vertically. The base view drives it
 * through three overrides. The layout policy comes from the built-in policy collection, with the
 * default vertical policy as a fallback. Axis views are built by each axis definition's own view
 * builder and kept only when they are vertical and of the parallel line kind. Scroll setup copies
 * view sizes and scrollbar visibility from the parallel and axis options into the inherited
 * fields.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Chart.Components;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.Chart;

	public class _VerticalXyParallelCoordinateSystemView : _BaseParallelCoordinateSystemView<ILineParallelAxisView>, IXyParallelCoordinateSystemView
	{

		public _VerticalXyParallelCoordinateSystemView(ILayoutView ownerView, IParallelCoordinateSystemDefinition coordinateSystemDefinition):base(ownerView, coordinateSystemDefinition){
		}
		protected override ICoordinateSystemViewLayoutPolicy _getLayoutPolicy(){
			List<GrapeCity.DataVisualization.Options.IConfigPluginOption> plugins=this._definition._plotAreaOption.plugins;
			PluginCollection pluginCollection=this._definition._pluginCollection;
			ICoordinateSystemViewLayoutPolicy coordinateSystemViewLayoutPolicy=_BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._defaultBuildInCoordinateSystemLayoutBuilderCollection()._coordinateSystemLayoutPolicy(this, plugins, pluginCollection);
			if((ICoordinateSystemViewLayoutPolicy)null != (ICoordinateSystemViewLayoutPolicy)coordinateSystemViewLayoutPolicy){
				return coordinateSystemViewLayoutPolicy;
			}
			else{
				return (ICoordinateSystemViewLayoutPolicy)(new _DefaultVerticalXyParallelCoordinateSystemViewLayoutPolicy());
			}
		}
		/// <summary>
		/// Every failed step yields null: the definition has no IAxisViewBuilder, the builder
		/// returns no view, the orientation is not vertical, or the view is not an
		/// ILineParallelAxisView.
		/// </summary>
		protected override ILineParallelAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition){
			IAxisViewBuilder iAxisViewBuilder=axisDefinition.queryInterface("IAxisViewBuilder") as IAxisViewBuilder;
			IAxisView axisView=(IAxisView)null;
			if((IAxisViewBuilder)null == (IAxisViewBuilder)iAxisViewBuilder){
				return (ILineParallelAxisView)null;
			}
			else{
				axisView=(IAxisView)iAxisViewBuilder.buildAxisView(coordinateSystemView, axisDefinition);
				if((IAxisView)null != (IAxisView)axisView){
				}
				else{
					return (ILineParallelAxisView)null;
				}
				if(axisView._getDefinition()._orientation == Orientation.Vertical){
				}
				else{
					return (ILineParallelAxisView)null;
				}
				if((object)axisView is ILineParallelAxisView){
					return (ILineParallelAxisView)axisView;
				}
				else{
					return (ILineParallelAxisView)null;
				}
			}
		}
		protected override void _initScroll(){
			double?nullable=(double?)null;
			// Base initialisation runs first, so the option values applied below override what it
			// set.
			base._initScroll();
			IParallelAxisOption parallelAxisOption=this._definition._getParallelAxisOption();
			if((IParallelAxisOption)null != (IParallelAxisOption)parallelAxisOption && parallelAxisOption.xDirectionViewSize.HasValue){
				nullable=parallelAxisOption.xDirectionViewSize;
				this._horizontalViewSize=(double)nullable.Value;
			}
			// Every value axis writes the same fields, so the last axis in the list wins. With
			// view sizes 300 then 500, _verticalViewSize ends at 500. Scrollbar visibility is
			// copied even when viewSize has no value.
			using(List<ILineParallelAxisView>.Enumerator enumerator=this._valueAxisViews.GetEnumerator()){
				while(enumerator.MoveNext()){
					IAxisOption option=enumerator.Current._getDefinition()._option;
					nullable=option.viewSize;
					if(nullable.HasValue){
						nullable=option.viewSize;
						this._verticalViewSize=(double)nullable.Value;
					}
					this._verticalScrollbarVisible=option.scrollbarVisible;
				}
			}
		}
	}
}
