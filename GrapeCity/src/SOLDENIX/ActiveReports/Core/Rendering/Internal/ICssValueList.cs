/*
 * A CSS value that is itself a list of CSS values, counted and indexed by ulong.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ICssValueList : ICssValue
	{
		ulong Length { get; }
		ICssValue this[ulong index] { get; }
	}
}
