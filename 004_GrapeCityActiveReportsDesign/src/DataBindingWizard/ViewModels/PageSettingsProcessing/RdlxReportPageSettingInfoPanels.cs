/*
 * Builds the text boxes placed on page-settings info panels: the report name, the page numbers and
 * the current date. Each box is made by the injected createTextBox delegate, whose signature
 * ReportInfoHelper.CreateTextBox matches, from a resource expression, a fixed height and the panel
 * width. Each box is then positioned on the page. Whenever a computed coordinate is negative, the
 * method returns early and leaves that coordinate and any later one unset.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal class RdlxReportPageSettingInfoPanels : IPageSettingsInfoPanelsFactory
    {
        private readonly Func<string, Length, Length, Func<Type, ReportItem>, TextBox> _createTextBox;
        private readonly Func<Type, ReportItem> _createReportItemFunc;

        public RdlxReportPageSettingInfoPanels(
            Func<string, Length, Length, Func<Type, ReportItem>, TextBox> createTextBox,
            Func<Type, ReportItem> createReportItemFunc)
        {
            _createReportItemFunc = createReportItemFunc;
            // Only createTextBox is checked for null; createReportItemFunc is passed through
            // unchecked to every call.
            _createTextBox = createTextBox ?? throw new ArgumentNullException(nameof(createTextBox));
        }

        public TextBox CreateReportName(Length pageWidth, Length pageHeight, Length panelWidth)
        {
            TextBox reportName = _createTextBox(DataBindingWizardResources.PageSettingsReportNameTextBox, UnitConverter.ConvertToGlobalUnits(Constants.InformationTextBoxHeight), panelWidth, _createReportItemFunc);

            // Centers the box vertically: an 11 in page and a 0.25 in box give 5.5 - 0.125 = 5.375
            // in. A box taller than the page gives a negative value and leaves both Top and Left
            // unset.
            float topCoord = pageHeight.ToInches() / 2 - reportName.Height.ToInches() / 2;
            if (topCoord < 0)
            {
                return reportName;
            }
            reportName.Top = UnitConverter.ConvertToGlobalUnits(new Length(topCoord, Length.Unit.Inches));
            // Centers the box horizontally the same way: an 8.5 in page and an 8 in wide box give
            // 0.25 in.
            float leftCoord = pageWidth.ToInches() / 2 - reportName.Width.ToInches() / 2;
            if (leftCoord < 0)
            {
                return reportName;
            }
            reportName.Left = UnitConverter.ConvertToGlobalUnits(new Length(leftCoord, Length.Unit.Inches));

            return reportName;
        }

        public TextBox CreatePageNumbers(Length pageWidth, Length pageHeight, Length panelWidth)
        {
            TextBox pageNumbers = _createTextBox(DataBindingWizardResources.PageSettingsPageNumbersTextBox, UnitConverter.ConvertToGlobalUnits(Constants.InformationTextBoxHeight), panelWidth, _createReportItemFunc);
            // The page height cancels out, so the coordinate equals the box's own height, for
            // example 0.25 in.
            Length coord = pageHeight - (pageHeight - pageNumbers.Height);

            if (coord.ToInches() < 0)
            {
                return pageNumbers;
            }

            pageNumbers.Top = UnitConverter.ConvertToGlobalUnits(coord);
            // Places the right edge at the page width: an 8.5 in page minus an 8 in box gives 0.5
            // in. A box wider than the page leaves Left unset.
            coord = pageWidth - (pageNumbers.Width);
            if (coord.ToInches() < 0)
            {
                return pageNumbers;
            }
            pageNumbers.Left = UnitConverter.ConvertToGlobalUnits(coord);
            return pageNumbers;
        }

        public TextBox CreateCurrentDate(Length pageHeight, Length panelWidth)
        {
            TextBox currentDate = _createTextBox(DataBindingWizardResources.PageSettingsCurrentDataTextBox, UnitConverter.ConvertToGlobalUnits(Constants.InformationTextBoxHeight), panelWidth, _createReportItemFunc);
            Length coord = pageHeight - (pageHeight - currentDate.Height);

            if (coord.ToInches() < 0)
            {
                return currentDate;
            }
            currentDate.Top = UnitConverter.ConvertToGlobalUnits(coord);
            // Left is fixed at zero, so the date sits at the left edge.
            currentDate.Left = UnitConverter.ConvertToGlobalUnits(new Length(0.0, Length.Unit.Inches));
            return currentDate;
        }
    }

    internal static class ReportInfoHelper
    {
        public static TextBox CreateTextBox(string expressionValue, Length height, Length width, Func<Type, ReportItem> createReportItemFunc)
        {
            // The factory's result is cast, so it must return a TextBox when given
            // typeof(TextBox).
            TextBox textBox = (TextBox)createReportItemFunc(typeof(TextBox));
            textBox.Value = ExpressionInfo.FromString(expressionValue);
            textBox.CanGrow = true;
            textBox.Height = UnitConverter.ConvertToGlobalUnits(height);
            textBox.Width = UnitConverter.ConvertToGlobalUnits(width);
            // The whole style is replaced, with font, size, equal padding on all sides and
            // alignment all taken from the constants.
            textBox.Style = new Style
            {
                FontFamily = Constants.PageSettingsFooterHeaderSummariesTextBoxFontName,
                FontSize = Constants.PageSettingsFooterHeaderSummariesTextBoxFontSize,
                PaddingBottom = Constants.TextBoxPadding,
                PaddingLeft = Constants.TextBoxPadding,
                PaddingRight = Constants.TextBoxPadding,
                PaddingTop = Constants.TextBoxPadding,
                TextAlign = Constants.PageSettingsFooterHeaderSummariesTextBoxAlign
            };
            return textBox;
        }
    }
}
