/*
 * Toolbox button behavior: a normal push button or a check button.
 */
namespace GrapeCity.ActiveReports.Design.Toolbox;

internal enum ButtonStyle
{
	Normal,
	Check
}
