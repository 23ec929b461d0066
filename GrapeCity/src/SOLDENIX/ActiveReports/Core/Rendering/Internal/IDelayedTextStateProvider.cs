/*
 * Delayed state provider that also looks up a delayed text item by its string id.
 */
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IDelayedTextStateProvider : IDelayedStateProvider
	{
		ITextItem GetDelayedTextItem(string id);
	}
}
