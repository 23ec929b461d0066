/*
 * Holds the numbering, size, margins and paper settings of one rendered page, all fixed when it is
 * constructed. The constructor turns zero-based indices into one-based page numbers. It keeps the
 * layout margins as integers, apart from the float paper measurements. The header, body and footer
 * areas stay unset until SetSections is called with exactly three sections. SectionLabel and those
 * three areas are the only state that can change after construction.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    sealed class RenderedPage : ILayoutPage, ILayoutPrintPage, IReportSectionLayoutPage
    {
        /// <summary>
        /// Integer layout margins, set once in the constructor and kept separate from the float
        /// paper margins below.
        /// </summary>
        internal readonly int LeftMargin;

        internal readonly int TopMargin;

        internal readonly int RightMargin;

        internal readonly int BottomMargin;

        private readonly bool isFirstInSection;

        public bool IsFirstInSection => isFirstInSection;

        string sectionLabel;

        /// <summary>
        /// Unlike the other page properties, the label has a public setter, so it can be assigned
        /// after the page is built.
        /// </summary>
        public string SectionLabel
        {
            get => sectionLabel;
            set => sectionLabel = value;
        }

        private readonly PaperOrientation paperOrientation;

        private readonly float paperWidth;

        private readonly float paperHeight;

        private readonly float paperLeftMargin;

        private readonly float paperTopMargin;

        private readonly float paperRightMargin;

        private readonly float paperBottomMargin;

        public RenderedPage(
          System.Drawing.SizeF size,
          int originalPageIndex,
          int pageIndex,
          int groupIndex,
          int themeIndex,
          int leftMargin,
          int topMargin,
          int rightMargin,
          int bottomMargin,
          bool isLastInDocument,
          PaperOrientation paperOrientation,
          float paperWidth,
          float paperHeight,
          float paperLeftMargin,
          float paperTopMargin,
          float paperRightMargin,
          float paperBottomMargin,
          bool isFirstInSection)
        {
            // Callers pass zero-based indices; for example, originalPageIndex 0 is stored as
            // OriginalPageNumber 1, and pageIndex 4 as PageNumber 5.
            OriginalPageNumber = originalPageIndex + 1;
            PageNumber = pageIndex + 1;
            IsLastInDocument = isLastInDocument;
            GroupIndex = groupIndex;
            ThemeIndex = themeIndex;
            // Width and Height come from the size argument and may differ from the paper width and
            // height passed separately.
            Width = size.Width;
            Height = size.Height;
            LeftMargin = leftMargin;
            TopMargin = topMargin;
            RightMargin = rightMargin;
            BottomMargin = bottomMargin;
            this.paperOrientation = paperOrientation;
            this.paperWidth = paperWidth;
            this.paperHeight = paperHeight;
            this.paperLeftMargin = paperLeftMargin;
            this.paperTopMargin = paperTopMargin;
            this.paperRightMargin = paperRightMargin;
            this.paperBottomMargin = paperBottomMargin;
            this.isFirstInSection = isFirstInSection;
        }

        public PaperOrientation PaperOrientation => paperOrientation;

        public float PaperWidth => paperWidth;

        public float PaperHeight => paperHeight;

        public float PaperLeftMargin => paperLeftMargin;

        public float PaperTopMargin => paperTopMargin;

        public float PaperRightMargin => paperRightMargin;

        public float PaperBottomMargin => paperBottomMargin;

        public int GroupIndex { get; private set; }

        public int ThemeIndex { get; private set; }

        public int OriginalPageNumber { get; private set; }

        public int PageNumber { get; private set; }

        public bool IsLastInDocument { get; private set; }

        /// <summary>
        /// BodyArea, Header and Footer are null until SetSections has run.
        /// </summary>
        public ILayoutArea BodyArea { get; private set; }

        public float Width { get; private set; }

        public float Height { get; private set; }

        public ILayoutArea Header { get; private set; }

        public ILayoutArea Footer { get; private set; }

        /// <summary>
        /// Each call replaces all three areas, so calling it again overwrites the earlier sections.
        /// </summary>
        public void SetSections(ILayoutSection[] sections)
        {
            if (sections == null)
            {
                throw new ArgumentNullException(nameof(sections));
            }

            // Any length other than three is rejected before assignment; a two-element array
            // throws here and leaves the previous areas untouched.
            if (sections.Length != 3)
            {
                throw new ArgumentException($"Expected 3 page sections got {sections.Length}", nameof(sections));
            }

            // Position sets the role: index 0 is the header, 1 the body and 2 the footer.
            Header = sections[0];
            BodyArea = sections[1];
            Footer = sections[2];
        }
    }
}
