/*
 * Holds a view's layout rectangle, set through _updateRectangle and starting from a read-only
 * default, and makes the view visible only when both the rectangle and the base view allow it. A
 * separate result type stores the size from an element measurement.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _RectangleView<TOwnerView> : _BaseView<TOwnerView>, IRectangleView
		where TOwnerView : IView
	{

		private IRectangle _rectangle;
		public _RectangleView( TOwnerView ownerView ) : base( ownerView ) { this._rectangle = Rect.ReadOnlyRect; }
		public IRectangle _getRectangle() { return _rectangle; }
		public void _updateRectangle( IRectangle rectangle ) { _rectangle = rectangle.clone(); }
		/// <summary>
		/// A width or height of zero or below hides the view whatever the base reports, so a 0×50
		/// rectangle is invisible.
		/// </summary>
		override public bool _isVisible() { var rectangle = _getRectangle(); return !( ( rectangle.width <= 0d ) || ( rectangle.height <= 0d ) ) && base._isVisible(); }
	}

	/// <summary>
	/// Represents the result of calculating the sizes of elements
	/// </summary>
	public class _RectangleViewMetricsResult : IRectangleViewMetricsResult
	{


		ISize _sizeValue;
		public _RectangleViewMetricsResult( ISize size ) { Size = size.clone(); }
		public ISize Size { get { return _sizeValue; } private set { _sizeValue = value; } }
	}

}
