using System;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     Style of the gridlines for each tick interval on the <see cref="Axis" />
	/// </summary>
	[Serializable]
	public sealed class GridLines : IValidateable
	{
		private bool _showGridLines;
		private Style _style;

    /// <summary>
    /// Constructs an instance of <see cref="GridLines"/>
    /// </summary>
    public GridLines()
		{
			// Gridlines default to a light gray 0.25pt solid border, set in the border defaults so
			// they do not override explicit values.
			_style = new Style();
			_style.BorderColor.Default = ExpressionInfo.FromString("Gainsboro");
			_style.BorderStyle.Default = ExpressionInfo.FromString("Solid");
			_style.BorderWidth.Default = ExpressionInfo.FromString("0.25pt");
		}

		/// <summary>
		///     Indicates whether gridlines are displayed for the respective tick interval.
		/// </summary>
		public bool ShowGridLines
		{
			get { return _showGridLines; }
			set { _showGridLines = value; }
		}

		/// <summary>
		///     Style of the gridline for the respective tick interval (major or minor).
		/// </summary>
		public Style Style
		{
			get { return _style; }
			set { _style = value; }
		}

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
	    // Style can be set to null through the property; in that case the gridlines add no
	    // entries.
	    if (Style != null)
	    {
	      entries.AddRange(Style.Validate(context));
	    }
	    return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
	}
}
