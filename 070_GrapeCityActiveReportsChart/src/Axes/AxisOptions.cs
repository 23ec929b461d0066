/*
 * Holds an axis's display settings as plain get/set properties over private fields, with no
 * validation or change notification.
 */
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Axes
{
	internal sealed class AxisOptions
	{
		public bool Visible
		{
			get => _visible;
			set => _visible = value;
		}

		public Line Line
		{
			get => _line;
			set => _line = value;
		}

		public Line GridLine
		{
			get => _gridLine;
			set => _gridLine = value;
		}

		public double Step
		{
			get => _step;
			set => _step = value;
		}

		public float TickLength
		{
			get => _tickLength;
			set => _tickLength = value;
		}

		private Line _line = new Line();
		private double _step;
		private Line _gridLine = new Line();
		private float _tickLength = 2f;
		/// <summary>
		/// Defaults to false, so a new axis stays hidden until Visible is set.
		/// </summary>
		private bool _visible;
	}
}
