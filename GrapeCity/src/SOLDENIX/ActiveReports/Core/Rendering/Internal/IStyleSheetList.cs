/*
 * Read-only style sheet list, counted and indexed by ulong.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IStyleSheetList
	{
		ulong Length { get; }
		IStyleSheet this[ulong index] { get; }
	}
}
