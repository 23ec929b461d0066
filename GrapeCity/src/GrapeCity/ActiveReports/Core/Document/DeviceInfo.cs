using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Provides device specific settings for rendering a document.
	/// </summary>
	/// <remarks>
	/// <para>
	///		Values must be specified in inches.
	///	</para>
	/// </remarks>
	public struct DeviceInfo
	{
		/// <summary>
		/// Device factor of page scaling.
		/// </summary>
		public float PageScale { get; private set; }

		/// <summary>
		/// Device horizontal resolution, dots per inch.
		/// </summary>
		/// <remarks>
		/// <para>
		///		Values must be specified in inches.
		///	</para>
		/// </remarks>
		public float DpiX { get; private set; }

		/// <summary>
		/// Device vertical resolution, dots per inch.
		/// </summary>
		public float DpiY { get; private set; }

#pragma warning disable SA1202 // local functions and incompatible with other public members order
		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceInfo"/> structure.
		/// </summary>
		/// <param name="dpiX"></param>
		/// <param name="dpiY"></param>
		/// <param name="pageScale"></param>
		public DeviceInfo(float dpiX, float dpiY, float pageScale)
		{
			// No validation is done. A zero DPI makes the pixel conversions divide by zero.
			DpiX = dpiX;
			DpiY = dpiY;
			PageScale = pageScale;
		}
#pragma warning restore SA1202

		/// <summary>
		/// Initializes default <see cref="DeviceInfo"/>.
		/// </summary>
		public static readonly DeviceInfo Default = new DeviceInfo(96, 96, 1);

		/// <summary>
		/// Inches and any unlisted unit come back unchanged. Pixels use DpiX, e.g. 96 px at 96 dpi
		/// is 1 in.
		/// </summary>
		internal float ConvertUnitsToInchesX(Units units, float fx)
		{
			if (units != Units.Inches)
			{
				switch (units)
				{
					case Units.Centimeters:
						fx = Globals.CentimetersToInches(fx);
						break;
					case Units.Document:
						fx = Globals.DocumentToInches(fx);
						break;
					case Units.Pixels:
						fx = Globals.PixelToInchesX(fx, DpiX);
						break;
				}
			}

			return fx;
		}

		/// <summary>
		/// This is the inverse of ConvertUnitsToInchesX, e.g. 1 in becomes 2.54 cm, 300 document
		/// units, or DpiX pixels.
		/// </summary>
		internal float ConvertInchesToUnitsX(Units units, float fx)
		{
			if (units != Units.Inches)
			{
				switch (units)
				{
					case Units.Centimeters:
						fx = Globals.InchesToCentimeters(fx);
						break;
					case Units.Document:
						fx = Globals.InchesToDocument(fx);
						break;
					case Units.Pixels:
						fx = Globals.InchesToDeviceX(fx, DpiX);
						break;
				}
			}

			return fx;
		}

		/// <summary>
		/// Vertical counterpart of ConvertUnitsToInchesX. Pixels are divided by DpiY.
		/// </summary>
		internal float ConvertUnitsToInchesY(Units units, float fy)
		{
			if (units != Units.Inches)
			{
				switch (units)
				{
					case Units.Centimeters:
						fy = Globals.CentimetersToInches(fy);
						break;
					case Units.Document:
						fy = Globals.DocumentToInches(fy);
						break;
					case Units.Pixels:
						fy = Globals.PixelToInchesY(fy, DpiY);
						break;
				}
			}

			return fy;
		}

		internal float ConvertInchesToUnitsY(Units units, float fy)
		{
			if (units != Units.Inches)
			{
				switch (units)
				{
					case Units.Centimeters:
						fy = Globals.InchesToCentimeters(fy);
						break;
					case Units.Document:
						fy = Globals.InchesToDocument(fy);
						break;
					case Units.Pixels:
						// The result is multiplied by DpiY, so it matches InchesToDeviceY.
						fy = Globals.InchesToDeviceX(fy, DpiY);
						break;
				}
			}

			return fy;
		}
	}
}
