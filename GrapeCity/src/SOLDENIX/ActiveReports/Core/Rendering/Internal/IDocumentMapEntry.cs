/*
 * Document map entry with a path, a nesting level and a display label.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IDocumentMapEntry
	{
		string Path { get; }

		int Level { get; }

		string Label { get; }
	}
}
