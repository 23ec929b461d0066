using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The property grid's converter for a section report's ScriptLanguage (written from its caller,
	/// SectionReport's attribute): the language name is edited as text.
	/// </summary>
	internal class LanguageConverter : StringConverter
	{
	}
}
