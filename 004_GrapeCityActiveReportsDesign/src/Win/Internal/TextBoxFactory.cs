/*
 * Creates a styled report text box from an expression string and a size. The caller's factory
 * makes the item, and the report defaults supply font, alignment and padding.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TextBoxFactory
    {
        public  static TextBox CreateTextBox(string expressionValue, Length height, Length width, Func<Type, ReportItem> createReportItemFunc)
        {
            // The factory must return a TextBox for typeof(TextBox); anything else fails this
            // cast.
            var textBoxItem = (TextBox)createReportItemFunc.Invoke(typeof(TextBox));
            textBoxItem.Value = ExpressionInfo.FromString(expressionValue);
            // CanGrow lets the box grow taller than the given height to fit its content.
            textBoxItem.CanGrow = true;
            textBoxItem.Height = LengthUnitConverter.ConvertToGlobalUnits(height);
            textBoxItem.Width = LengthUnitConverter.ConvertToGlobalUnits(width);
            textBoxItem.Style = new Style
            {
                FontFamily = ReportDefaults.PageSettingsFooterHeaderSummariesTextBoxFontName,
                FontSize = ReportDefaults.PageSettingsFooterHeaderSummariesTextBoxFontSize,
                PaddingBottom = ReportDefaults.TextBoxPadding,
                PaddingLeft = ReportDefaults.TextBoxPadding,
                PaddingRight = ReportDefaults.TextBoxPadding,
                PaddingTop = ReportDefaults.TextBoxPadding,
                TextAlign = ReportDefaults.PageSettingsFooterHeaderSummariesTextBoxAlign
            };
         
            return textBoxItem;
        }
    }
}
