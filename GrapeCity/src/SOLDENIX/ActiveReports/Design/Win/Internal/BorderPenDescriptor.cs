/*
 * Holds a color and width for building pens; each Create call returns a new Pen that the caller
 * must dispose.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal struct BorderPenDescriptor
	{
		private readonly Color _color;
		private readonly float _width;

		public BorderPenDescriptor(Color color, float width)
		{
			_color = color;
			_width = width;
		}

		public System.Drawing.Pen Create()
		{
			return new System.Drawing.Pen( _color, _width );
		}
	}
}
