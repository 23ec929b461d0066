/*
 * Wraps a chart Axis model object as an editable component for a designer property panel, writing
 * every edit straight into that axis. Each setter does nothing when the value is unchanged;
 * otherwise it writes the value and then tells the owning report item's IComponentChangeService
 * that the owner changed. Only Name and Location also raise PropertyChanged, through the other
 * part of this class. Gridlines and the title are exposed through sibling wrappers built on each
 * read, and these share the same axis and owner. An owner must be supplied through the constructor
 * or Initialize before edits produce any change notification.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    using TickMark = GrapeCity.DataVisualization.Options.TickMark;
    internal sealed partial class DesignAxis : INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped model axis; every property reads and writes it directly, so the wrapper
        /// holds no copy of its own.
        /// </summary>
        private Axis _realAxis;
        /// <summary>
        /// The report item reported as changed; while it is null, or has no Site, edits are still
        /// applied but no notification is sent.
        /// </summary>
        private ReportItem _owner;


        /// <summary>
        /// Starts with a fresh Axis and no owner, so edits stay silent until Initialize supplies an
        /// owner.
        /// </summary>
        public DesignAxis()
        {
            _realAxis = new Axis();
        }

        public DesignAxis(Axis axis, ReportItem owner)
        {
            Initialize(axis, owner);
        }

        /// <summary>
        /// Can re-point an existing wrapper at another axis and owner, and wrappers handed out
        /// earlier by MajorGridLines, MinorGridLines or Title keep their old targets.
        /// </summary>
        public void Initialize(Axis realAxis, ReportItem owner)
        {
            _realAxis = realAxis;
            _owner = owner;
        }

        /// <summary>
        /// Sends a generic change with null member and values, so listeners learn that the owner
        /// changed but not which property; if the site offers no change service, the method returns
        /// quietly.
        /// </summary>
        private void RaiseComponentChanged()
        {
            if (_owner != null &&  _owner.Site != null)
            {
                if (!(_owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangeService))
                {
                    return;
                }

                componentChangeService.OnComponentChanged(_owner, null, null, null);
            }
        }

        /// <summary>
        /// Max and Min use a double-oriented converter, while CrossAt and both intervals use the
        /// variant one.
        /// </summary>
        [TypeConverter(typeof(FieldsListVariantExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo CrossAt
        {
            get => _realAxis.CrossAt;
            // The ExpressionInfo comparison relies on that type's != operator, and an equal value
            // leaves the model untouched and sends nothing.
            set
            {
                if (_realAxis.CrossAt != value)
                {
                    _realAxis.CrossAt = value;
                    RaiseComponentChanged();
                }
            }
        }

        public bool Interlaced
        {
            get => _realAxis.Interlaced;
            set
            {
                if (_realAxis.Interlaced != value)
                {
                    _realAxis.Interlaced = value;
                    RaiseComponentChanged();
                }
            }
        }

        public bool LogScale
        {
            get => _realAxis.LogScale;
            set
            {
                if (_realAxis.LogScale != value)
                {
                    _realAxis.LogScale = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// A new wrapper is built on every read, so two reads are not the same object, but both
        /// edit the same GridLines and notify the same owner.
        /// </summary>
        public DesignGridLines MajorGridLines => new DesignGridLines(_realAxis.MajorGridLines, _owner);

        [TypeConverter(typeof(FieldsListVariantExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo MajorInterval
        {
            get => _realAxis.MajorInterval;
            set
            {
                if (_realAxis.MajorInterval != value)
                {
                    _realAxis.MajorInterval = value;
                    RaiseComponentChanged();
                }
            }
        }

        public TickMark MajorTickMarks
        {
            get => _realAxis.MajorTickMarks;
            set
            {
                if (_realAxis.MajorTickMarks != value)
                {
                    _realAxis.MajorTickMarks = value;
                    RaiseComponentChanged();
                }
            }
        }

        public bool Margin
        {
            get => _realAxis.Margin;
            set
            {
                if (_realAxis.Margin != value)
                {
                    _realAxis.Margin = value;
                    RaiseComponentChanged();
                }
            }
        }

        [TypeConverter(typeof(FieldsListDoubleExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Max
        {
            get => _realAxis.Max;
            set
            {
                if (_realAxis.Max != value)
                {
                    _realAxis.Max = value;
                    RaiseComponentChanged();
                }
            }
        }

        [TypeConverter(typeof(FieldsListDoubleExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Min
        {
            get => _realAxis.Min;
            set
            {
                if (_realAxis.Min != value)
                {
                    _realAxis.Min = value;
                    RaiseComponentChanged();
                }
            }
        }

        public DesignGridLines MinorGridLines => new DesignGridLines(_realAxis.MinorGridLines, _owner);

        [TypeConverter(typeof(FieldsListVariantExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo MinorInterval
        {
            get => _realAxis.MinorInterval;
            set
            {
                if (_realAxis.MinorInterval != value)
                {
                    _realAxis.MinorInterval = value;
                    RaiseComponentChanged();
                }
            }
        }

        public TickMark MinorTickMarks
        {
            get => _realAxis.MinorTickMarks;
            set
            {
                if (_realAxis.MinorTickMarks != value)
                {
                    _realAxis.MinorTickMarks = value;
                    RaiseComponentChanged();
                }
            }
        }

        public bool Reverse
        {
            get => _realAxis.Reverse;
            set
            {
                if (_realAxis.Reverse != value)
                {
                    _realAxis.Reverse = value;
                    RaiseComponentChanged();
                }
            }
        }

        public bool Scalar
        {
            get => _realAxis.Scalar;
            set
            {
                if (_realAxis.Scalar != value)
                {
                    _realAxis.Scalar = value;
                    RaiseComponentChanged();
                }
            }
        }

        public Style Style
        {
            get => _realAxis.Style;
            set
            {
                if (_realAxis.Style != value)
                {
                    _realAxis.Style = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// Like the gridline properties, this returns a fresh wrapper that shares the axis's title
        /// object and owner.
        /// </summary>
        public DesignTitle Title => new DesignTitle(_realAxis.Title, _owner);

        public bool Visible
        {
            get => _realAxis.Visible;
            set
            {
                if (_realAxis.Visible != value)
                {
                    _realAxis.Visible = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// Hidden from the property browser and backed by the axis's EndCap, so the property name
        /// and the model name differ.
        /// </summary>
        [Browsable(false)]
        [ExpressionBaseType(typeof(AxisEndCap))]
        [TypeConverter(typeof(EnumExpressionInfoConverter))]
        public ExpressionInfo AxisEndCap
        {
            get => _realAxis.EndCap;
            set
            {
                if (_realAxis.EndCap != value)
                {
                    _realAxis.EndCap = value;
                    RaiseComponentChanged();
                }
            }
        }


        public AxisLabelOrientation LabelsTextOrientation
        {
            get => _realAxis.LabelsTextOrientation;
            set
            {
                // Compares through the getter, which reads the same axis value, so this behaves
                // like the direct comparisons used above.
                if (LabelsTextOrientation != value)
                {
                    _realAxis.LabelsTextOrientation = value;
                    RaiseComponentChanged();
                }

            }
        }

        public string Name
        {
            get => _realAxis.Name;
            set
            {
                // Setting the current name again exits here, so no series are rewritten and no
                // events fire.
                if (Name != value)
                {
                    // Series are relinked only when the owner is a Chart; for any other owner only
                    // the axis's own name changes.
                    var chart = _owner as PageReportModel.Chart;
                    if (chart != null)
                    {
                        // This must run before the axis is renamed, because Name still returns the
                        // old value here; for example, renaming "Y1" to "Secondary" moves every
                        // series whose ValueAxisName is "Y1" to "Secondary". The query is
                        // evaluated lazily, but it only changes properties of the series, not the
                        // collection.
                        foreach (var chartSerie in chart.ChartData.Where(s => s.ValueAxisName == Name))
                        {
                            chartSerie.ValueAxisName = value;
                        }
                    }

                    _realAxis.Name = value;
                    RaiseComponentChanged();
                    // Name raises PropertyChanged as well as the component change, so bound panel
                    // views can refresh the displayed axis name.
                    this.RaisePropertyChanged(() => Name);
                }
            }
        }

        public Axis.AxisLocation Location
        {
            get => _realAxis.Location;
            set
            {
                if (Location != value)
                {
                    _realAxis.Location = value;
                    RaiseComponentChanged();
                    // Location is the other property here that raises PropertyChanged; changes to
                    // the remaining properties reach listeners only through the component change
                    // service.
                    this.RaisePropertyChanged(() => Location);
                }
            }
        }

        [TypeConverter(typeof(LengthConverter))]
        public Length Offset
        {
            get => _realAxis.Offset;
            set
            {
                if (Offset != value)
                {
                    _realAxis.Offset = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// Returns the model object without a wrapper, so edits made through it do not pass through
        /// RaiseComponentChanged in this class.
        /// </summary>
        public ReferenceLine ReferenceLine
        {
            get => _realAxis.ReferenceLine;
        }

        /// <summary>
        /// Gives back the wrapped axis itself rather than a copy, and a null DesignAxis throws
        /// NullReferenceException.
        /// </summary>
        public static explicit operator Axis(DesignAxis axis)
        {
            return axis._realAxis;
        }
    }
}
