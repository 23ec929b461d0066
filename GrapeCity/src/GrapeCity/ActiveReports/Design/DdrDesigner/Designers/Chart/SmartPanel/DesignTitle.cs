/*
 * Wraps a chart axis title model object for designer editing, forwarding caption, style, position
 * and text orientation to it. Each setter writes only a value that differs from the stored one. It
 * then reports the owning report item as changed through the IComponentChangeService on the
 * owner's site. Unlike the grid lines wrapper it has no parameterless constructor, so it starts
 * bound to whatever title and owner are passed in.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class DesignTitle
    {
        #region Fields (2)

        private PageReportModel.ChartAxisTitle _realTitle;
        private PageReportModel.ReportItem _owner;

        #endregion Fields

        #region Constructors (1)
        public DesignTitle(PageReportModel.ChartAxisTitle a, PageReportModel.ReportItem b) => Initialize(a, b);
        #endregion Constructors

        #region Methods (2)

        /// <summary>
        /// Rebinds to another title and owner; with a null owner, edits still reach the title but
        /// no change is reported.
        /// </summary>
        public void Initialize(PageReportModel.ChartAxisTitle a, PageReportModel.ReportItem b)
        {
            _realTitle = a;
            _owner = b;
        }

        void RaiseComponentChanged()
        {
            // Reports nothing unless the owner, its site and the change service are all present.
            if (_owner != null && _owner.Site != null)
            {
                if (_owner.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) is System.ComponentModel.Design.IComponentChangeService changeService)
                {
                    changeService.OnComponentChanged(_owner, null, null, null);
                }
            }
        }
        #endregion Methods

        #region Properties (4)

        /// <summary>
        /// Uses the string-oriented expression converter for the caption text.
        /// </summary>
        [TypeConverter(typeof(Tools.FieldsListStringExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Enterprise.Data.Expressions.ExpressionInfo Caption
        {
            get { return _realTitle.Caption; }
            set
            {
                // An equal value is neither written nor reported, so re-assigning the same caption
                // raises no change.
                if (_realTitle.Caption != value)
                {
                    _realTitle.Caption = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.Style Style
        {
            get { return _realTitle.Style; }
            set
            {
                if (_realTitle.Style != value)
                {
                    _realTitle.Style = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.TitlePosition Position
        {
            get { return _realTitle.Position; }
            set
            {
                if (_realTitle.Position != value)
                {
                    _realTitle.Position = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.AxisTextOrientation TextOrientation
        {
            get { return _realTitle.TextOrientation; }
            set
            {
                if (_realTitle.TextOrientation != value)
                {
                    _realTitle.TextOrientation = value;
                    RaiseComponentChanged();
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Converts to Title rather than ChartAxisTitle, returning the wrapped ChartAxisTitle
        /// converted to Title; a null wrapper throws NullReferenceException.
        /// </summary>
        public static explicit operator PageReportModel.Title(DesignTitle title) => title._realTitle;
    }
}
