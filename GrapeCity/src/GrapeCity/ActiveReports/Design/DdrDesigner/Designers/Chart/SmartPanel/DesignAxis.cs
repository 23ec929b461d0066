/*
 * Wraps a chart axis model object so a designer panel can edit it, forwarding every property read
 * and write to that axis. Each setter writes a new value only when it differs from the stored one.
 * After a write it reports the owning report item as changed, through the component change service
 * found on the owner's site. Grid lines and the title are handed out as fresh wrappers over the
 * same underlying objects and owner, so their edits report against the same owner. Renaming the
 * axis also renames the value axis reference of matching chart series, and Name and Location
 * additionally raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal sealed class DesignAxis : INotifyPropertyChanged
    {
        #region Fields (2)

        /// <summary>
        /// The model axis that every property reads and writes; Initialize replaces it.
        /// </summary>
        private PageReportModel.Axis _realAxis;
        /// <summary>
        /// Report item whose change is reported; while it is null, edits still reach the axis but
        /// nothing is announced.
        /// </summary>
        private PageReportModel.ReportItem _owner;

        #endregion Fields

        #region Constructors (2)
        /// <summary>
        /// Creates a detached axis with no owner, so setters change it without any change
        /// notification until Initialize supplies an owner.
        /// </summary>
        public DesignAxis() =>
            _realAxis = new PageReportModel.Axis();

        public DesignAxis(PageReportModel.Axis a, PageReportModel.ReportItem b) => Initialize(a, b);

        #endregion Constructors

        #region Methods (2)

        /// <summary>
        /// Rebinds the wrapper to another axis and owner, and all later reads and writes go to the
        /// new axis. Neither argument is checked, so a null axis makes the next property access
        /// throw NullReferenceException.
        /// </summary>
        public void Initialize(PageReportModel.Axis a, PageReportModel.ReportItem b)
        {
            _realAxis = a;
            _owner = b;
        }

        /// <summary>
        /// Passes null for member, old and new value, so listeners learn only that the owner
        /// changed, not which property did. Does nothing when there is no owner, no site, or the
        /// site offers no IComponentChangeService.
        /// </summary>
        void RaiseComponentChanged()
        {
            if (_owner != null && _owner.Site != null)
            {
                if (_owner.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) is System.ComponentModel.Design.IComponentChangeService changeService)
                {
                    changeService.OnComponentChanged(_owner, null, null, null);
                }
            }
        }
        #endregion Methods

        #region Properties (23)

        /// <summary>
        /// The type converter turns the expression to and from text in the property grid, and the
        /// editor supplies the expression editing UI; the same pair recurs on the other expression
        /// properties.
        /// </summary>
        [TypeConverter(typeof(Tools.FieldsListVariantExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Enterprise.Data.Expressions.ExpressionInfo CrossAt
        {
            get { return _realAxis.CrossAt; }
            set
            {
                // Skipping equal values keeps a re-assignment of the same value from raising a
                // change; what counts as equal depends on the != operator of the property type.
                if (_realAxis.CrossAt != value)
                {
                    _realAxis.CrossAt = value;
                    RaiseComponentChanged();
                }
            }
        }

        public bool Interlaced
        {
            get { return _realAxis.Interlaced; }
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
            get { return _realAxis.LogScale; }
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
        /// Builds a new wrapper on every read. It shares the underlying grid lines object and
        /// owner, so edits through any instance reach the same model and report against the owner.
        /// </summary>
        public DesignGridLines MajorGridLines =>
            new(_realAxis.MajorGridLines, _owner);

        [TypeConverter(typeof(Tools.FieldsListVariantExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Enterprise.Data.Expressions.ExpressionInfo MajorInterval
        {
            get { return _realAxis.MajorInterval; }
            set
            {
                if (_realAxis.MajorInterval != value)
                {
                    _realAxis.MajorInterval = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.TickMark MajorTickMarks
        {
            get { return _realAxis.MajorTickMarks; }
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
            get { return _realAxis.Margin; }
            set
            {
                if (_realAxis.Margin != value)
                {
                    _realAxis.Margin = value;
                    RaiseComponentChanged();
                }
            }
        }

        /// <summary>
        /// Uses the double-oriented expression converter, unlike the variant converter on CrossAt
        /// and the two intervals.
        /// </summary>
        [TypeConverter(typeof(Tools.FieldsListDoubleExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Enterprise.Data.Expressions.ExpressionInfo Max
        {
            get { return _realAxis.Max; }
            set
            {
                if (_realAxis.Max != value)
                {
                    _realAxis.Max = value;
                    RaiseComponentChanged();
                }
            }
        }

        [TypeConverter(typeof(Tools.FieldsListDoubleExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Enterprise.Data.Expressions.ExpressionInfo Min
        {
            get { return _realAxis.Min; }
            set
            {
                if (_realAxis.Min != value)
                {
                    _realAxis.Min = value;
                    RaiseComponentChanged();
                }
            }
        }
        public DesignGridLines MinorGridLines =>
            new(_realAxis.MinorGridLines, _owner);

        [TypeConverter(typeof(Tools.FieldsListVariantExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Enterprise.Data.Expressions.ExpressionInfo MinorInterval
        {
            get { return _realAxis.MinorInterval; }
            set
            {
                if (_realAxis.MinorInterval != value)
                {
                    _realAxis.MinorInterval = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.TickMark MinorTickMarks
        {
            get { return _realAxis.MinorTickMarks; }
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
            get { return _realAxis.Reverse; }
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
            get { return _realAxis.Scalar; }
            set
            {
                if (_realAxis.Scalar != value)
                {
                    _realAxis.Scalar = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.Style Style
        {
            get { return _realAxis.Style; }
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
        /// Builds a fresh title wrapper on each read, over the axis title and bound to the same
        /// owner.
        /// </summary>
        public DesignTitle Title =>
            new(_realAxis.Title, _owner);

        public bool Visible
        {
            get { return _realAxis.Visible; }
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
        /// Hidden from the property browser, and exposed under a name different from the model's
        /// EndCap property that it reads and writes.
        /// </summary>
        [Browsable(false)]
        [Rdl.ExpressionBaseType(typeof(Tools.Enums.AxisEndCap))]
        [TypeConverter(typeof(Tools.EnumExpressionInfoConverter))]
        public Enterprise.Data.Expressions.ExpressionInfo AxisEndCap
        {
            get { return _realAxis.EndCap; }
            set
            {
                if (_realAxis.EndCap != value)
                {
                    _realAxis.EndCap = value;
                    RaiseComponentChanged();
                }
            }
        }

        public PageReportModel.AxisLabelOrientation LabelsTextOrientation
        {
            get { return _realAxis.LabelsTextOrientation; }
            set
            {
                if (LabelsTextOrientation != value)
                {
                    _realAxis.LabelsTextOrientation = value;
                    RaiseComponentChanged();
                }
            }
        }

        public string Name
        {
            get { return _realAxis.Name; }
            set
            {
                // Compares through the getter, so the current name is read before anything
                // changes.
                if (Name != value)
                {
                    // Only a Chart owner has series to update; for any other owner only the axis
                    // itself is renamed.
                    if (_owner is PageReportModel.Chart chart)
                    {
                        // The query runs here, before the axis name changes below, so Name still
                        // yields the old value. For example, renaming Axis1 to Axis2 retargets
                        // every series whose ValueAxisName is Axis1. Moving the rename above this
                        // loop would compare against the new name instead.
                        foreach (var serie in chart.ChartData.Where(a => a.ValueAxisName == Name))
                        {
                            serie.ValueAxisName = value;
                        }
                    }

                    _realAxis.Name = value;
                    RaiseComponentChanged();
                    // Name and Location are the only properties here that raise PropertyChanged as
                    // well as the component change.
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public PageReportModel.Axis.AxisLocation Location
        {
            get { return _realAxis.Location; }
            set
            {
                if (Location != value)
                {
                    _realAxis.Location = value;
                    RaiseComponentChanged();
                    RaisePropertyChanged(() => Location);
                }
            }
        }

        [TypeConverter(typeof(Tools.LengthConverter))]
        public PageReportModel.Length Offset
        {
            get { return _realAxis.Offset; }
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
        /// Returned as the model object itself rather than wrapped, so changes made on it do not
        /// pass through RaiseComponentChanged.
        /// </summary>
        public PageReportModel.ReferenceLine ReferenceLine => _realAxis.ReferenceLine;
        #endregion Properties

        /// <summary>
        /// Unwraps to the underlying model axis; a null wrapper throws NullReferenceException.
        /// </summary>
        public static explicit operator PageReportModel.Axis(DesignAxis axis) => axis._realAxis;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the property name from a lambda such as () =&gt; Name. The body must be a direct
        /// member access, otherwise the cast throws InvalidCastException.
        /// </summary>
        private void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> a)
        {
            string propertyName = ((System.Linq.Expressions.MemberExpression)a.Body).Member.Name;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyChanged(PropertyChangedEventArgs a)
        {
            // Copying the delegate to a local means a handler removed on another thread, between
            // the null check and the call, cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, a);
            }
        }
    }
}
