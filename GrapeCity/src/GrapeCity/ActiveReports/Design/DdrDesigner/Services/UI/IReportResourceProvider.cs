/*
 * Lists report resources filtered by type names, optionally under a resource Uri; the params array
 * can be left empty.
 */
#nullable disable
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

internal interface IReportResourceProvider
{
	ICollection GetResources(params string[] resourceTypes);

	ICollection GetResources(Uri resourcesUri, params string[] resourceTypes);
}
