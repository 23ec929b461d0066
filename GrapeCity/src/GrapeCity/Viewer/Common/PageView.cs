using System;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	///     Represents image of page of document.
	///     (either page of document, or element of <see cref="PageLayout">layout</see>)
	///     which can be rendered on a device
	/// </summary>
	public abstract class PageView
	{
		protected PageView() : this(DeviceKind.Screen)
		{
		}

		protected PageView(DeviceKind device)
		{
			Device = device;
		}

		/// <summary>
		///     Type of device, for which content has been rendered
		/// </summary>
		public DeviceKind Device { get; private set; }

		/// <summary>
		///     Check size of page view
		/// </summary>
		/// <returns>Size of page</returns>
		public abstract Size Size { get; }

		/// <summary>
		///     Get cached view for this page view
		/// </summary>
		/// <param name="format">Format of cache.</param>
		/// <returns>Object that represents cached view</returns>
		public abstract CachedPageView AsCachable(CacheFormat format);

		public override int GetHashCode()
		{
			// Relies on the derived class's Size; Equals is not overridden here.
			return (int)Device ^ Size.GetHashCode();
		}

	}
}
