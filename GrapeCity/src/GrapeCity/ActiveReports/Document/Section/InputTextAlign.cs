/*
 * Text alignment inside an input field: Left, Center or Right.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum InputTextAlign
{
	Left,
	Center,
	Right
}
