namespace GrapeCity.ActiveReports.Chart.Graphics
{
	/// <summary>
	/// Takes the mouse events that the chart routes to the item under the pointer.
	/// </summary>
	public interface IMouseHandler
	{
		void OnMouseMove(GraphMouseEventArgs e);
		void OnMouseDown(GraphMouseEventArgs e);
		void OnMouseEnter(GraphMouseEventArgs e);
		void OnMouseHover(GraphMouseEventArgs e);
		void OnMouseLeave(GraphMouseEventArgs e);
		void OnMouseUp(GraphMouseEventArgs e);
		void OnMouseWheel(GraphMouseEventArgs e);
	}
}
