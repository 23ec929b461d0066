/*
 * A context bag with a Guid identity, nested subcontexts, an attribute collection and an integer
 * priority.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

public interface ICoreContextBag
{
	Guid ContextID { get; }

	ContextBagCollection Subcontexts { get; }

	ContextAttributeCollection Attributes { get; }

	int Priority { get; }
}
