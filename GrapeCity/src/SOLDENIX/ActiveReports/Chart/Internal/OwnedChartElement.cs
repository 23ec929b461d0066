/*
 * Layout element that keeps the renderer given at construction, exposes it read-only, and leaves
 * drawing to the base class.
 */
namespace GrapeCity.ActiveReports.Chart.Internal;

internal class OwnedChartElement: LayoutElement
{
	private ChartRenderer2 owner;

	public OwnedChartElement(ChartRenderer2 renderer)
	{
		this.owner = renderer;
	}

	public ChartRenderer2 Owner
	{
		get
		{
			return owner;
		}
	}

	public override void Draw(GraphicsStateBase graphics)
	{
		base.Draw(graphics);
	}
}
