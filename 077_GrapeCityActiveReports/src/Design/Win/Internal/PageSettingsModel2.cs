/*
 * Holds the page setup choices of a report wizard: paper size, orientation, margin type and
 * header, footer, page number, date and report name flags. The constructor creates a
 * PaperSizeResolver and then sets defaults. A dashboard gets a custom 9 by 6 inch sheet and
 * nothing else; other report types get Normal margins and Letter paper. Setting PaperName copies a
 * paper size from the resolver, derives the orientation from its sides and passes that orientation
 * to UpdateMeasurements. Width and Height read and write the one paperSize object that
 * GetPaperSize returns.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class PageSettingsModel2 : ActiveModel
    {
        PaperOrientation orientation;
        /// <summary>
        /// Holds a clone from PaperSizeResolver, so edits through Width and Height change only this
        /// model's copy and never the resolver's list.
        /// </summary>
        DdrDesigner.Designers.DesignPaperSize paperSize;
        /// <summary>
        /// For a dashboard both margin fields keep their defaults, because InitializeDefaultValues
        /// returns before MarginType is set.
        /// </summary>
        DataBindingWizard.ViewModels.MarginType marginType;
        Margin marginValue;
        bool includePageHeader;
        bool includePageFooter;
        bool showPageNumbers;
        bool showCurrentDate;
        bool showReportName;
        PaperSizeResolver paperSizeResolver;
        private readonly bool isPageReport;

        public PageSettingsModel2(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType reportType)
        {
            paperSizeResolver = new PaperSizeResolver();
            isPageReport = reportType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType.Page;
            InitializeDefaultValues(reportType);
        }

        private void InitializeDefaultValues(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType reportType)
        {
            // Dashboards get a fixed custom 9 by 6 inch sheet converted to global units and skip
            // the margin and Letter defaults below.
            if (reportType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType.RdlDashboard)
            {
                paperSize = new DdrDesigner.Designers.DesignPaperSize(
                    PaperSizeResolver.CustomPaperName,
                    LengthUnitConverter.ConvertToGlobalUnits(new Length("9in")),
                    LengthUnitConverter.ConvertToGlobalUnits(new Length("6in")),
                    Printing.PaperKind.Custom);
                return;
            }

            // Both are set through their properties, so change notices fire and the margin value
            // is derived from the margin name.
            MarginType = MarginHelper.GetMarginName(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.MarginType.Normal);
            PaperName = GetDefaultPaperName(paperSizeResolver);
        }

        string GetDefaultPaperName(PaperSizeResolver paperSizeResolver)
        {
            var defaultPaper = paperSizeResolver.GetPaperSize(Printing.PaperKind.Letter);
            return GetDefaultPaperNameByDesignPaperSize(defaultPaper);
        }

        /// <summary>
        /// A null size falls back to PaperNames[0], which is the custom entry that
        /// PaperSizeResolver always puts first.
        /// </summary>
        internal string GetDefaultPaperNameByDesignPaperSize(DdrDesigner.Designers.DesignPaperSize paperSize)
        {
            if (paperSize != null)
                return paperSize.Name;
            else
                return paperSizeResolver.PaperNames[0];
        }

        internal bool IsPageReport => isPageReport;

        public DdrDesigner.Designers.DesignPaperSize GetPaperSize() { return paperSize; }

        public string[] PaperNames => paperSizeResolver.PaperNames;

        public bool IsCustomPaperType(string paperName) => PaperSizeResolver.IsCustomPaper(paperName);

        public Margin MarginValue => marginValue;

        public string PaperName
        {
            set
            {
                // An exact name lookup returns a clone. An unknown name throws before any field
                // changes, so the previous paper stays in place.
                var paperSizeValue = paperSizeResolver.GetPaperSize(value);
                if (paperSizeValue == null)
                    throw new Exception(DataBindingWizard.DataBindingWizardResources.UnexpectedPaperSizeValue);
                paperSize = paperSizeValue;
                RaisePropertyChanged("Width");
                RaisePropertyChanged("Height");
                RaisePropertyChanged(nameof(PaperName));
                // Orientation is derived from the new sides first, and UpdateMeasurements is then
                // given that orientation.
                UpdateOrientation();
                UpdateMeasurements(orientation);
            }
            get { return paperSize.Name; }
        }
        /// <summary>
        /// Invalid text is never equal. Otherwise both values are compared by their text form, so
        /// equality follows how Length renders each value.
        /// </summary>
        public bool IsEqualLength(string measurements, Length d)
        {
            var measurementsLength = new Length(measurements);
            return measurementsLength.IsValid && measurementsLength.ToString() == d.ToString();
        }
        public (Length, bool) GetValidLength(string value)
        {
            var length = new Length(value);
            return (length, false);
        }

        public Length Width
        {
            set
            {
                // This writes into the shared paperSize object and does not recompute the
                // orientation.
                paperSize.Width = value;
                RaisePropertyChanged(nameof(Width));
            }
            get { return paperSize.Width; }
        }
        public Length Height
        {
            set
            {
                paperSize.Height = value;
                RaisePropertyChanged(nameof(Height));
            }
            get { return paperSize.Height; }
        }
        public PaperOrientation Orientation
        {
            set
            {
                orientation = value;
                RaisePropertyChanged(nameof(Orientation));
            }
            get { return orientation; }
        }

        public void SetOrientation()
        {
            // The result is Landscape only when width is strictly greater in points, so a square
            // sheet counts as Portrait.
            if (Width.ToPoints() > Height.ToPoints())
                Orientation = PaperOrientation.Landscape;
            else
                Orientation = PaperOrientation.Portrait;
        }
        /// <summary>
        /// This uses the same rule as SetOrientation. The PaperName setter calls this method after
        /// each paper change.
        /// </summary>
        public void UpdateOrientation()
        {
            if (Width.ToPoints() > Height.ToPoints())
                Orientation = PaperOrientation.Landscape;
            else
                Orientation = PaperOrientation.Portrait;
        }

        /// <summary>
        /// Swaps the sides to match the given orientation. For example, Portrait with 11 by 8.5 in
        /// becomes 8.5 by 11 in. Equal sides are never swapped. Each swap goes through the Width
        /// and Height setters, so both raise change notices.
        /// </summary>
        public void UpdateMeasurements(PaperOrientation orient)
        {
            if (orient == PaperOrientation.Portrait)
            {
                if (Width.ToPoints() > Height.ToPoints())
                {
                    var tmp = Height;
                    Height = Width;
                    Width = tmp;
                }
                return;
            }
            if (Height.ToPoints() > Width.ToPoints())
            {
                var tmp = Width;
                Width = Height;
                Height = tmp;
            }
        }

        public string[] MarginTypeNames
        {
            get { return MarginHelper.GetMarginNames(); }
        }

        /// <summary>
        /// The setter maps a display name to a margin type and its Margin value. It raises a notice
        /// only for MarginType, so readers of MarginValue must re-read it after this changes.
        /// </summary>
        public string MarginType
        {
            get { return MarginHelper.GetMarginName(marginType); }
            set
            {
                marginType = MarginHelper.GetMarginType(value);
                marginValue = MarginHelper.GetMarginValue(marginType);
                RaisePropertyChanged("MarginType");
            }
        }

        public bool IncludePageHeader
        {
            set
            {
                includePageHeader = value;
                RaisePropertyChanged(nameof(IncludePageHeader));
            }
            get { return includePageHeader; }
        }
        public bool IncludePageFooter
        {
            set
            {
                includePageFooter = value;
                RaisePropertyChanged(nameof(IncludePageFooter));
            }
            get { return includePageFooter; }
        }
        public bool ShowPageNumbers
        {
            set
            {
                showPageNumbers = value;
                RaisePropertyChanged(nameof(ShowPageNumbers));
            }
            get { return showPageNumbers; }
        }
        public bool ShowCurrentDate
        {
            set
            {
                showCurrentDate = value;
                RaisePropertyChanged(nameof(ShowCurrentDate));
            }
            get { return showCurrentDate; }
        }
        public bool ShowReportName
        {
            set
            {
                showReportName = value;
                RaisePropertyChanged(nameof(ShowReportName));
            }
            get { return showReportName; }
        }
    }
}
