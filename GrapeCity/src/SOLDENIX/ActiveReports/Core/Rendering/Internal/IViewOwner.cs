/*
 * Points to its IDocumentViewer, whose DefaultView is in turn an IViewOwner.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IViewOwner
	{
		IDocumentViewer Document { get; }
	}
}
