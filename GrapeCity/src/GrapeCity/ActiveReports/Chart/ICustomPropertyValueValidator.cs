namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Checks a value given to a series' custom property (see <see cref="NumericRangeValidator"/>).
	/// </summary>
	public interface ICustomPropertyValueValidator
	{
		/// <summary>Throws when <paramref name="value"/> is not allowed.</summary>
		void Validate(object value);

		/// <summary>Returns a value that passes <see cref="Validate"/>.</summary>
		object GetAnyValidValue();
	}
}
