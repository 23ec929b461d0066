/*
 * Media list as one text and as strings counted and indexed by ulong.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMediaList
	{
		ulong Length { get; }
		string MediaText { get; }
		string this[ulong index] { get; }
	}
}
