/*
 * Builds the text boxes for the report name, page numbers and current date, using an injected
 * delegate with a fixed information box height and the width chosen by the mapper. Each method
 * then sets Top and Left from the parent band's size. Whenever an offset comes out negative, the
 * method returns early, and the box keeps whatever position the delegate gave it.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IInfoPanelFactory = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.IPageSettingsInfoPanelsFactory;
    internal class InfoPanelFactory2 : IInfoPanelFactory
    {
        /// <summary>
        /// Takes the display text, the height and the width, and returns a new text box. It is
        /// required, and the constructor rejects null.
        /// </summary>
        private Func<string, Length, Length, TextBox> _createTextBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoPanelFactory2"/> class.
        /// </summary>
        /// <param name="createTextBox">Function which create a common textbox.</param>
        public InfoPanelFactory2(Func<string, Length, Length, TextBox> createTextBox)
        {
            _createTextBox = createTextBox ?? throw new ArgumentNullException(nameof(createTextBox));
        }

        /// <inheritdoc />
        public TextBox CreateReportName(Length reportWidth, Length parentHeight, Length width)
        {
            var textBox = this._createTextBox(DataBindingWizardResources.PageSettingsReportNameTextBox, ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), width);
            // Centers the box vertically; for example, a 0.5 inch band and a 0.25 inch box give a
            // top of 0.125 inches.
            var top = parentHeight.ToInches() / 2 - textBox.Height.ToInches() / 2;
            if (top < 0)
            {
                // A box taller than the band leaves both Top and Left unset, since this early
                // return also skips the horizontal centering.
                return textBox;
            }

            textBox.Top = new Length(top, Length.Unit.Inches).ConvertToGlobalUnits();

            // Centers the box horizontally across the full report width.
            var left = reportWidth.ToInches() / 2 - textBox.Width.ToInches() / 2;
            if (left < 0)
            {
                return textBox;
            }

            textBox.Left = new Length(left, Length.Unit.Inches).ConvertToGlobalUnits();
            return textBox;
        }

        /// <inheritdoc />
        public TextBox CreatePageNumbers(Length parentWidth, Length parentHeight, Length width)
        {
            var textBox = this._createTextBox(DataBindingWizardResources.PageSettingsPageNumbersTextBox, ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), width);
            // This arithmetic reduces to the text box's own height.
            var top = parentHeight - (parentHeight - textBox.Height);
            if (top.ToInches() < 0)
            {
                return textBox;
            }

            textBox.Top = top.ConvertToGlobalUnits();

            // Right-aligns the box: its left edge sits one box width in from the parent's right
            // edge.
            var left = parentWidth - textBox.Width;
            if (left.ToInches() < 0)
            {
                return textBox;
            }

            textBox.Left = left.ConvertToGlobalUnits();
            return textBox;
        }

        /// <inheritdoc />
        public TextBox CreateCurrentDate(Length parentHeight, Length width)
        {
            var textBox = this._createTextBox(DataBindingWizardResources.PageSettingsCurrentDataTextBox, ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), width);
            var top = parentHeight - (parentHeight - textBox.Height);
            if (top.ToInches() < 0)
            {
                return textBox;
            }

            textBox.Top = top.ConvertToGlobalUnits();
            // The date is always pinned to the left edge, so it does not overlap the page numbers
            // at the right edge or the centered report name.
            textBox.Left = new Length(0, Length.Unit.Inches).ConvertToGlobalUnits();
            return textBox;
        }
    }
}
