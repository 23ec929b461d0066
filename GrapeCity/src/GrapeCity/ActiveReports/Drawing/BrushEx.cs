using System;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Defines objects used to fill the interiors of graphical shapes such as rectangles,
	/// ellipses, pies, polygons, and paths.
	/// </summary>
	public abstract class BrushEx : ICloneable, IDisposable
	{
		/// <summary>
		/// Creates an exact copy of this BrushEx.
		/// </summary>
		/// <returns>The object this method creates, cast as an object.</returns>
		public abstract object Clone();

		/// <summary>
		/// Releases all resources used by this BrushEx.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}
}
