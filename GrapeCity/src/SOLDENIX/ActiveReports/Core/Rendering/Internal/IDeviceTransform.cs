/*
 * Converts a point from device coordinates into user coordinates.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IDeviceTransform
	{
		PointF TransformDeviceToUser(PointF point);
	}
}
