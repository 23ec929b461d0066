using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Summary:
	//     Provides an object representing a pen and its functionality.
	internal partial struct PenSpec
	{
		#region Constructors (1) 

		// Summary:
		//     Initializes a new instance of the PenSpec
		//     struct for the specified Color and with the specified width.
		//
		// Parameters:
		//   color:
		//     The Color of this PenSpec.
		//
		//   width:
		//     The width of this PenSpec.
		public PenSpec( Color color, float width )
		{
			// The struct only holds the color and width; a Pen is built on demand.
			_color = color;
			_width = width;
		}

		#endregion Constructors 

		// Summary:
		//     Creates a System.Drawing.Pen object, which is based on the PenSpec.
		//
		// Returns:
		//     The System.Drawing.Pen which is based on the PenSpec.
		public Pen Create()
		{
			// Each call returns a new Pen, and the caller owns it and must dispose it.
			return new Pen( _color, _width );
		}
	}
}
