using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Image wrapper.
	/// </summary>
	public abstract class ImageEx : ICloneable, IDisposable
	{
		#region ICloneable methods.
		/// <summary>
		///  Creates an exact copy of this <see cref="ImageEx"/>.
		/// </summary>
		/// <returns>Copy.</returns>
		public abstract object Clone();
		#endregion

		#region IDisposable methods.
		/// <summary>
		/// Releases all resources used by this <see cref="ImageEx"/>.
		/// </summary>
		public virtual void Dispose()
		{
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets the width and height of this <see cref="ImageEx"/>.
		/// </summary>
		public abstract SizeF Size { get; }
		#endregion
	}
}
