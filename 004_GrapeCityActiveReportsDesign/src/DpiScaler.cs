using System.Drawing;
using System.Windows.Forms;
using DesignDpi = GrapeCity.ActiveReports.Design.Win.Internal.DpiScaling;
using CurrentDpi = GrapeCity.ActiveReports.Advanced.Win.Internal.DpiScaling;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The designer's DPI helper under the name its controls call (written from its callers, about 110 design
	/// files; declared in no file of the tree): the same helpers that stand as Win.Internal's DpiScaling (scaling by
	/// a control's own DPI) and Advanced.Win's DpiScaling (scaling to the screen's current DPI), in one place.
	/// </summary>
	internal static class DpiScaler
	{
		public static float DpiX => CurrentDpi.DpiX;

		public static float DpiY => CurrentDpi.DpiY;

		public static SizeF ScalingFactor => CurrentDpi.ScalingFactor;

		public static int ScaleToCurrentDpiX(int widthAt96Dpi) => CurrentDpi.ScaleToCurrentDpiX(widthAt96Dpi);

		public static int ScaleToCurrentDpiY(int heightAt96Dpi) => CurrentDpi.ScaleToCurrentDpiY(heightAt96Dpi);

		public static int InchesToPixelsX(float inchesX) => CurrentDpi.InchesToPixelsX(inchesX);

		public static int InchesToPixelsY(float inchesY) => CurrentDpi.InchesToPixelsY(inchesY);

		public static Size ScaleToCurrentDpi(Size size) => CurrentDpi.ScaleToCurrentDpi(size);

		public static Point ScaleToCurrentDpi(Point point) => CurrentDpi.ScaleToCurrentDpi(point);

		public static Bitmap ScaleToCurrentDpi(Image image, Size sizeAt96Dpi) => CurrentDpi.ScaleToCurrentDpi(image, sizeAt96Dpi);

		public static Size Scale(Size size, SizeF scalingFactor) => CurrentDpi.Scale(size, scalingFactor);

		public static int Scale(int length, float scalingFactor) => CurrentDpi.Scale(length, scalingFactor);

		public static SizeF GetScaleFactor(ContainerControl containerControl, SizeF initialScaleDimensions) => CurrentDpi.GetScaleFactor(containerControl, initialScaleDimensions);

		public static float GetDpiX(Control control) => DesignDpi.GetDpiX(control);

		public static float GetScaleFactor(Control control) => DesignDpi.GetScaleFactor(control);

		public static int Scale(Control control, int value) => DesignDpi.Scale(control, value);

		public static int Scale(int value) => DesignDpi.Scale(value);

		public static Size Scale(Control control, Size size) => DesignDpi.Scale(control, size);

		public static Size Scale(Size size) => DesignDpi.Scale(size);

		public static Point Scale(Control control, Point point) => DesignDpi.Scale(control, point);

		public static Rectangle Scale(Control control, Rectangle rectangle) => DesignDpi.Scale(control, rectangle);

		public static Bitmap ScaleImage(Control control, Image image, Size sizeAt96Dpi) => DesignDpi.ScaleImage(control, image, sizeAt96Dpi);

		public static Bitmap ScaleImage(Image image) => DesignDpi.ScaleImage(image);
	}
}
