using System;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Defines a brush object used to fill the interior of 2D graphical shapes such as rectangles, ellipses, pies, polygons, and paths.
	/// </summary>
	public abstract class BrushEx : ICloneable, IDisposable
	{
		#region ICloneable methods.

		/// <summary>
		///  Creates an exact copy of this brush.
		/// </summary>
		/// <returns>Copy.</returns>
		public abstract object Clone();
		#endregion

		#region IDisposable methods.

		/// <summary>
		/// Releases all resources used by this <see cref="BrushEx"/>.
		/// </summary>
		public virtual void Dispose()
		{
		}
		#endregion
	}
}
