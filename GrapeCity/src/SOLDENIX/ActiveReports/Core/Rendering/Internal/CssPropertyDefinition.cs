namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// One property of the CSS property registry: whether it is inherited, its initial value and
	/// the pattern its values must match (field names as CssPropertyRegistry reads them).
	/// </summary>
	internal sealed class CssPropertyDefinition
	{
		internal readonly bool amwr;
		internal readonly string amws;
		internal readonly string amwu;

		public CssPropertyDefinition(bool inherited, string defaultValue, string pattern)
		{
			amwr = inherited;
			amws = defaultValue;
			amwu = pattern;
		}
	}
}
