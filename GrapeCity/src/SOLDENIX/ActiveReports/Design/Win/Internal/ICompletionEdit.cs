/*
 * Contract for an inline completion editor: a completion window whose editor control edits a
 * field, a path and the text.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ICompletionEdit : ICompletionWindow, IControlSurface
	{
		string EditField { get; set; }
		string EditPath { get; set; }
		string EditText { get; set; }
		IEditorControl Edit { get; }
	}
}
