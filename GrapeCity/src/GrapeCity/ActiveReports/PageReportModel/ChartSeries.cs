using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The ChartSeries complex type defines any number of data 
    /// points associated with a common set of data value definitions 
    /// common data value definitions.
    /// </summary>
    [Serializable]
    public sealed class ChartSeries : IValidateable
    {
        /// <summary>
        /// Defines the collection of data point associated with a common set of data value definitions.
        /// </summary>
        private DataPointCollection _dataPoints = new DataPointCollection();

        /// <summary>
        /// Defines the plot type for a series of data line on the xy column.
        /// Required for a chart of type line on the xy coulumn.
        /// </summary>
        private ChartSeriesPlotType _plotType;

        /// <summary>
        /// Defines the default ChartType of a <see cref="ChartSeries"/>
        /// </summary>
        public ChartSeries()
        {
            // Both setters run ValidateType, which accepts any pair, so every type and subtype
            // combination is allowed.
            Type = DefaultType;
            Subtype = DefaultSubtype;
        }

        /// <summary>
        /// Returns the collection of data point associated with a common set of data value definitions.
        /// </summary>
        public DataPointCollection DataPoints
        {
            // Read-only, so the collection created at construction is the only one a series can
            // hold.
            get { return _dataPoints; }
        }

        /// <summary>
        /// Gets or sets the plot type for a series of data line on the
        /// xy column. Required for a chart of type line on the xy coulmn.
        /// </summary>
        public ChartSeriesPlotType PlotType
        {
            get { return _plotType; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(ChartSeriesPlotType));
                _plotType = value;
            }
        }

        #region IValidationControl Members
        /// <summary>
        /// Performs validation of <see cref="Chart"/> object model. 
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            ArrayList list = new ArrayList();
            // A series with no data points is reported as an error entry, not thrown, so
            // validation still walks the rest of the model.
            if (DataPoints.Count == 0)
            {
                var vex = ValidationReportException.MissingRequiredElement("ChartSeries", "DataPoints");
                list.Add(new ValidationEntry(Severity.Error, vex.Message, vex, this));
            }

            // Each point is validated directly, so a null entry in DataPoints would throw here.
            foreach (DataPoint dp in DataPoints)
            {
                list.AddRange(dp.Validate(context));
            }
            return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
        }

        #endregion IValidationControl Members

        public ChartType DefaultType
        {
            get
            {
                return ChartType.Column;
            }
        }

        public ChartSubtype DefaultSubtype
        {
            get
            {
                return ChartSubtype.Plain;
            }
        }

        /// <summary>
        /// Gets or sets the type of this chart.
        /// </summary>
        public ChartType Type
        {
            get { return _type; }
            set
            {
                // The new type is checked against the current subtype, so order of assignment
                // matters only if this check ever rejects pairs.
                ValidateType(value, Subtype);
                _type = value;
            }
        }

        /// <summary>
        /// Gets or sets the subtype of this chart.
        /// </summary>
        public ChartSubtype Subtype
        {
            get { return _subtype; }
            set
            {
                ValidateType(Type, value);
                _subtype = value;
            }
        }



        /// <summary>
        /// Gets or Sets the Subtype of this chart
        /// </summary>
        private ChartSubtype _subtype = ChartSubtype.Plain;

        /// <summary>
        /// Gets or sets the Type of this chart
        /// </summary>
        private ChartType _type;

        /// <summary>
        /// Has an empty body, so no combination is ever rejected.
        /// </summary>
        private static void ValidateType(ChartType type, ChartSubtype subtype)
        {
        }

        /// <summary>
        /// Specifies the name of a value axis to share with another chart series.
        /// </summary>
        public string ValueAxisName { get; set; }
    }
}
