/*
 * A context bag identified by a Guid, holding nested context bags, a collection of attributes and
 * an integer priority; EditorBrowsable Never hides it from editor member lists.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface ICoreContextBag
    {
        Guid ContextID { get;}
        ContextBagCollection Subcontexts { get;}
        ContextAttributeCollection Attributes { get;}
        int Priority { get;}
    }
}
