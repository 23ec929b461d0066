/*
 * Display-name attribute that fetches its text from ExportResources on every read, so the name
 * follows ExportResources.Culture at the moment of the lookup.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    [AttributeUsage(AttributeTargets.All)]
    internal class ExportDisplayNameRes : DisplayNameAttribute
    {
        private readonly string _resourceName;

        internal ExportDisplayNameRes(string resourceName)
        {
            _resourceName = resourceName;
        }

        public override string DisplayName => ExportResources.GetResource(_resourceName);
    }
}
