using System;
using System.Collections;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The Marker report item defines the appearance of a data marker on a chart's
    /// series.
    /// </summary>
    [Serializable]
    public sealed class Marker : IValidateable
    {
        /// <summary>
        /// Defines the marker type of data point on the chart
        /// series. 
        /// </summary>
        private MarkerType _type;

        /// <summary>
        /// Defines the marker size of data point on the chart
        /// series.
        /// </summary>
        private Length _size;

        /// <summary>
        /// Defines the appearance of the data point marker on the chart series.
        /// </summary>
        private Style _style = new Style();


        /// <summary>
        /// Defines how the marker style of data point on the chart series.
        /// </summary>
        public Marker()
        {
        }

        /// <summary>
        /// Gets or sets the marker type of data point on the chart
        /// series. 
        /// </summary>
        public MarkerType Type
        {
            get { return _type; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(MarkerType));
                _type = value;
            }
        }

        /// <summary>
        /// Gets or sets the marker size of data point on the chart
        /// series.
        /// </summary>
        public Length Size
        {
            get { return _size; }
            set
            {
                // Only the general length check runs here; no upper or lower bound is given.
                ReportValidator.ValidateLength(value);
                _size = value;
            }
        }

        /// <summary>
        /// Defines the appearance of the data point marker on the chart series.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        #region IValidationControl Members
        /// <summary>
        /// Performs validation of <see cref="Marker"/> object model. 
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            // Only Style is validated; Type and Size are checked in their setters.
            if (context == null)
                throw new ArgumentNullException("context");

            ArrayList list = new ArrayList();

            if (Style != null)
                list.AddRange(Style.Validate(context));

            return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
        }
        #endregion IValidationControl Members
    }
}
