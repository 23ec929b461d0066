/*
 * Extension methods convert chart fonts, images, paths and matrices to System.Drawing types and
 * back. Images cross as encoded bytes through memory streams, paths are rebuilt from their point
 * and type arrays, and matrices map their six elements in the same order both ways.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using ChartFont = GrapeCity.ActiveReports.Chart.Drawing.Font;
using Image = GrapeCity.ActiveReports.Chart.Drawing.Image;
using Drawing2DGraphicsPath = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi; 

internal static class GdiConversions {
	public static Font ToGdiFont(this ChartFont font) {
		return new Font(font.Name, font.Size, (FontStyle)font.Style, (GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
	}

	public static System.Drawing.Image ToGdiImage(this Image image) {
		// Image.FromStream needs its stream to stay readable while the image is in use, so the
		// stream is not disposed here.
		return System.Drawing.Image.FromStream(new MemoryStream(image.Data));
	}

	public static Image ToChartImage(this System.Drawing.Image image) {
		using MemoryStream memoryStream = new MemoryStream();
		// The image is saved in its own format so the chart image keeps the original encoding;
		// in-memory bitmaps have no encoder for their raw format and are saved as PNG.
		image.Save(memoryStream, image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid ? System.Drawing.Imaging.ImageFormat.Png : image.RawFormat);
		// Saving leaves the position at the end, so it is rewound before reading.
		memoryStream.Position = 0L;
		return Image.FromStream(memoryStream);
	}

	public static GraphicsPath ToGdiPath(this Drawing2DGraphicsPath path) {
		return new GraphicsPath(path.PathPoints, path.PathTypes);
	}

	public static System.Numerics.Matrix3x2 ToMatrix3x2(this Matrix matrix) {
		float[] array = matrix.Elements;
		// Elements yields m11, m12, m21, m22, dx, dy, so a translation by (5, 7) gives [1, 0, 0,
		// 1, 5, 7] and lands in M31 = 5, M32 = 7.
		return new System.Numerics.Matrix3x2(array[0], array[1], array[2], array[3], array[4], array[5]);
	}

	public static Matrix ToGdiMatrix(this System.Numerics.Matrix3x2 matrix) {
		return new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31, matrix.M32);
	}
}
