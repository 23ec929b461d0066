/*
 * Maps one PointF to another; each implementation decides the mapping.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System.Drawing;

	internal interface IPointTransformer
	{
		PointF Transform(PointF point);
	}
}
