/*
 * Task list categories with explicit values: All is 1 and the others are multiples of ten, so
 * declaration order differs from numeric order.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;

internal enum TaskCategory
{
	All = 1,
	BuildCompile = 10,
	CodeSense = 30,
	Comments = 20,
	Html = 70,
	Miscellaneous = 60,
	Shortcuts = 40,
	User = 50
}
