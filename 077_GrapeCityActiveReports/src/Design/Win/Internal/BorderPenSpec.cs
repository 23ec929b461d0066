/*
 * Stores a border color and width; each Create call builds a new Pen that the caller must dispose.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Drawing;

	internal struct BorderPenSpec
	{
		private readonly Color _color;
		private readonly float _width;

		public BorderPenSpec( Color color, float width )
		{
			_color = color;
			_width = width;
		}

		public Pen Create()
		{
			return new Pen( _color, _width );
		}
	}
}
