using System.Drawing;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IDeviceTransform
	{
		PointF TransformDeviceToUser(PointF point);
	}
}
