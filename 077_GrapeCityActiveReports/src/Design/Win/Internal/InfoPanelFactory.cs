/*
 * Builds the report-name, page-number and current-date text boxes and places each one from the
 * page size and the margins in the page settings. Each box is made through the injected delegate,
 * with the default information height and the given width. It is then positioned by arithmetic in
 * inches and converted back to global units, and any negative position is clamped to zero.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class InfoPanelFactory : IPageSettingsInfoPanelsFactory
    {
        private Func<string, Length, Length, PageReportModel.TextBox> _createTextBox;
        private PageSettingsModel _settings;
        public InfoPanelFactory(Func<string, Length, Length, PageReportModel.TextBox> createTextBox, PageSettingsModel settings)
        {
            // The delegate is required, but settings is not checked even though every method reads
            // its margins.
            _createTextBox = createTextBox ?? throw new ArgumentNullException("createTextBox");
            _settings = settings;
        }

        public PageReportModel.TextBox CreateReportName(Length pageWidth, Length pageHeight, Length width)
        {
            var reportNameTextBox = _createTextBox(DataBindingWizardResources.PageSettingsReportNameTextBox, ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), width);
            // The report name sits one information-box height below the top.
            reportNameTextBox.Top = ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits();
            // This centres the box on the page and shifts it left by the left margin. For an 8.5in
            // page, a 3in box and a 1in left margin: 4.25 − 1.5 − 1 = 1.75in.
            var left = pageWidth.ToInches() / 2 - reportNameTextBox.Width.ToInches() / 2 - _settings.MarginValue.Left;
            if (left < 0)
                left = 0;
            reportNameTextBox.Left = new Length(left, Length.Unit.Inches).ConvertToGlobalUnits();
            return reportNameTextBox;
        }

        public PageReportModel.TextBox CreatePageNumbers(Length pageWidth, Length pageHeight, Length width)
        {
            var pageNumbersTextBox = _createTextBox(DataBindingWizardResources.PageSettingsPageNumbersTextBox, ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), width);
            var bottomOffset = pageHeight - pageNumbersTextBox.Height;
            // This puts the box on the bottom row of the height left between the margins. For an
            // 11in page, a 0.25in box and 1in top and bottom margins: 10.75 − 2 = 8.75in.
            var top = bottomOffset.ToInches() - (_settings.MarginValue.Top + _settings.MarginValue.Bottom);
            if (top < 0)
                top = 0;
            pageNumbersTextBox.Top = new Length(top, Length.Unit.Inches).ConvertToGlobalUnits();

            bottomOffset = (pageWidth - pageNumbersTextBox.Width);
            // This aligns the box to the right. For an 8.5in page, a 2in box and 1in side margins:
            // 6.5 − 2 = 4.5in, so the right edge lands at 6.5in, the width left between the
            // margins.
            var left = bottomOffset.ToInches() - (_settings.MarginValue.Left + _settings.MarginValue.Right);
            if (left < 0)
                left = 0;
            pageNumbersTextBox.Left = new Length(left, Length.Unit.Inches).ConvertToGlobalUnits();
            return pageNumbersTextBox;
        }

        public PageReportModel.TextBox CreateCurrentDate(Length pageHeight, Length width)
        {
            var currentDateTextBox = _createTextBox(DataBindingWizardResources.PageSettingsCurrentDataTextBox, ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), width);
            var bottomOffset = pageHeight - currentDateTextBox.Height;
            var top = bottomOffset.ToInches() - (_settings.MarginValue.Top + _settings.MarginValue.Bottom);
            if (top < 0)
                top = 0;
            currentDateTextBox.Top = new Length(top, Length.Unit.Inches).ConvertToGlobalUnits();
            // The current date takes the same bottom row as the page numbers, but at the left
            // edge.
            currentDateTextBox.Left = new Length(0, Length.Unit.Inches).ConvertToGlobalUnits();
            return currentDateTextBox;
        }
    }
}
