using System;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     Represents a single Marker on a point or a line in a scatter or chart.
	/// </summary>
	[Serializable]
	public sealed class Marker : IValidateable
	{
		private MarkerType _type;
		private Length _size;

    /// <summary>
    /// Constructs an instance of <see cref="Marker"/>
    /// </summary>
    public Marker()
		{
      // Each marker gets its own Style, so changing one marker does not change another.
      Style = new Style();
    }

		/// <summary>
		///     Type of marker for this point.
		/// </summary>
		public MarkerType Type
		{
			get { return _type; }
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(MarkerType));
				_type = value;
			}
		}

		/// <summary>
		///     Size of the marker's outline or line, whichever is appropriate.
		/// </summary>
		public Length Size
		{
			get { return _size; }
			set
			{
				// Size is checked only by the single-argument length check, so no upper bound is
				// applied here.
				ValidationUtils.ValidateLength(value);
				_size = value;
			}
		}

		/// <summary>
		///     Style (color, pattern, etc.) of the marker.
		/// </summary>
		public Style Style { get; set; }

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
	    // Type and Size were checked when they were set, so only the style is validated here.
	    if (Style != null)
	    {
	      entries.AddRange(Style.Validate(context));
	    }
	    return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
	}
}
