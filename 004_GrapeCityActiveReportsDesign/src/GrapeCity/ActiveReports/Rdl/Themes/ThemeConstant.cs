using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// A named constant of a report theme as the designer edits it (written from its callers, the theme
	/// editor's constants page and the expression editors' theme node): its name, its value (a constant
	/// expression) and a description shown beside it.
	/// </summary>
	public sealed class ThemeConstant
	{
		public ThemeConstant(string key, ExpressionInfo value, string description)
		{
			Key = key;
			Value = value;
			Description = description;
		}

		public string Key { get; }

		public ExpressionInfo Value { get; }

		public string Description { get; }
	}
}
