/*
 * Pairs a report parameter name with its display text. When no display text is given, the name is
 * formatted through UIRepresentationParameterPattern; a bare string converts implicitly the same
 * way.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal record ParameterInfo2
	{
		public ParameterInfo2(string name, string displayValue = null)
		{
			Name = name;
			DisplayValue = displayValue ?? string.Format(ExpressionParameterBinder.UIRepresentationParameterPattern, name);
		}

		public string Name { get; }

		public string DisplayValue { get; }

		public static implicit operator ParameterInfo2(string name) => new(name);

		public void Deconstruct(out string name, out string displayValue)
		{
			name = Name;
			displayValue = DisplayValue;
		}
	}
}
