/*
 * Defines the views that draw overlays on a chart plot. A generic base ties an overlay definition
 * to its owning plot view and supplies a lazily computed identity, a cached default style, color
 * lookup and interface queries. A cartesian subclass builds one overlay group view for each
 * cartesian group of the plot. It also lays out, draws and hit-tests its item views inside a
 * render transform. A small label-frame class passes its arguments straight to its base.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _CartesianOverlayView<TOwnerView, TDefinition> : _BaseOverlayView<TOwnerView, TDefinition>, ICartesianOverlayView where TOwnerView: ICartesianPlotView where TDefinition: IOverlayDefinition
	{
		private readonly System.Collections.Generic.List<ICartesianOverlayItemView> _items;
		/// <summary>
		/// Starts empty and is swapped for a new list on each call to _buildOverlayItemViews rather
		/// than added to.
		/// </summary>
		private System.Collections.Generic.List<ICartesianOverlayGroupView> _groups;

		public _CartesianOverlayView(
			TOwnerView ownerView,
			TDefinition definition
			) : base(
				ownerView,
				definition
				)
		{
			this._items = new System.Collections.Generic.List<ICartesianOverlayItemView>();
			this._groups = new System.Collections.Generic.List<ICartesianOverlayGroupView>();
		}
		public System.Collections.Generic.List<ICartesianOverlayGroupView> _getGroupViews()
		{
			return this._groups;
		}
		public System.Collections.Generic.List<ICartesianOverlayItemView> _itemViews()
		{
			return this._items;
		}
		public override void _buildOverlayItemViews()
		{
			// Assigning a fresh list discards any group views from an earlier build, so calling
			// this again does not duplicate groups.
			this._groups = this._createOverlayGroupViews();
		}
		protected System.Collections.Generic.List<ICartesianOverlayGroupView> _createOverlayGroupViews()
		{
			var _1 = new System.Collections.Generic.List<ICartesianOverlayGroupView>();
			// Visits every cartesian group view of the owning plot with a null context, and keeps
			// only the non-null overlay group views it creates.
			this._getCartesianPlotView()._traverseCartesianGroupView<ITraverseContext>(
				(a, b) =>
				{
					var _c = this._createOverlayGroupView(a);
					if (_c != null) {
						GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<ICartesianOverlayGroupView>(_1, new ICartesianOverlayGroupView[] { _c });
					}
				},
				null
				);
			return _1;
		}
		protected ICartesianOverlayGroupView _createOverlayGroupView(ICartesianGroupView cartesianGroupView)
		{
			return new _CartesianOverlayGroupView(
				this,
				cartesianGroupView
				);
		}
		protected override void _layoutContent(
			IRender render,
			IRenderContext context
			)
		{
			// Bracketing the loop with beginTransform and restoreTransform keeps any transform the
			// items apply from leaking into views laid out later.
			render.beginTransform();
			foreach (var _1 in this._itemViews()) {
				_1._layout(render, context);
			}
			render.restoreTransform();
		}
		protected override void _drawView(
			IRender render,
			IRenderContext context
			)
		{
			render.beginTransform();
			foreach (var _1 in this._itemViews()) {
				_1._render(render, context);
			}
			render.restoreTransform();
		}
		public override HitTestResult _hitTest(
			IPoint point,
			int currentZLevel,
			IPrediction<HitTestResult> prediction
			)
		{
			// The overlay answers only at its own z level; any other level yields null so the
			// caller can look elsewhere.
			if (this._zLevel != currentZLevel) {
				return null;
			}
			var _1 = this._itemViews();
			// Searches from the last item to the first, so the item drawn last, which sits on top,
			// wins; with three items, index 2 is tested first and the loop stops at the first
			// non-null result.
			var _2 = _1.Count - 1;
			HitTestResult _3 = null;
			while ( _2 >= 0 )
			{
				_3 = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<ICartesianOverlayItemView>(_1, _2)._hitTest(point, currentZLevel, prediction);
				if (_3 != null) {
					break;
				}
				_2--;
			}
			return _3;
		}
		public ICartesianPlotView _getCartesianPlotView()
		{
			// The cast holds because the class constraint requires TOwnerView to be an
			// ICartesianPlotView.
			return (ICartesianPlotView) this._ownerView;
		}
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseOverlayView<TOwnerView, TDefinition>:
		_BaseView<TOwnerView>,
		IOverlayView,
		IOverlayModel
		where TOwnerView: IPlotView
		where TDefinition: IOverlayDefinition
	{
		/// <summary>
		/// Caches the identity built in _id so the hash is computed only once.
		/// </summary>
		private string _id2;
		private IStyle _defaultStyle;
		protected readonly TDefinition _definition;
		abstract public void _buildOverlayItemViews();
		public _BaseOverlayView(TOwnerView plotView, TDefinition definition):
			base( plotView )
		{
			this._definition = definition;
		}
		public IStyle _getDefaultStyle()
		{
			// The default style is created on first request and reused afterwards.
			if (this._defaultStyle == null) {
				this._defaultStyle = this._createDefaultStyle();
			}
			return this._defaultStyle;
		}
		protected string _createIdentityContent()
		{
			// The identity joins the overlay option's type with the position of its raw option
			// among the plot configuration's overlays; for the second overlay the position string
			// is "1". The joined text is then hashed with an "overlay" prefix.
			var _1 = this._getDefinition()._getOption() as GrapeCity.DataVisualization.Options.IOverlayOption;
			// An option that is not an _Option gives null, which is then looked up among the
			// overlay options.
			object _3 = _1 is GrapeCity.DataVisualization.Options._Option ? (_1 as GrapeCity.DataVisualization.Options._Option).option() : null;
			var _2 =
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf<object>(
					GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<object, GrapeCity.DataVisualization.Options.IOverlayOption>(
						this._ownerView._getDefinition()._plotConfigOption.overlays,
						(a) =>
						{
							return a.option();
						}
						),
					_3
					);

			var _4 = GrapeCity.DataVisualization.TypeScript.Extensions.toString((object) _2);
			var _5 = _1.type + _4;
			return _Util.HashCode( "overlay" + _5 );
		}
		public abstract void useData();
		protected virtual IStyle _createDefaultStyle()
		{
			return _StyleUtility._buildStyle();
		}
		public virtual void _initializeStyle()
		{
		}
		public IColor _getColor()
		{
			return this._getColorIterator()._next( true );
		}
		private IColorIterator _getColorIterator()
		{
			// Uses the plot view's own color iterator when one is set, and otherwise falls back to
			// the plot area's shared iterator.
			var _1 = this._ownerView._getLayoutView()._getPlotAreaView();
			var _2 = this._ownerView._colorIterator;
			if (_2 == null) {
				var _3 = _1._colorIterator;
				return _3;
			} else {
				return _2;
			}
		}
		public void _layout(IRender render, IRenderContext context)
		{
			this._layoutContent( render, context );
		}
		abstract protected void _layoutContent(
			IRender render,
			IRenderContext context
			);
		public override HitTestResult _hitTest(
			IPoint point,
			int currentZLevel,
			IPrediction<HitTestResult> prediction
			)
		{
			// The base overlay never reports a hit; subclasses override this to test their items.
			return null;
		}
		public IOverlayDefinition _getDefinition()
		{
			return this._definition;
		}
		public IPlotView _getPlotView()
		{
			return (IPlotView) this._ownerView;
		}
		public string _id()
		{
			if (this._id2 == null) {
				// The owner's id is prefixed so that overlays on different plots get distinct ids.
				this._id2 = this._ownerView._id() + this._createIdentityContent();
			}
			return this._id2;
		}
		public override IQueryInterface queryInterface(string name)
		{
			// Requests for the overlay interfaces return this view, and every other name is passed
			// on to the definition.
			switch (name) {
				case "IOverlayView":
				case "IOverlayModel":
					return this;
				default:
					var _1 = this._definition;
					return _1.queryInterface(
						name
						);
			}
		}
		public GrapeCity.DataVisualization.Options.IOption option
		{
			get
			{
				return this._definition._getOption();
			}
		}
		public GrapeCity.DataVisualization.Options.ElementType type
		{
			get
			{
				return GrapeCity.DataVisualization.Options.ElementType.Overlay;
			}
		}
		public IViewModel parent
		{
			get
			{
				return (IViewModel) this._ownerView;
			}
		}
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Adds no behavior of its own and forwards the point view and line style option unchanged to
	/// the generic point data label frame.
	/// </summary>
	public class GeneralPointDataLabelFrame:
		_PointDataLabelFrame<ILabelShapePrototype>
	{
		public GeneralPointDataLabelFrame(
			IPointView pointView,
			GrapeCity.DataVisualization.Options.ILineStyleOption lineOpion
			):
			base(
				pointView,
				lineOpion
				)
		{
		}
	}
}
