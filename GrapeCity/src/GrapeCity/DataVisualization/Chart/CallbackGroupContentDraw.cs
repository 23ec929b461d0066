/*
 * Callback given an IRender to draw group content into, returning nothing.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate void CallbackGroupContentDraw(IRender render);
}
