using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// One polygon of a poly-polygon record: its points (written from its callers, the poly-polygon comment record and
	/// the graphics contexts' Polygons).
	/// </summary>
	internal sealed class PolyPath
	{
		public PolyPath(PointF[] points)
		{
			Points = points;
		}

		public PointF[] Points { get; }
	}
}
