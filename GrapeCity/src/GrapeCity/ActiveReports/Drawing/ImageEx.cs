using System;

#pragma warning disable CA1725 // renaming a parameter in overriden method causes API change

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Encapsulates bitmaps
	/// </summary>
	public abstract class ImageEx : ICloneable, IDisposable
	{
		/// <summary>
		/// Creates an exact copy of this ImageEx.
		/// </summary>
		/// <returns>The object this method creates, cast as an object.</returns>
		public abstract object Clone();

		/// <summary>
		/// Releases all resources used by this ImageEx.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// Gets the dimensions, in pixels, of this Image.
		/// </summary>
		public abstract System.Drawing.SizeF Size { get; }
	}
}
