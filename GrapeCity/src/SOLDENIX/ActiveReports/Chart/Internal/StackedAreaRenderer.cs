/*
 * Area renderer built with its variant flag set; drawing and legend are inherited unchanged.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class StackedAreaRenderer : AreaRenderer
	{
		public StackedAreaRenderer(LabelLayer model) : base(model, true)
		{
		}
	}
}
