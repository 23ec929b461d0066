// The older engine's render entry of ChartSerializer, moved here from ChartSerializer.cs. It draws
// through ChartPainter and ProjectionRenderer (the 077 engine generation); nothing of the built
// chart engine calls it, so Copies.props leaves this file out.
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed partial class ChartSerializer
	{
		/// <summary>
		/// Render to custom region with SGD.
		/// </summary>
		public static void Render(ISharpGraph sharpGraphControl,
			ProjectionRenderer sgd, int width, int height)
		{
			ChartPainter aggg = new ChartPainter();

			aggg.Canvas = sgd;

			sgd.InputRegion = new GrapeCity.ActiveReports.Chart.Graphics.Bar(width, height, 100);
			sgd.OutputRegion = new System.Drawing.Rectangle(0, 0, width, height);

			sharpGraphControl.TransferToCore(aggg);
			aggg.Draw(new System.Drawing.RectangleF(0, 0, width, height));

		}
	}
}
