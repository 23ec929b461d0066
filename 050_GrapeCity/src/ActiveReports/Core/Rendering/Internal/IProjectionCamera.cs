using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Reference point transformation contract.
	/// </summary>
	internal interface IProjectionCamera
	{
		// Summary:
		//     Gets or sets a rectangle that defines points in a logical space to be converted.
		Size3D InputRegion
		{
			get;
			set;
		}
		// Summary:
		//     Gets or sets a rectangle that is used for clipping a source points during conversion.
		System.Drawing.Rectangle OutputRegion
		{
			// An integer Rectangle, so the output region is in whole units, unlike the Size3D
			// InputRegion.
			get;
			set;
		}
		// Summary:
		//     Gets or sets X components comfortable location angle in degree.
		float RotationAngleX
		{
			// Stored in degrees. Trigonometry needs radians, e.g. 30 * π / 180 ≈ 0.524.
			get;
			set;
		}
		// Summary:
		//     Gets or sets Y components comfortable location angle in degree.
		float RotationAngleY
		{
			// Also in degrees, with the same conversion as RotationAngleX.
			get;
			set;
		}
		// Summary:
		//     Gets or sets X components start location in logical space.
		float DX
		{
			// DX and DY are offsets in logical space, not in output pixels.
			get;
			set;
		}
		// Summary:
		//     Gets or sets Y components start location in logical space.
		float DY
		{
			get;
			set;
		}
		// Summary:
		//     Gets or sets a ratio for perspective.
		float PerspectiveRatio
		{
			get;
			set;
		}
		// Summary:
		//     Gets or sets a projection type.
		ProjectionType Projection
		{
			get;
			set;
		}
		// Summary:
		//     Gets or sets a current state value.
		object CurrentState
		{
			// Typed as object, so callers must cast it to whatever type the implementation stores.
			get;
			set;
		}

		// Parameters:
		//   origin:
		//     Adress vector of the destination plane
		//
		//   ortX:
		//     Normal vector of X axis
		//
		//   ortY:
		//     Normal vector of Y axis
		//
		// Returns:
		//     True if origin of axis of X and Y are on the same straight line
		bool SetPlane(Vector3d origin, Vector3d ortX, Vector3d ortY);
		// Summary:
		//     Gets observer location at scene (relatively the origin - axis in the middle
		//     of the source space);
		//
		// Returns:
		//     Vector of observer location
		Vector3d GetObserverPoint();
		// Summary:
		//     Gets the value indicating whether vector is oriented to observer
		//
		// Parameters:
		//   planeNormal:
		//     Normal vector;
		//
		// Returns:
		//     True if the normal vector orientation is directed to the observer
		bool IsVectorOrientedToObserver(Vector3d planeNormal);
		// Summary:
		//     Gets the value indicating whether vector is oriented to observer
		//
		// Parameters:
		//   origin:
		//     Adress vector of the plane.
		//
		//   planeNormal:
		//     Normal vector of the plane.
		//
		// Returns:
		//     True if the normal vector orientation is directed to the observer.
		bool IsVectorOrientedToObserver(Vector3d origin, Vector3d planeNormal);
		// Summary:
		//     Gets the value indicating whether plane is oriented to observer
		//
		// Parameters:
		//   o:
		//     Address vector of the plane.
		//
		//   v1:
		//     Normal vector of the first axis.
		//
		//   v2:
		//     Normal vector of the second axis.
		//
		// Returns:
		//     True if the plane is faced to the observer.
		bool IsPlaneOrientedToObserver(Vector3d o, Vector3d v1, Vector3d v2);
		// Summary:
		//     Converts coordinates from Pixels to User Units (UU) of System Log
		//
		// Parameters:
		//   points:
		//     Point for conversion
		//
		// Returns:
		//     Points converted
		System.Drawing.PointF[] TransformPoints(System.Drawing.PointF[] points);
	}
}
