namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// One longhand declaration that CssPropertyRegistry.CreateDeclarations makes from a declared
	/// property (a shorthand gives several).
	/// </summary>
	internal sealed class CssDeclaration2
	{
		public CssDeclaration2(string name, string value, PropertyPriority priority, CssStyleSheetType origin)
		{
			Name = name;
			Value = value;
			Priority = priority;
			Origin = origin;
		}

		public string Name { get; }

		public string Value { get; }

		public PropertyPriority Priority { get; }

		public CssStyleSheetType Origin { get; }
	}
}
