using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [ToolboxItem(false)] // hide from tool box
    public sealed class Page : ReportComponentContainer, IRdlContainer
    {
        public Page()
        {
            Style = new Style();
        }

        /// <summary>
        /// Gets or sets the layout style for a report item on a page.
        /// </summary>
        public Style Style { get; set; }

        /// <inheritdoc />
        public new ISite Site
        {
            get
            {
                // The own site wins; otherwise the parent's site is used, and the result is null
                // when neither exists.
                return base.Site ?? Parent?.Site;
            }

            // Assignments are ignored, so reading Site never returns a value set here.
            set
            {
                // Do nothing as we override getter.
            }
        }

        /// <summary>
        /// Throw an exception when the any placeholder value is empty
        /// </summary>
        public bool ThrowIfPlaceHoldersEmpty { get; set; }

        /// <inheritdoc cref="Section.Visibility"/>
        public Visibility Visibility { get; set; } = new Visibility();

        /// <inheritdoc />
        public Length Width { get; set; } = Length.Empty;

        /// <inheritdoc />
        public Length Height { get; set; } = Length.Empty;

        /// <summary>
        /// Gets or sets the paper orientation value for the page.
        /// </summary>
        public PaperOrientation PaperOrientation { get; set; }

        /// <summary>
        /// Gets or sets the left margin for the page.
        /// </summary>
        public Length LeftMargin
        {
            get { return _leftMargin; }
            // Each margin passes through ReportValidator.ValidateLength before it is stored.
            set { _leftMargin = ReportValidator.ValidateLength(value); }
        }

        /// <summary>
        /// Gets or sets the right margin for the page.
        /// </summary>
        public Length RightMargin
        {
            get { return _rightMargin; }
            set { _rightMargin = ReportValidator.ValidateLength(value); }
        }

        /// <summary>
        /// Gets or sets the top margin for the page.
        /// </summary>
        public Length TopMargin
        {
            get { return _topMargin; }
            set { _topMargin = ReportValidator.ValidateLength(value); }
        }

        /// <summary>
        /// Gets or sets the bottom margin for the page.
        /// </summary>
        public Length BottomMargin
        {
            get { return _bottomMargin; }
            set { _bottomMargin = ReportValidator.ValidateLength(value); }
        }

        /// <summary>
        /// Gets the page's custom properties; the designers keep the page's paper kind here. Created on first read.
        /// </summary>
        public CustomPropertyDefinitionCollection CustomProperties => _customProperties ??= new CustomPropertyDefinitionCollection();

        private Length _leftMargin;
        private Length _rightMargin;
        private Length _topMargin;
        private Length _bottomMargin;
        private CustomPropertyDefinitionCollection _customProperties;
    }
}
