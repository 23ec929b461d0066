/*
 * Returns a context bag by its Guid, or one through an overload that takes no identifier.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

public interface ICoreUserContexProvider
{
	ICoreContextBag GetContext(Guid contextID);

	ICoreContextBag GetContext();
}
