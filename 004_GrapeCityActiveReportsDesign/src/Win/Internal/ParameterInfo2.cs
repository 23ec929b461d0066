/*
 * Report parameter reference whose DisplayValue, when not given, is built from Name with the
 * substitutor's UI pattern; plain strings convert implicitly.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Report parameter item
	/// </summary>
	internal record ParameterInfo2(string Name, string? DisplayValue = null)
	{
		public string DisplayValue { get; } = DisplayValue ?? string.Format(ParameterSubstitutor.UIRepresentationParameterPattern, Name);

		public static implicit operator ParameterInfo2(string name) => new ParameterInfo2(name);
	}
}
