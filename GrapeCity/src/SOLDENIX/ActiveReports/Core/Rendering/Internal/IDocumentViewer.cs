/*
 * Exposes a default IViewOwner, whose Document in turn points back to a viewer.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IDocumentViewer
	{
		IViewOwner DefaultView { get; }
	}
}
