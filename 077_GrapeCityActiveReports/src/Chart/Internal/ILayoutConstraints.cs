/*
 * Exposes a minimum size plus vertical and horizontal elasticity factors for layout.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System.Drawing;

	internal interface ILayoutConstraints
	{
		float VerticalElasticity { get; }
		float HorizontalElasticity { get; }
		SizeF MinSize { get; }
	}
}
