/*
 * Turns the barcodes found on the first OCR page into report items and passes each one to the
 * caller's callback. BuildBarcodes walks the barcodes in order and asks TryAddBarcode to build a
 * "Barcode" custom item, which relies on TryConvertSymbology to map the detected kind to a barcode
 * style. A barcode whose kind has no mapping gets an image item built from its polygon instead, so
 * every detected barcode yields one item.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Reporting;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;

internal sealed class BarcodePageBuilder : ReportImageBase
{
	public BarcodePageBuilder(Report report, Image sourceImage, PageLayoutSettings pageSettings, ReportFromImageOptions model, NameCreationService2 nameCreationService) : base(report, sourceImage, pageSettings, model, nameCreationService)
	{
	}

	internal void BuildBarcodes(Action<ReportItem> addToReport)
	{
		// Only the first page is read; a null anywhere along the chain leaves page null and
		// nothing is built.
		var page = OcrSettings?.ReportFromImageResult?.Pages?.FirstOrDefault();

		if (page is not { Barcodes: { } } || !page.Barcodes.Any())
		{
			return;
		}

		// The index advances for every barcode, including ones that fall back to images, so names
		// can skip numbers: if the second barcode is unmapped, the items are named Barcode1 and
		// Barcode3.
		var barcodeIndex = 1;
		foreach (var barcodeItem in page.Barcodes)
		{
			if (TryAddBarcode(barcodeIndex++, barcodeItem, addToReport))
			{
				continue;
			}

			var imageItem = CreateImage(barcodeItem.Polygon);
			addToReport(imageItem);
		}
	}

	private bool TryAddBarcode(int barcodeIndex, DocumentBarcode barcodeItem, Action<ReportItem> addToReport)
	{
		// The item is created, bounded and given its value before the symbology check; if the
		// check fails, the item is dropped and addToReport is never called for it.
		var barCode = new CustomReportItem
		{
			Type = "Barcode",
			Name = "Barcode" + barcodeIndex,
			Label = barcodeItem.Value
		};
		SetBounds(barcodeItem.Polygon, barCode);
		barCode.CustomProperties.Add(new CustomPropertyDefinition("dd:Value", barcodeItem.Value));

		if (!TryConvertSymbology(barcodeItem.Kind, out var symbology))
		{
			return false;
		}

		barCode.CustomProperties.Add(new CustomPropertyDefinition("dd:Symbology", symbology.ToString()));
		addToReport(barCode);
		return true;
	}

	private static bool TryConvertSymbology(BarcodeKind format, out BarCodeStyle symbology)
	{
		symbology = format switch
		{
			BarcodeKind.QRCode => BarCodeStyle.QRCode,
			BarcodeKind.PDF417 => BarCodeStyle.Pdf417,
			BarcodeKind.UPCA => BarCodeStyle.UPC_A,
			BarcodeKind.UPCE => BarCodeStyle.UPC_E0,
			BarcodeKind.Code39 => BarCodeStyle.Code39,
			BarcodeKind.Code128 => BarCodeStyle.Code_128auto,
			BarcodeKind.EAN8 => BarCodeStyle.EAN_8,
			BarcodeKind.EAN13 => BarCodeStyle.EAN_13,
			BarcodeKind.DataBar => BarCodeStyle.RSS14,
			BarcodeKind.Code93 => BarCodeStyle.Code_93,
			BarcodeKind.Codabar => BarCodeStyle.Codabar,
			BarcodeKind.DataBarExpanded => BarCodeStyle.RSSExpanded,
			BarcodeKind.ITF => BarCodeStyle.ITF14,
			BarcodeKind.MicroQRCode => BarCodeStyle.MicroQRCode,
			BarcodeKind.Aztec => BarCodeStyle.Aztec,
			BarcodeKind.DataMatrix => BarCodeStyle.DataMatrix,
			BarcodeKind.MaxiCode => BarCodeStyle.MaxiCode,
			_ => default,
		};

		// Unmapped kinds fall into the default arm, so comparing against default is how failure is
		// reported to TryAddBarcode.
		return symbology != default;
	}
}
