/*
 * Holds the settings for projecting 3D chart geometry into a 2D output rectangle: the input box,
 * output rectangle, rotation angles, offsets, perspective ratio and projection type. It also tests
 * which vectors and planes face the observer and transforms points.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IProjectionCamera
	{
		Size3D InputRegion { get; set; }

		Rectangle OutputRegion { get; set; }

		float RotationAngleX { get; set; }

		float RotationAngleY { get; set; }

		float DX { get; set; }

		float DY { get; set; }

		float PerspectiveRatio { get; set; }

		ProjectionType Projection { get; set; }

		/// <summary>
		/// Gets or replaces the whole camera state as an opaque object.
		/// </summary>
		object CurrentState { get; set; }

		/// <summary>
		/// Defines the working plane from an origin and two axis vectors, and reports success as a
		/// bool.
		/// </summary>
		bool SetPlane(Vector3d origin, Vector3d axisX, Vector3d axisY);

		Vector3d GetObserverPoint();

		bool IsVectorOrientedToObserver(Vector3d vector);

		bool IsVectorOrientedToObserver(Vector3d start, Vector3d end);

		bool IsPlaneOrientedToObserver(Vector3d first, Vector3d second, Vector3d third);

		PointF[] TransformPoints(PointF[] points);
	}
}
