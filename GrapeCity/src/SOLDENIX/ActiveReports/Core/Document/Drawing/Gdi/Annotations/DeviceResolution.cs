namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System.Drawing;

	/// <summary>
	/// The resolution of the display the annotations are drawn for when no Graphics is given (written from its
	/// callers, the annotation renderers and UnitConverter): the DPI of a GDI+ surface, read once.
	/// </summary>
	internal static class DeviceResolution
	{
		static DeviceResolution()
		{
			using (var bitmap = new Bitmap(1, 1))
			using (var graphics = Graphics.FromImage(bitmap))
			{
				DotsPerInchX = graphics.DpiX;
				DotsPerInchY = graphics.DpiY;
			}
		}

		public static float DotsPerInchX { get; }

		public static float DotsPerInchY { get; }
	}
}
