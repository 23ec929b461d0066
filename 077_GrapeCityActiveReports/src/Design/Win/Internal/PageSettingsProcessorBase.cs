/*
 * Base class for page-settings processors. It holds the settings model, builds information text
 * boxes with one shared style, and tags a report with its paper kind. Subclasses implement
 * SetupPageSettings and call CreateTextBox and AddCustomProperty from it.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class PageSettingsProcessorBase
    {
        private PageSettingsModel _pageSettings;

        internal abstract Report SetupPageSettings(Report reportItams);

        protected PageSettingsProcessorBase(PageSettingsModel settings)
        {
            _pageSettings = settings;
        }
        protected PageSettingsModel PageSettings
        {
            get
            {
                return _pageSettings;
            }
        }

        /// <summary>
        /// The value is parsed as an expression, and CanGrow lets the box grow taller. Height and
        /// width are converted to global units. Font, size, padding and alignment all come from
        /// ReportDefaults, so every information box looks the same.
        /// </summary>
        protected PageReportModel.TextBox CreateTextBox(string value, Length height, Length width)
        {
            return new PageReportModel.TextBox
            {
                Value = ExpressionInfo.Parse(value),
                CanGrow = true,
                Height = height.ConvertToGlobalUnits(),
                Width = width.ConvertToGlobalUnits(),
                Style = new PageReportModel.Style
                {
                    FontFamily = ReportDefaults.PageSettingsFooterHeaderSummariesTextBoxFontName,
                    FontSize = ReportDefaults.PageSettingsFooterHeaderSummariesTextBoxFontSize,
                    PaddingBottom = ReportDefaults.TextBoxPadding,
                    PaddingLeft = ReportDefaults.TextBoxPadding,
                    PaddingRight = ReportDefaults.TextBoxPadding,
                    PaddingTop = ReportDefaults.TextBoxPadding,
                    TextAlign = ReportDefaults.PageSettingsFooterHeaderSummariesTextBoxAlign
                }
            };
        }

        /// <summary>
        /// For section reports, the paper kind is written to the first section. For fixed-page
        /// reports, it goes to the first page of the first body item when that item is a FixedPage.
        /// A null report, no section, no FixedPage or an empty page list means nothing is written.
        /// </summary>
        protected void AddCustomProperty(Report report)
        {
            if (report == null)
                return;

            if (report.IsFixedPageReport == false)
            {
                var section = report.ReportSections.FirstOrDefault();
                if (section == null)
                    return;

                PageKindWriter.AddCustomProperty(section.CustomProperties, PageSettings.PaperSize.PaperKind);
                return;
            }

            if (!(report.Body.ReportItems.FirstOrDefault() is FixedPage fixedPage) ||
                !fixedPage.Pages.Any())
                return;

            var firstPage = fixedPage.Pages.First();
            PageKindWriter.AddCustomProperty(firstPage.CustomProperties, PageSettings.PaperSize.PaperKind);
        }
    }
}
