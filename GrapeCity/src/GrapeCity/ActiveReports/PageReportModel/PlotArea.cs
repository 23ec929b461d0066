using System;
using System.Collections;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Plot area defines the style of the plot area of a chart. 
    /// </summary>
    [Serializable]
    public sealed class PlotArea : IValidateable
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotArea"/> class.
        /// </summary>
        public PlotArea()
        {
            // Both styles start non-null, but setting either to null later is allowed.
            Style = new Style();
            SeriesLineStyle = new Style();
        }

        /// <summary>
        /// Gets or sets the Style to use for the plot area.
        /// </summary>
        public Style Style { get; set; }

        /// <summary>
        /// Gets or sets the style to use for the series lines.
        /// </summary>
        /// <value>The series line style.</value>
        public Style SeriesLineStyle { get; set; }

        /// <summary>
        /// Performs validation of this object model.
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            ArrayList list = new ArrayList();

            // SeriesLineStyle is not validated, only the plot area Style.
            if (Style != null)
                list.AddRange(Style.Validate(context));

            return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
        }
    }
}
