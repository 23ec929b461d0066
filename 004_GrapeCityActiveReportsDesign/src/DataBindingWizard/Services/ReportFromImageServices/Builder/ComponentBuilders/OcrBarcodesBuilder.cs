/*
 * Turns the barcodes detected on the first page of the OCR result into report items. BuildBarcodes
 * walks that page's barcodes in order and numbers them from 1. It hands each one to TryAddBarcode,
 * which builds a custom "Barcode" item placed by the barcode's polygon and carrying its decoded
 * value. When the detected kind has no matching symbology, the item from CreateImage on the same
 * polygon is added instead, so each detected barcode yields one item through addToReport.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Base;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.ComponentBuilders
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;

    using Image = System.Drawing.Image;
    internal sealed class OcrBarcodesBuilder : OcrImageBasedBuilder
    {
        public OcrBarcodesBuilder(Report report, Image sourceImage, PageSettings pageSettings, ReportFromImageSettings model, IReportWizardNameCreationService nameCreationService) :
            base(report, sourceImage, pageSettings, model, nameCreationService)
        {
        }

        internal void BuildBarcodes(Action<ReportItem> addToReport)
        {
            // Only the first page is read, and later pages are ignored; a null anywhere along the
            // chain ends the method with nothing added.
            var page = OcrSettings?.ReportFromImageResult?.Pages?.FirstOrDefault();
            if (page?.Barcodes is null || !page.Barcodes.Any())
                return;
            // The counter advances for every barcode, including ones that fall back to an image,
            // so names can skip numbers: kinds QRCode, an unmapped kind, EAN13 give Barcode1, an
            // image, Barcode3.
            int barcodeIndex = 1;
            foreach (var item in page.Barcodes)
            {
                // The post-increment passes the current number and then moves the counter on for
                // the next barcode.
                if (!TryAddBarcode(barcodeIndex++, item, addToReport))
                {
                    var image = CreateImage(item.Polygon);
                    addToReport(image);
                }
            }
        }

        /// <summary>
        /// Returns false without adding anything when the kind cannot be converted, leaving the
        /// fallback to the caller.
        /// </summary>
        private bool TryAddBarcode(int barcodeIndex, DocumentBarcode barcodeItem, Action<ReportItem> addToReport)
        {
            // The item is built and sized before the symbology check; if conversion fails it is
            // simply discarded.
            var customItem = new CustomReportItem
            {
                Type = "Barcode",
                Name = $"Barcode{barcodeIndex}",
                Label = barcodeItem.Value
            };
            SetBounds(barcodeItem.Polygon, customItem);
            // The decoded value is stored twice, as the Label and as the "dd:Value" custom
            // property.
            customItem.CustomProperties.Add(new CustomPropertyDefinition("dd:Value", barcodeItem.Value));
            if (TryConvertSymbology(barcodeItem.Kind, out var symbology))
            {
                // The symbology is written as the enum member's name string.
                customItem.CustomProperties.Add(new CustomPropertyDefinition("dd:Symbology", symbology.ToString()));
                addToReport(customItem);   
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the detected barcode kind to the report's barcode style; any kind not listed falls
        /// to default.
        /// </summary>
        private static bool TryConvertSymbology(BarcodeKind format, out BarCodeStyle symbology)
        {
            switch (format)
            {
                case BarcodeKind.ITF:
                    symbology = BarCodeStyle.ITF14;
                    break;
                case BarcodeKind.QRCode:
                    symbology = BarCodeStyle.QRCode;
                    break;
                case BarcodeKind.PDF417:
                    symbology = BarCodeStyle.Pdf417;
                    break;
                case BarcodeKind.UPCA:
                    symbology = BarCodeStyle.UPC_A;
                    break;
                case BarcodeKind.UPCE:
                    // UPC-E is mapped to the UPC_E0 style.
                    symbology = BarCodeStyle.UPC_E0;
                    break;
                case BarcodeKind.Code39:
                    symbology = BarCodeStyle.Code39;
                    break;
                case BarcodeKind.Code128:
                    // Code 128 is mapped to the automatic Code 128 style.
                    symbology = BarCodeStyle.Code_128auto;
                    break;
                case BarcodeKind.EAN8:
                    symbology = BarCodeStyle.EAN_8;
                    break;
                case BarcodeKind.EAN13:
                    symbology = BarCodeStyle.EAN_13;
                    break;
                case BarcodeKind.DataBar:
                    // DataBar is mapped to RSS14, and DataBar Expanded below to RSSExpanded.
                    symbology = BarCodeStyle.RSS14;
                    break;
                case BarcodeKind.Code93:
                    symbology = BarCodeStyle.Code_93;
                    break;
                case BarcodeKind.Codabar:
                    symbology = BarCodeStyle.Codabar;
                    break;
                case BarcodeKind.DataBarExpanded:
                    symbology = BarCodeStyle.RSSExpanded;
                    break;
                case BarcodeKind.MicroQRCode:
                    symbology = BarCodeStyle.MicroQRCode;
                    break;
                case BarcodeKind.Aztec:
                    symbology = BarCodeStyle.Aztec;
                    break;
                case BarcodeKind.DataMatrix:
                    symbology = BarCodeStyle.DataMatrix;
                    break;
                case BarcodeKind.MaxiCode:
                    symbology = BarCodeStyle.MaxiCode;
                    break;
                default:
                    symbology = default;
                    break;
            }
            // Success is judged by comparing with default(BarCodeStyle), so the method returns
            // true only when the chosen style differs from the enum's default value.
            return symbology != default;
        }
    }
}
