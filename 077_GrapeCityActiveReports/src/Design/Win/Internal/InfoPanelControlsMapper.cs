/*
 * Decides which information panels (page numbers, current date, report name) go into the page
 * header or the page footer, following the flags in the page settings, and gives each a default
 * width. Page numbers and the date go to the footer when a footer is included and to the header
 * otherwise. The report name goes to the header when one is included and to the footer otherwise.
 * After the panels are picked, their widths are scaled down together so their sum fits the
 * available width; they are never enlarged.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class InfoPanelControlsMapper
    {
        /// <summary>
        /// Read on every call, so the maps reflect the flags at the moment they are requested.
        /// </summary>
        private PageSettingsModel _pageSettings;
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoPanelControlsMapper"/> class.
        /// </summary>
        /// <param name="pageSettings">Page setting options.</param>
        public InfoPanelControlsMapper(PageSettingsModel pageSettings)
        {
            _pageSettings = pageSettings;
        }

        /// <summary>
        /// Returns an empty list when no header is included, unless onlyPageNumbers is set. When
        /// onlyPageNumbers is true, the include check is skipped and only the report name can be
        /// added, because the page number and date branches both require it to be false.
        /// </summary>
        internal IEnumerable<InfoPanel> GetHeaderControlsMap(Length availableWidth, bool onlyPageNumbers = false)
        {
            if (!_pageSettings.IncludePageHeader && !onlyPageNumbers)
            {
                return new List<InfoPanel>();
            }

            var infoPanelNames = new List<InfoPanel>();

            // Page numbers and the date appear here only when there is no footer to hold them,
            // which matches the conditions in the builder's header setup.
            if (_pageSettings.ShowPageNumbers && !_pageSettings.IncludePageFooter && !onlyPageNumbers)
            {
                infoPanelNames.Add(new InfoPanel()
                {
                    Type = InfoPanelType.PageNumbers,
                    Width = GetWidthLength(InfoPanelType.PageNumbers),
                });
            }

            if (_pageSettings.ShowCurrentDate && !_pageSettings.IncludePageFooter && !onlyPageNumbers)
            {
                infoPanelNames.Add(new InfoPanel()
                {
                    Type = InfoPanelType.CurrentDate,
                    Width = GetWidthLength(InfoPanelType.CurrentDate),
                });
            }

            if (_pageSettings.ShowReportName)
            {
                infoPanelNames.Add(new InfoPanel()
                {
                    Type = InfoPanelType.ReportName,
                    Width = GetWidthLength(InfoPanelType.ReportName),
                });
            }

            // Resizes the panels in place, so the returned objects already carry their fitted
            // widths.
            CalculateControlsWidths(infoPanelNames, availableWidth);

            return infoPanelNames;
        }

        /// <summary>
        /// With onlyCurrentDate true, the footer include check is bypassed, page numbers and the
        /// date are added whenever they are shown, and the report name is left out.
        /// </summary>
        internal IEnumerable<InfoPanel> GetFooterControlsMap(Length availableWidth, bool onlyCurrentDate = false)
        {

            if (!_pageSettings.IncludePageFooter && !onlyCurrentDate)
            {
                return new List<InfoPanel>();
            }

            var infoPanelNames = new List<InfoPanel>();
            if (_pageSettings.ShowPageNumbers && (_pageSettings.IncludePageFooter || onlyCurrentDate))
            {
                infoPanelNames.Add(new InfoPanel()
                {
                    Type = InfoPanelType.PageNumbers,
                    Width = GetWidthLength(InfoPanelType.PageNumbers),
                });
            }

            if (_pageSettings.ShowCurrentDate && (_pageSettings.IncludePageFooter || onlyCurrentDate))
            {
                infoPanelNames.Add(new InfoPanel()
                {
                    Type = InfoPanelType.CurrentDate,
                    Width = GetWidthLength(InfoPanelType.CurrentDate),
                });
            }

            // The report name falls back to the footer only when no header exists to hold it.
            if (_pageSettings.ShowReportName && !_pageSettings.IncludePageHeader && !onlyCurrentDate)
            {
                infoPanelNames.Add(new InfoPanel()
                {
                    Type = InfoPanelType.ReportName,
                    Width = GetWidthLength(InfoPanelType.ReportName),
                });
            }

            CalculateControlsWidths(infoPanelNames, availableWidth);

            return infoPanelNames;
        }

        /// <summary>
        /// Page numbers get the big default width, and the date and the report name get the small
        /// one; any other type gets Length.Empty.
        /// </summary>
        private Length GetWidthLength(InfoPanelType infoPanel)
        {
            switch (infoPanel)
            {
                case InfoPanelType.PageNumbers:
                    return ReportDefaults.BigInfoPanelWidth.ConvertToGlobalUnits();
                case InfoPanelType.CurrentDate:
                case InfoPanelType.ReportName:
                    return ReportDefaults.SmallInfoPanelWidth.ConvertToGlobalUnits();
                default:
                    return Length.Empty;
            }
        }

        /// <summary>
        /// Scales every width by available width divided by the total width. For example, panels of
        /// 4, 2 and 2 inches on a 6 inch body give a factor of 0.75 and become 3, 1.5 and 1.5
        /// inches. Because the panels are changed through the enumerable, it must yield the same
        /// instances each time, as the List passed here does.
        /// </summary>
        private void CalculateControlsWidths(IEnumerable<InfoPanel> infoControlsMap, Length availableWidth)
        {
            if (infoControlsMap == null || !infoControlsMap.Any())
            {
                return;
            }

            var availableWidthInches = availableWidth.ToInches();
            var controlsWidthSum = GetControlsWidthSum(infoControlsMap);

            var scaleFactor = GetScaleFactor(availableWidthInches, controlsWidthSum);

            // Capping at 1 keeps panels at their default width when there is spare room, instead
            // of stretching them to fill the body.
            if (scaleFactor > 1)
            {
                scaleFactor = 1;
            }

            for (int i = 0; i < infoControlsMap.Count(); i++)
            {
                var scaledWidth = infoControlsMap.ElementAt(i).Width.ToInches() * scaleFactor;
                infoControlsMap.ElementAt(i).Width = new Length(scaledWidth, Length.Unit.Inches).ConvertToGlobalUnits();
            }
        }

        /// <summary>
        /// Returns 0 when the divisor is zero, negative or NaN, which avoids a division by zero;
        /// with a factor of 0 every panel width becomes 0.
        /// </summary>
        private float GetScaleFactor(float leftPart, float rightPart)
        {
            if (!(rightPart > 0))
            {
                return 0;
            }

            return leftPart / rightPart;
        }

        /// <summary>
        /// Adds the panel widths in inches, so the result is in the same unit as the available
        /// width it is compared against.
        /// </summary>
        private float GetControlsWidthSum(IEnumerable<InfoPanel> infoControlsMap)
        {
            float result = 0;

            if (infoControlsMap == null || !infoControlsMap.Any())
            {
                return result;
            }

            for (int i = 0; i < infoControlsMap.Count(); i++)
            {
                result += infoControlsMap.ElementAt(i).Width.ToInches();
            }

            return result;
        }
    }
}
