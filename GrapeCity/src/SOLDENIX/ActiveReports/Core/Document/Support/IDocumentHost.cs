/*
 * Exposes a settable page evaluation level, a resource manager and a PagesChanged event, and lets
 * a caller raise a bookmark event for a page.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	using System;
	using GrapeCity.ActiveReports.Core.Document;
	using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

	internal interface IDocumentHost
	{
		Page.EvaluationLevel Eval { get; set; }
		ResourceManager Resources { get; }
		event EventHandler<PagesChangedEventArgs> PagesChanged;
		void TriggerBookmarkEvent(Page value);
	}
}
