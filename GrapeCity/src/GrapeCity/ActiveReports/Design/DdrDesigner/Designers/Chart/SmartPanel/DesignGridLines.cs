/*
 * Wraps a chart grid lines model object so a designer can edit its visibility flag and style. Each
 * setter writes through only when the value changes, then reports the owning report item as
 * changed via the component change service on the owner's site. An instance built with the
 * parameterless constructor has no owner, so its edits go unannounced until Initialize binds one.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal sealed class DesignGridLines
    {
        #region Fields (2)

        private PageReportModel.GridLines _realGridLines;
        private PageReportModel.ReportItem _owner;

        #endregion

        #region Constructors (2)
        public DesignGridLines() =>
            _realGridLines = new PageReportModel.GridLines();

        public DesignGridLines(PageReportModel.GridLines a, PageReportModel.ReportItem b) => Initialize(a, b);

        #endregion Constructors

        #region Methods (2)

        public void Initialize(PageReportModel.GridLines a, PageReportModel.ReportItem b)
        {
            _realGridLines = a;
            _owner = b;
        }

        private void RaiseComponentChanged()
        {
            // Skipped silently when the owner, its site or the change service is missing; the null
            // member and values report the owner as changed as a whole.
            if (_owner != null && _owner.Site != null)
            {
                if (_owner.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) is System.ComponentModel.Design.IComponentChangeService changeService)
                {
                    changeService.OnComponentChanged(_owner, null, null, null);
                }
            }    
        }
        #endregion Methods

        #region Properties (2)
        public bool ShowGridLines
        {
            get { return _realGridLines.ShowGridLines; }
            set
            {
                if (_realGridLines.ShowGridLines != value)
                {
                    _realGridLines.ShowGridLines = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.Style Style
        {
            get { return _realGridLines.Style; }
            set
            {
                if (_realGridLines.Style != value)
                {
                    _realGridLines.Style = value;
                    RaiseComponentChanged();
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Unwraps to the model grid lines; a null wrapper throws NullReferenceException.
        /// </summary>
        public static explicit operator PageReportModel.GridLines(DesignGridLines gridLines) => gridLines._realGridLines;
    }
}
