using svg = System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

	/// <summary>
	/// Immutable DTO to create <see cref="svg.Pen"/> with desired parameters
	/// </summary>
	internal partial struct PenDefinition
	{
		private readonly svg.Color _color;
		private readonly float _width;

		/// <summary>
		/// Initializes a new instance of the <see cref="PenDefinition"/> struct.
		/// </summary>
		/// <param name="color">Color</param>
		/// <param name="width">Width</param>
		public PenDefinition(svg.Color color, float width)
		{
			// Holds the pen's color and width until Create builds the pen.
			_color = color;
			_width = width;
		}

		/// <summary>
		/// Creates new instance of pen
		/// </summary>
		/// <returns><see cref="svg.Pen"/></returns>
		public svg.Pen Create()
		{
			// Each call returns a new Pen that the caller must dispose.
			return new svg.Pen(_color, _width);
		}
	}
}
