/*
 * Wraps an axis's ChartAxisTitle for the designer panel, and DesignAxis builds a new instance on
 * each read of its Title. Every setter skips unchanged values; otherwise it writes to the shared
 * title object and reports the owning report item as changed through the site's
 * IComponentChangeService. Unlike DesignAxis, it raises no PropertyChanged events.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// There is no parameterless constructor, so every instance is created with a title and an
    /// owner, although either may be null.
    /// </summary>
    internal class DesignTitle
    {
        private ChartAxisTitle _realTitle;
        private ReportItem _owner;


        public DesignTitle(ChartAxisTitle title, ReportItem owner)
        {
            Initialize(title, owner);
        }

        public void Initialize(ChartAxisTitle realTitle, ReportItem owner)
        {
            _realTitle = realTitle;
            _owner = owner;
        }

        /// <summary>
        /// Passes null for the member and both values, so listeners know only that the owner
        /// changed; with no owner, site or service the edit still applies but nothing is announced.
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

        /// <summary>
        /// Caption is edited as an expression, which can be literal text or a field-based
        /// expression chosen through the expression editor.
        /// </summary>
        [TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Caption
        {
            get => _realTitle.Caption;
            set
            {
                if (_realTitle.Caption != value)
                {
                    _realTitle.Caption = value;
                    RaiseComponentChanged();
                }
            }
        }

        public Style Style
        {
            get => _realTitle.Style;
            set
            {
                if (_realTitle.Style != value)
                {
                    _realTitle.Style = value;
                    RaiseComponentChanged();
                }
            }
        }

        public TitlePosition Position
        {
            get => _realTitle.Position;
            set
            {
                if (_realTitle.Position != value)
                {
                    _realTitle.Position = value;
                    RaiseComponentChanged();
                }
            }
        }

        public AxisTextOrientation TextOrientation
        {
            get => _realTitle.TextOrientation;
            set
            {
                if (_realTitle.TextOrientation != value)
                {
                    _realTitle.TextOrientation = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// Hands back the wrapped title object itself as a Title, so changes made through the
        /// result affect the axis directly; a null wrapper throws NullReferenceException.
        /// </summary>
        public static explicit operator Title(DesignTitle title)
        {
            return title._realTitle;
        }
    }
}
