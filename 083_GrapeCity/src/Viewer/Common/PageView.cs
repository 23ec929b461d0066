using GrapeCity.Viewer.Common.Implementation;
using System.ComponentModel;
using System.Security.Cryptography;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// Represents meta information about a page 
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class PageView {
		/// <summary>
		/// Gets the page size in 100th's of an inch.
		/// </summary>
		/// <value>The <see cref="Size"/>.</value>
		public abstract Size Size { get; }

		/// <summary>
		/// Creates a cachable copy.
		/// </summary>
		/// <returns>new page.</returns>
		public abstract CachedPageView AsCachable (CacheFormat format);

		/// <summary>
		/// Initializes a new instance of the <see cref="PageView"/> class.
		/// </summary>
		protected PageView() : this(DeviceKind.Screen) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PageView"/> class for the specified device.
		/// </summary>
		/// <param name="device">The target device of this view.</param>
		protected PageView(DeviceKind device) {
			// The device is fixed at construction. The setter is private and only set here.
			Device = device;
		}

		/// <summary>
		/// Gets the target device of this view.
		/// </summary>
		/// <value>The device.</value>
		public DeviceKind Device { get; private set; }

		/// <summary>
		/// Serves as a hash function for a <see cref="PageView"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode() {
			// Size is abstract, so the hash depends on the subclass. Two views on the same device
			// with equal sizes hash the same.
			return (int)Device ^ Size.GetHashCode();
		}
	}
}
