/*
 * Lists report resources filtered by file extension, with or without a base Uri.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    internal interface IReportResourceProvider
    {
        ICollection GetResources(params string[] fileExtensionFilter);

        ICollection GetResources(Uri baseUri, params string[] fileExtensionFilter);
    }
}
