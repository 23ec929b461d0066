/*
 * Immutable pair of an integer control identity and the PointF location where that control was
 * placed.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
	internal class ControlPosition
	{
	    private readonly int _controlIdentity;
	    private readonly PointF _location;

		public ControlPosition(int controlIdentity, PointF location)
		{
			_controlIdentity = controlIdentity;
			_location = location;
		}

        public int ControlIdentity => _controlIdentity;

        public PointF Location => _location;
    }
}
