/*
 * Holds the colour for one overlay view. Until _applyPaletteColor copies the view's colour, or
 * when that colour is null, _baseColor returns the default style colour.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Runtime.CompilerServices;
	using GrapeCity.DataVisualization.TypeScript;

	public class _OverlayShader
	{
		private readonly IOverlayView _view;
		private IColor _baseColorValue;
		public IColor _baseColor
		{
			get
			{
				if (this._baseColorValue == null)
				{
					return _CssColor._defaultStyleColor();
				}

				return this._baseColorValue;
			}
		}

		public void _applyPaletteColor()
		{
			this._baseColorValue = this._view._getColor();
		}

		public _OverlayShader(IOverlayView overlayView)
		{
			this._view = overlayView;
		}
	}
}
