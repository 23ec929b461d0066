/*
 * Picks the converter for a page report CustomReportItem from its Type string and returns the
 * matching JSON design report item.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Mapper;
using System;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ReportItemFactory
    {
        internal static GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem ToReportItem(CustomReportItem reportItem)
        {
            // Matching is exact and case-sensitive. A Type with no case here, including null,
            // reaches default and throws with the type name in the message.
            switch (reportItem.Type)
            {
                case "BandedList":
                    return BandedListMapper.ParseBandedList(reportItem);

                case "Barcode":
                    return BarcodeMapper.ToJsonDesign(reportItem);

                case "Bullet":
                    return BulletMapper.ToBullet(reportItem);

                // Calendar is routed to ReportItemStubConverter.
                case "Calendar":
                    return ReportItemStubConverter.Convert(reportItem);
                
                case "FormattedText":
                    return FormattedTextMapper.ToFormattedText(reportItem);

                case "InputField":
                    return InputFieldMapper.Convert(reportItem);

                case "Sparkline":
                    return SparklineMapper.ToSparkline(reportItem);

                case "ContentPlaceHolder":
                    return ContentPlaceHolderMapper.Convert(reportItem);
                default:
                    throw new Exception($"CustomReportItem of type '{reportItem.Type}' is not supported.");
            }
        }
    }
}
