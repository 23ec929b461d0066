/*
 * Delayed content store that records a text item together with its delayed text info and returns a
 * string id for it.
 */
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IDelayedTextStore : IDelayedContentStore
	{
		string TrackText(ITextItem item, DelayedTextInfo info);
	}
}
