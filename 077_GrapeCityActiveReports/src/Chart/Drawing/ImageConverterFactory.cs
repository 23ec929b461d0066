using System;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Chart.Drawing
{
	/// <summary>
	/// Singletone implementation for ImageConverter, which uses external converters based on platform.
	/// External converter should be registered using static method <see cref="RegisterImageConverter"/> before first use.
	/// ImageConverter singletone is used in Image method to cinvert images.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ImageConverterFactory
	{
		private static Action<byte[], Stream, ImageFormat> _converter;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterImageConverter(Action<byte[], Stream, ImageFormat> converter)
		{
			// Replaces any earlier converter, so the last registration wins; passing null removes
			// it.
			_converter = converter;
		}

		internal static void Convert(byte[] data, Stream output, ImageFormat format)
		{
			// Without a registered converter, every cross-format Save fails here.
			if (_converter == null)
				throw new NotSupportedException("Converter is not registered.");

			_converter.Invoke(data, output, format);
		}
	}
}
