using System;
using GrapeCity.Viewer.Common.Implementation;
using System.ComponentModel;
using System.Security.Cryptography;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// A cachable page view.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class CachedPageView: PageView, IDisposable {

		/// <summary>
		/// Initializes a new instance of the <see cref="CachedPageView"/> class.
		/// </summary>
		protected CachedPageView() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="CachedPageView"/> class.
		/// </summary>
		/// <param name="device">target device.</param>
		protected CachedPageView(DeviceKind device) : base(device) { }

		/// <summary>
		/// Releases all resources used by the <see cref="CachedPageView"/> object.
		/// </summary>
		public abstract void Dispose();
	}
}
