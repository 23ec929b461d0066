using System;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     Defines the plottable region of a chart and the axes.
	/// </summary>
	[Serializable]
	public sealed class PlotArea : IValidateable
	{
    /// <summary>
    /// Constructs an instance of <see cref="PlotArea"/>
    /// </summary>
    public PlotArea()
		{
            // Both styles start non-null, so callers can set their members without creating a
            // Style first.
            Style = new Style();
            SeriesLineStyle = new Style();
        }

		/// <summary>
		///     Specifies the style of the rectangle underlying the plotting area of a chart.
		/// </summary>
		public Style Style { get; set; }
        
        /// <summary>
        ///    When PlotType is LineOverBar, the Bar Series use this SeriesLineStyle to draw Lines.
        /// </summary>
        public Style SeriesLineStyle { get; set; }

        /// <summary>
        /// Performs the validation of the part object
        /// </summary>
        /// <param name="context">The report context <see cref="ValidationContext"/>, can not be null</param>
        /// <returns>An array of <see cref="ValidationEntry" /></returns>
	  public ValidationEntry[] Validate(ValidationContext context)
	  {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }
      var entries = new ArrayList();
      // Only Style is validated here; SeriesLineStyle is never reported on.
      if (Style != null)
      {
        entries.AddRange(Style.Validate(context));
      }
      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
	}
}
