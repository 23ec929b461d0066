/*
 * Supplies the shared style and render gating for reference band overlay items. Each style getter
 * reads the owning overlay's definition option style and falls back to one default stroke style,
 * built on first use and then kept on the instance. Subclasses call these getters while drawing,
 * and rendering is skipped entirely during the label pass.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseReferenceBandCartesianOverlayItemView : _CartesianOverlayItemView<IReferenceBandCartesianOverlayView> , IReferenceBandCartesianOverlayItemView 
	{
		public _BaseReferenceBandCartesianOverlayItemView(
				IReferenceBandCartesianOverlayView overlayView,
				ICartesianOverlayGroupView overlayGroupView)
            : base(overlayView, overlayGroupView)
		{
		}

		public override void _render(IRender render, IRenderContext context)
		{
			// Reference band items draw nothing in the label pass, so the base render only runs
			// for the shape pass.
			if(!context._renderLabel)
			{
                base._render(render, context);
			}
		}

		public IReferenceBandCartesianOverlayView _cartesianReferenceBandOverlayView()
		{
            return _ownerView;
		}


		protected IColor _getStrokeColor()
		{
            var option = this._cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option.style;
            if (option != null && option.stroke != null)
			{
                return _OptionUtility._colorFromOption(option.stroke);
			}
			else
			{
				return _defaultStyle().stroke;
			}
		}
		protected IColor _getFillColor()
		{
			return this._cartesianReferenceBandOverlayView()._fillColor();
		}

		protected double? _getStrokeWidth()
		{
            var option = this._cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option.style;
            if (option != null && option.strokeWidth != null)
			{
                // Only the top component of the stroke width option is used, so other sides set in
                // the option have no effect here.
                return option.strokeWidth.top;
			}
			else
			{
				return _defaultStyle().strokeWidth;
			}
		}

		protected string _getStrokeDash()
		{
            var option = this._cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option.style;
            // An empty dash string counts as unset, so the default dash pattern applies instead.
            if (option != null && option.strokeDasharray != null && option.strokeDasharray != "")
			{
                return option.strokeDasharray;
			}
			else
			{
				return _defaultStyle().strokeDasharray;
			}
		}

		protected double? _getOpacity()
		{
            var option = this._cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option.style;
            if (option != null && option.opacity != null)
			{
                return option.opacity;
			}
			else
			{
				// Without an opacity option the fallback is the default style's fill opacity, not
				// a stroke value.
				return _defaultStyle().fillOpacity;
			}
		}

		protected IStyle _defaultStyle()
		{
			// The default is built once per item, and every getter that falls back shares it.
			if (_defaultStyleCache == null)
			{
				_defaultStyleCache = _StyleUtility._buildStrokeStyle(null, "#666666", 0, null, null);
			}
			return _defaultStyleCache;
		}
		private IStyle _defaultStyleCache;
	}
}
