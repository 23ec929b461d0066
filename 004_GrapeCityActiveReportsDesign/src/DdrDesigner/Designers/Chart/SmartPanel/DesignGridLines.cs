/*
 * Wraps a chart GridLines model object for the designer's axis panel, passing each edit straight
 * through to it. A setter changes the model only when the value differs, and then reports the
 * owning report item as changed through the site's IComponentChangeService.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal sealed class DesignGridLines
    {
        private GridLines _realGridLines;
        private ReportItem _owner;

        public DesignGridLines()
        {
            _realGridLines = new GridLines();
        }

        public DesignGridLines(GridLines gridLines, ReportItem owner)
        {
            Initialize(gridLines, owner);
        }

        public void Initialize(GridLines realGridLines, ReportItem owner)
        {
            _realGridLines = realGridLines;
            _owner = owner;
        }

        /// <summary>
        /// Does nothing without an owner, a site or the change service, so a wrapper built with the
        /// parameterless constructor edits silently.
        /// </summary>
        private void RaiseComponentChanged()
        {
            if (_owner != null && _owner.Site != null)
            {
                if (!(_owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangeService))
                {
                    return;
                }

                componentChangeService.OnComponentChanged(_owner, null, null, null);
            }
        }

        public bool ShowGridLines
        {
            get => _realGridLines.ShowGridLines;
            set
            {
                if (_realGridLines.ShowGridLines != value)
                {
                    _realGridLines.ShowGridLines = value;
                    RaiseComponentChanged();
                }
            }
        }

        public Style Style
        {
            get => _realGridLines.Style;
            set
            {
                if (_realGridLines.Style != value)
                {
                    _realGridLines.Style = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// Returns the wrapped GridLines instance, not a copy; a null wrapper throws
        /// NullReferenceException.
        /// </summary>
        public static explicit operator GridLines(DesignGridLines gridLines)
        {
            return gridLines._realGridLines;
        }

    }
}
