/*
 * Gives chart views a base render pass in which a view draws itself only on the context's current
 * z level. On that level it draws inside a render group built from its class name, clipping region
 * and transform; on any other level it still walks its children. Subclasses override the protected
 * hooks to supply the group data, the drawing and the child rendering.
 */
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.TS;
using static GrapeCity.DataVisualization.TypeScript.Utilities;
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseView<TOwnerView> : IView
		where TOwnerView : IView
	{
		protected readonly TOwnerView _ownerView;		
		#region pc3
		public IMatrix _transform { get; set; }
		public bool _visible { get; set; }
		public int _zLevel { get; set; }
		public int _zIndex { get; set; }
		#endregion
		public _BaseView(TOwnerView ownerView)
		{
			_transform = null;
			_visible = true;
			_zLevel = 0;
			_zIndex = 0;
			this._ownerView = ownerView;
		}

		protected virtual string _getClassName()
		{
			return null;
		}

		protected virtual IRegion _getClipping()
		{
			return null;
		}

		protected virtual void _drawView(IRender render, IRenderContext context)
		{

		}

		protected virtual void _renderChildren(IRender render, IRenderContext context)
		{

		}

		public IView _getOwnerView()
		{
			return _ownerView;
		}

		public virtual bool _isVisible()
		{
			return _visible;
		}

		public virtual void _render(IRender render, IRenderContext context)
		{
			// A hidden view returns before recording its z level, so neither it nor its children
			// render.
			if(!_isVisible())
			{
				return;
			}

			// Each positive level is recorded once in the context, since indexOf skips duplicates;
			// level 0 is never pushed.
			if(_zLevel > 0 && context._zLevels.indexOf(_zLevel) == -1)
			{
				context._zLevels.push(_zLevel);
			}

			// For example, with _zLevel 2 and _currentZLevel 0, the view skips its own drawing but
			// still renders its children, whose levels may match.
			if(_zLevel == context._currentZLevel)
			{
				render.drawGroup(_getClassName(), _getClipping(), _transform, (groupRender) =>
				{
					_drawView(groupRender, context);

					_renderChildren(render, context);
				});
			}
			else
			{
				_renderChildren(render, context);
			}
		}

		public virtual HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			return null;
		}

		public virtual IQueryInterface queryInterface(string name)
		{
			return null;
		}
	}
}
