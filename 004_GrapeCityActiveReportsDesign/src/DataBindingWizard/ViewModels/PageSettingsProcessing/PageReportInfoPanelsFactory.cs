/*
 * Builds the report-name, page-number and current-date text boxes for a page report and places
 * them on the page using the margins in the supplied page settings. Each method asks the injected
 * text-box delegate for a box of the standard information height and the given panel width,
 * passing along the component delegate. It then computes Top and Left in inches and converts them
 * to global units. Offsets below zero are clamped to zero, so a box never starts left of or above
 * the origin.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal class PageReportInfoPanelsFactory : IPageSettingsInfoPanelsFactory
    {
        private Func<string, Length, Length, Func<Type, ReportItem>, TextBox> _createTextBox;
        private PageSettings _settings;
        private Func<Type, ReportItem> _createComponentFunc;

        public PageReportInfoPanelsFactory(Func<string, Length, Length, Func<Type, ReportItem>, TextBox> createTextBox,
            PageSettings settings,
            Func<Type, ReportItem> createComponentFunc)
        {
            _createComponentFunc = createComponentFunc;
            // Only the text-box delegate is required; settings and the component delegate are
            // stored unchecked, and every Create method reads margins from settings.
            _createTextBox = createTextBox ?? throw new ArgumentNullException(nameof(createTextBox));
            _settings = settings;
        }

        public TextBox CreateReportName(Length pageWidth, Length pageHeight, Length panelWidth)
        {
            var textBox = _createTextBox(DataBindingWizardResources.PageSettingsReportNameTextBox,
                CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.InformationTextBoxHeight),
                panelWidth,
                _createComponentFunc);

            textBox.Top = CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.InformationTextBoxHeight);

            // Centers the box on the page, then shifts it left by the left margin; e.g. an 8.5 in
            // page, a 3 in box and a 1 in margin give 4.25 - 1.5 - 1 = 1.75 in.
            var leftInInches = pageWidth.ToInches() / 2 - textBox.Width.ToInches() / 2 - _settings.MarginValue.Left;
            if (leftInInches < 0)
                leftInInches = 0;

            textBox.Left = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(leftInInches, Length.Unit.Inches));

            return textBox;
        }

        public TextBox CreatePageNumbers(Length pageWidth, Length pageHeight, Length panelWidth)
        {
            var textBox =
                _createTextBox(DataBindingWizardResources.PageSettingsPageNumbersTextBox,
                    CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.InformationTextBoxHeight),
                    panelWidth,
                    _createComponentFunc);

            // Bottom-aligns the box within the height left after both vertical margins; e.g. an 11
            // in page, a 0.25 in box and 1 in margins give 8.75 in.
            float topInInches = (pageHeight - textBox.Height).ToInches() - (_settings.MarginValue.Top + _settings.MarginValue.Bottom);
            if (topInInches < 0)
                topInInches = 0;

            textBox.Top = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(topInInches, Length.Unit.Inches));

            // Right-aligns the same way, subtracting both horizontal margins from the free width.
            float leftInInches = (pageWidth - textBox.Width).ToInches() - (_settings.MarginValue.Left + _settings.MarginValue.Right);
            if (leftInInches < 0)
                leftInInches = 0;

            textBox.Left = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(leftInInches, Length.Unit.Inches));

            return textBox;
        }

        public TextBox CreateCurrentDate(Length pageHeight, Length panelWidth)
        {
            var textBox =
                _createTextBox(DataBindingWizardResources.PageSettingsCurrentDataTextBox,
                    CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.InformationTextBoxHeight),
                    panelWidth,
                    _createComponentFunc);

            float topInInches = (pageHeight - textBox.Height).ToInches() - (_settings.MarginValue.Top + _settings.MarginValue.Bottom);
            if (topInInches < 0)
                topInInches = 0;

            textBox.Top = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(topInInches, Length.Unit.Inches));

            // The date sits at the left edge, opposite the right-aligned page numbers.
            textBox.Left = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(0, Length.Unit.Inches));

            return textBox;
        }
    }
}
