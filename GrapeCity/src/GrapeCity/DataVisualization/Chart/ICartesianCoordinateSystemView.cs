/*
 * Cartesian coordinate system view that lists horizontal and vertical axis views, reports
 * scrolling per direction and overall, gives an inner minimum size, and renders the cartesian
 * system.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianCoordinateSystemView : ICoordinateSystemView, IView
	{
		List<IAxisView> _getHorizontalAxisViews();
		List<IAxisView> _getVerticalAxisViews();
		ISizeOption _innerMinSize();
		bool _horizontalCanScroll();
		bool _verticalCanScroll();
		bool _canScroll();
		void _renderCartesianSystem(IRender render, IRenderContext context);
		/// <summary>
		/// Attaches an axis view for an axis option and a plot definition; isForwardDirection is
		/// null when omitted.
		/// </summary>
		IAxisView _attachAxisView(IAxisOption axisOption, IPlotDefinition plotDefinition, bool? isForwardDirection = null);

		/// <summary>
		/// Gets or sets the bar extension to use when rendering bars.
		/// </summary>
		_BarExtension _barExtension { get; set; }
	}
}
