/*
 * Builds the report name, page number and current date text boxes for the page settings panel.
 * Each box is made through the supplied createTextBox delegate, whose shape matches
 * TextBoxFactory.CreateTextBox. It gets a resource string as its expression, the default
 * information height and the panel width, and is then placed against the given page size.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class PageSettingsTextBoxFactory : InfoPanelFactoryBase
    {
        private Func<string, Length, Length, Func<Type, ReportItem>, TextBox> _createTextBox;
        private Func<Type, ReportItem> _createReportItemFunc;

        public PageSettingsTextBoxFactory(Func<string, Length, Length, Func<Type, ReportItem>, TextBox> createTextBox, Func<Type, ReportItem> createReportItemFunc)
        {
            _createReportItemFunc = createReportItemFunc;
            // Only createTextBox is required to be non-null; createReportItemFunc is passed
            // through as given.
            _createTextBox = createTextBox ?? throw new ArgumentNullException(nameof(createTextBox));
        }

        public TextBox CreateReportName(Length pageWidth, Length pageHeight, Length panelWidth)
        {
            var reportTextBox =  _createTextBox.Invoke(PageSettingsReportNameTextBox,
                LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.InformationTextBoxHeight),
                panelWidth, _createReportItemFunc);

            // Centres the box vertically in inches: an 11 in page and a 0.25 in box give a top of
            // 5.375 in. If the box is taller than the page, it is returned with neither Top nor
            // Left set.
            var top = (float) pageHeight.ToInches() / 2 - (float)reportTextBox.Height.ToInches() / 2;
            if (top < 0)
                return reportTextBox;
            reportTextBox.Top = LengthUnitConverter.ConvertToGlobalUnits(new Length(top, Length.Unit.Inch));
            // The box width is panelWidth, so an 8.5 in page and a 6.5 in panel give a left of 1
            // in. A negative result leaves Left unset.
            var left = (float) pageWidth.ToInches() / 2 - (float)reportTextBox.Width.ToInches() / 2;
            if (left < 0)
                return reportTextBox;
            reportTextBox.Left = LengthUnitConverter.ConvertToGlobalUnits(new Length(left, Length.Unit.Inch));
            return reportTextBox;
        }

        public TextBox CreatePageNumbers( Length pageWidth, Length pageHeight, Length panelWidth)
        {
            var pageNumbersTextBox = _createTextBox.Invoke(PageSettingsPageNumbersTextBox,
                LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.InformationTextBoxHeight),
                panelWidth, _createReportItemFunc);
            // The expression reduces to the box's own height, so a 0.25 in box gets Top 0.25 in
            // whatever the page height.
            var top = pageHeight - (pageHeight - pageNumbersTextBox.Height);
            if (top.ToInches() < 0)
                return pageNumbersTextBox;
            pageNumbersTextBox.Top = LengthUnitConverter.ConvertToGlobalUnits(top);
            // Places the box against the right edge: an 8.5 in page and a 6.5 in box give a left
            // of 2 in.
            var left = pageWidth - pageNumbersTextBox.Width;
            if (left.ToInches() < 0)
                return pageNumbersTextBox;
            pageNumbersTextBox.Left = LengthUnitConverter.ConvertToGlobalUnits(left);
            return pageNumbersTextBox;
           
        }

        public TextBox CreateCurrentDate(Length pageHeight, Length panelWidth)
        {
            var currentDateTextBox = _createTextBox(PageSettingsCurrentDataTextBox,
                LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.InformationTextBoxHeight),
                panelWidth, _createReportItemFunc);
            var top = pageHeight - (pageHeight - currentDateTextBox.Height);
            if (top.ToInches() < 0)
                return currentDateTextBox;
            currentDateTextBox.Top = LengthUnitConverter.ConvertToGlobalUnits(top);
            currentDateTextBox.Left = LengthUnitConverter.ConvertToGlobalUnits(new Length(0, Length.Unit.Inch));
            return currentDateTextBox;
        }
    }   
}
