/*
 * Builds at most one coordinate item view for a line or needle annotation definition.
 * _buildOverlayItemViews stops at the first group view once the option has both a start and an
 * end. _createOverlayItemView picks the item class from _type(), then seeds its endpoints from the
 * option's start and end after passing them through _parseExcelExpression.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _CartesianLineCoordinateAnnotationOverlayView : _CartesianAnnotationOverlayView<ICartesianPlotView>
	{
		public _CartesianLineCoordinateAnnotationOverlayView(ICartesianPlotView ownerView, ILineAnnotationDefinition definition)
			:base(ownerView, definition)
		{

		}

		public ILineAnnotationDefinition _lineAnnotationOverlayDefinition()
		{
			return this._definition as ILineAnnotationDefinition;
		}


		protected ICartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianOverlayGroupView overlayGroupView)
		{
			// Returns null when _type() is neither "Line" nor "Needle", and then no endpoints are
			// set.
			var view = this.___newDoNotUseThisMethodDirectly(overlayGroupView);
			if (view != null)
			{
				view._setStart(view._parseExcelExpression(this._lineAnnotationOverlayDefinition()._getLineOverlayOption().start));
				view._setEnd(view._parseExcelExpression(this._lineAnnotationOverlayDefinition()._getLineOverlayOption().end));
			}


			return view;
		}
		private _CartesianLineCoordinateAnnotationOverlayItemView ___newDoNotUseThisMethodDirectly(ICartesianOverlayGroupView overlayGroupView)
		{

			var type = this._type();
			switch (type)
			{
				case ("Line"):
					return new _CartesianLineCoordinateLineAnnotationOverlayItemView(this, overlayGroupView);
				case ("Needle"):
					return new _CartesianLineCoordinateGaugeAnnotationOverlayItemView(this, overlayGroupView);
			}

			return null;
		}
		/// <override />
		public override void _buildOverlayItemViews()
		{
			base._buildOverlayItemViews();

			foreach (var overlayGroupView in this._getGroupViews())
			{
				var option = this._lineAnnotationOverlayDefinition()._getLineOverlayOption();
				// If either end is null, no group gets an item view.
				if (option.start != null && option.end != null)
				{
				var overlayItemView = this._createOverlayItemView(overlayGroupView);
				this._getAnnotationOverlayItemViews().push(overlayItemView);
				// Only the first group view gets an item.
				break;
				}
			}

		}

	}
}
