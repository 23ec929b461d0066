/*
 * Defines a nullable lower/upper Y pair and a view that wraps a Cartesian overlay view together
 * with its owning group view. Layout is forwarded to _layoutContent. The group view is fixed at
 * construction, and the overlay view becomes the owner reported as parent.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Either bound may be null, and nothing enforces that lowerY is at most upperY.
	/// </summary>
	public class _YValueRange
	{
		private double? _lowerY;
		private double? _upperY;
		public _YValueRange(double? lowerY, double? upperY)
		{
			this.lowerY = lowerY;
			this.upperY = upperY;
		}
		public double? lowerY
		{
			get
			{
				return this._lowerY;
			}
			set
			{
				this._lowerY = value;
			}
		}
		public double? upperY
		{
			get
			{
				return this._upperY;
			}
			set
			{
				this._upperY = value;
			}
		}
	}
	public class _CartesianOverlayGroupView : _BaseView<ICartesianOverlayView>, ICartesianOverlayGroupView, IView, IQueryInterface
	{
		private readonly ICartesianGroupView _groupView;

		/// <summary>
		/// The overlay view goes to the base class. The parent property returns it from the base's
		/// _ownerView.
		/// </summary>
		public _CartesianOverlayGroupView(ICartesianOverlayView overlayView, ICartesianGroupView groupView)
			: base(overlayView)
		{
			_groupView = groupView;
		}

		public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			_layoutContent(render, rectangle, context);
		}

		protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
		}

		public ICartesianGroupView _getCartesianGroupView()
		{
			return _groupView;
		}

		public IViewModel parent
		{
			get { return _ownerView; }
		}

		public ElementType ElementKind
		{
			get { return ElementType.OverlayItem; }
		}

		/// <summary>
		/// Returns null for every name, so this view answers no interface queries.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			return null;
		}
	}
}
