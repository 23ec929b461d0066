using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode
{
	/// <summary>
	/// Describes a rdf barcode renderer.
	/// </summary>
	public interface IBarcodeRdfRenderer
	{
		/// <summary>
		/// Rotation value.
		/// </summary>
		int Direction { get; }

		/// <summary>
		/// Font info.
		/// </summary>
		GrapeCity.ActiveReports.Drawing.FontInfo FontInfo { get; }

		/// <summary>
		/// Style evaluator.
		/// </summary>
		IStyle StyleEvaluator { get; }

		/// <summary>
		/// Caption alignment.
		/// </summary>
		GrapeCity.ActiveReports.Drawing.StringAlignmentEx CaptionAlignment { get; }

		/// <summary>
		/// Rotation.
		/// </summary>
		Rotation Rotation { get; }

		/// <summary>
		/// Barcode Style.
		/// </summary>
		BarCodeStyle Symbology { get; }

		/// <summary>
		/// Creates a device and passes it to the Rdf barcode.
		/// </summary>
		/// <param name="createDevice">Function to create the device.</param>
		/// <param name="bounds">The bounds.</param>
		/// <param name="renderError">Render error action.</param>
		void Render(Func<RectangleF, IDrawingDevice> createDevice, RectangleF bounds, Action<string, Color, Color, IStyle> renderError);
	}
}
