using System;
using GrapeCity.ActiveReports.Rdl.Validation;
using System.Collections;

namespace GrapeCity.ActiveReports.PageReportModel
{
	
	/// <summary>
	/// Wraps an axis of a chart.
	/// </summary>
	[Serializable]
    public sealed class ValueCategoryAxis: IValidateable
	{
		private Axis _axis = new Axis();

		public ValueCategoryAxis()
		{
		}
        /// <summary>
		/// Gets or sets the axis of the chart data region.
        /// </summary>
        public Axis Axis
        {
            get { return _axis; }
            set { _axis = value; }
        }

        /// <summary>
        /// Validates the axis.
        /// </summary>
        /// <returns>Validation entries</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var entries = new ArrayList();

            // Validate AxisData
            if (this.Axis != null)
                entries.AddRange(this.Axis.Validate(context));
            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }
    }
}
