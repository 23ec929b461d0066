using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
	/// <summary>
	/// Provides necessary base functionality to main class that inherits this interface.
	/// </summary>
	public interface IReportDrawingCanvas : IDrawingCanvas
	{
		/// <summary>
		/// Ability to perform action just before drawing object of layout area.
		/// </summary>
		/// <param name="layoutArea">Object of layout area.</param>
		/// <returns>False because no changes from base method detected.</returns>
		bool PreRender(ILayoutArea layoutArea);

		/// <summary>
		/// Ability to perform action just after drawing object of layout area.
		/// </summary>
		/// <param name="layoutArea">Object of layout area.</param>
		void PostRender(ILayoutArea layoutArea);
	}
}
