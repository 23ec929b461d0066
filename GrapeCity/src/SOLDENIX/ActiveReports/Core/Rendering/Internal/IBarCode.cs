/*
 * A barcode that is initialized from bytes or text with a strict flag, exposes its data, caption
 * and options, measures itself and renders to a drawing device; module size, GS1 composite type
 * and encoding mode can be set.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Drawing;
	using GrapeCity.ActiveReports.BarCodes;
	using static GrapeCity.ActiveReports.BarCodes.BarEngine;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

	internal interface IBarCode
	{
		void Init(byte[] data, bool strict);
		void Init(string data, bool strict);
		string Data { get; }
		byte[] BinaryData { get; }
		string CaptionLabel { get; }
		bool HasFnc1Support { get; }
		BarCodeOptionsBase Options { get; }
		void Render(IDrawingDevice device, PointF location);
		/// <summary>
		/// CalculateSize takes the space on offer and returns a SizeF, while Render only takes a
		/// location, so the size comes from this call.
		/// </summary>
		SizeF CalculateSize(SizeF availableSize);
		double FixedModuleSize { get; set; }
		bool IsAutoModuleSize { get; set; }
		GS1CompositeType GS1CompositeType { get; set; }
		BarEngine.EncodingMode Mode { get; set; }
	}
}
