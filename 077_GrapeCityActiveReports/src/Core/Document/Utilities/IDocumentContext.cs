/*
 * Gives document code its evaluation level, a resource manager, a page-change event and a call
 * that raises bookmark handling for a page.
 */
namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
    using System;
    using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

    internal interface IDocumentContext
    {
        Page.EvaluationLevel Eval { get; set; } 

        ResourceManager Resources { get; }

        event EventHandler<PagesChangedEventArgs> PagesChanged;

        void TriggerBookmarkEvent(Page value);
    }
}
