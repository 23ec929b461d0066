using System.Drawing;

namespace GrapeCity.ActiveReports.Controls.Design
{
	/// <summary>
	/// Defines the Control design time site.
	/// </summary>
	public interface IARControlSite
	{
		/// <summary>
		/// Converts the specified page unit size to a device unit size for the site DPI resolution.
		/// </summary>
		/// <param name="size">size in the page unit size.</param>
		/// <returns>size in the device unit size for the site DPI resolution.</returns>
		SizeF ToDeviceF(SizeF size);

		/// <summary>
		/// Converts the specified RectangleF to a rectangle in device units for current DPI value.
		/// </summary>
		/// <param name="r"><see cref="RectangleF"/></param>
		/// <returns>Rectangle in device units.</returns>
		Rectangle ToDevice(RectangleF r);

		/// <summary>
		/// Converts the specified page unit size to a device unit size for the site DPI resolution.
		/// </summary>
		/// <param name="r"><see cref="RectangleF"/></param>
		/// <returns>size in the device unit size for the site DPI resolution.</returns>
		RectangleF ToDeviceF(RectangleF r);
	}
}
