using System;
using System.Collections;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The DataPoint report item defines a collection of properties
    /// for any point automatically placed on a chart series.
    /// </summary>
    [Serializable]
    public sealed class DataPoint : IValidateable
    {
        /// <summary>
        /// Specifies whether data markers are shown only for the
        /// beginning and ending points in the data series.
        /// </summary>
        private bool _showBeginEndMarkersOnly;

        /// <summary>
        /// Get the collection of data values for the data points.
        /// </summary>
        private DataValueCollection _dataValues = new DataValueCollection();

        /// <summary>
        /// Specifies whether data labels for the data point is described by an expression.
        /// </summary>
        private DataLabel _dataLabel = new DataLabel();

        /// <summary>
        /// Defines what activity is performed when a user clicks on the DataPoint.
        /// </summary>
        private Action _action = new Action();

        /// <summary>
        /// Allows you to set a tooltip to explain the 
        /// nature of each data point.
        /// </summary>
        private ExpressionInfo _toolTip = ExpressionInfo.EmptyString;

        /// <summary>
        /// Defines the appearance of the data point on the chart series.
        /// </summary>
        private Style _style = new Style();

        /// <summary>
        /// Defines the appearance of the data point marker on the chart series.
        /// </summary>
        private Marker _marker = new Marker();

        /// <summary>
        /// Defines an undocumented attribute.
        /// </summary>
        private string _dataElementName = "";

        /// <summary>
        /// Defines an undocumented attribute.
        /// </summary>
        private DataElementOutput _dataElementOutput = DataElementOutput.Output;

        /// <summary>
        /// Defines how the appearance of the data point on the chart series.
        /// </summary>
        public DataPoint()
        {
            // Clears the inherited border colour default, giving data points an empty border
            // colour expression.
            Style.BorderColor.Default = ExpressionInfo.FromString(string.Empty);
        }

        /// <summary>
        /// Gets the collection of data values for this data point.
        /// </summary>
        public DataValueCollection DataValues
        {
            // Read-only, so values are added to this collection rather than replacing it.
            get { return _dataValues; }
        }

        /// <summary>
        /// Specifies whether data labels for the data point is described by an expression.
        /// </summary>
        public DataLabel DataLabel
        {
            get { return _dataLabel; }
            set { _dataLabel = value; }
        }

        /// <summary>
        /// Defines what activity is performed when a user clicks on the DataPoint.
        /// </summary>
        public Action Action
        {
            get { return _action; }
            set { _action = value; }
        }

        /// <summary>
        /// Defines the appearance of the data point on the chart series.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        /// Defines the appearance of the data point marker on the chart series.
        /// </summary>
        public Marker Marker
        {
            get { return _marker; }
            set { _marker = value; }
        }

        /// <summary>
        /// Defines an undocumented attribute.
        /// </summary>
        public string DataElementName
        {
            get { return _dataElementName; }
            set
            {
                // Null is stored as an empty string, so the getter never returns null.
                if (value == null)
                    value = "";
                _dataElementName = value;
            }
        }

        /// <summary>
        /// Defines an undocumented attribute.
        /// </summary>
        public DataElementOutput DataElementOutput
        {
            get { return _dataElementOutput; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(DataElementOutput));
                _dataElementOutput = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data markers are shown only for 
        /// the beginning and ending points in the data series.
        /// </summary>
        public bool ShowBeginEndMarkersOnly
        {
            get { return _showBeginEndMarkersOnly; }
            set { _showBeginEndMarkersOnly = value; }
        }

        /// <summary>
        /// Allows you to set a tooltip to explain the nature of each data point.
        /// </summary>
        public ExpressionInfo ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }

        #region IValidationControl Members

        /// <summary>
        /// Performs validation of <see cref="DataPoint"/> object model. 
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            ArrayList list = new ArrayList();
            // No data values is an error entry; validation goes on to the other parts.
            if (DataValues.Count == 0)
            {
                var vex = ValidationReportException.MissingRequiredElement("DataPoint", "DataValues");
                list.Add(new ValidationEntry(Severity.Error, vex.Message, vex, this));
            }

            foreach (var dv in DataValues)
            {
                // A null value inside the collection is reported as a missing Value element
                // instead of causing a null dereference.
                if (dv == null)
                {
                    var vex = ValidationReportException.MissingRequiredElement("DataValue", "Value");
                    list.Add(new ValidationEntry(Severity.Error, vex.Message, vex, this));
                }
                else
                {
                    list.AddRange(dv.Validate(context));
                }
            }

            // Label, style and marker are validated only when set; Action and ToolTip are not
            // checked here.
            if (DataLabel != null)
                list.AddRange(DataLabel.Validate(context));
            if (Style != null)
                list.AddRange(Style.Validate(context));
            if (Marker != null)
                list.AddRange(Marker.Validate(context));

            return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
        }

        #endregion IValidationControl Members
    }
}
