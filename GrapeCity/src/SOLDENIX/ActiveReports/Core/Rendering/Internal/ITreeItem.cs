/*
 * Tree element that carries an item object.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ITreeItem
	{
		object Item { get; }
	}
}
