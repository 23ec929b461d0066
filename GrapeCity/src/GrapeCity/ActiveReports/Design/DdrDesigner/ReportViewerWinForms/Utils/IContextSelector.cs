/*
 * Lets an implementer report the user context it selects, as a Guid.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

public interface IContextSelector
{
	Guid UserContext { get; }
}
