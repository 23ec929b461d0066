namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A part of a report definition that checks itself.
	/// </summary>
	public interface IValidateable
	{
		/// <summary>
		/// Validates the object.
		/// </summary>
		/// <param name="context">Context object that holds state of validation.</param>
		/// <returns>The entries found.</returns>
		ValidationEntry[] Validate(ValidationContext context);
	}
}
