/*
 * Carries a project name and a target framework string as event data. The constructor sets both,
 * and they are exposed only through read-only properties.
 */
using System;
using GrapeCity.ActiveReports.VisualStudio.Shared.DI;
using Microsoft.ServiceHub.Framework;
using NuGet.VisualStudio.Contracts;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal class TargetFrameworkUpdatedEventArgs : EventArgs
    {
        public string ProjectName { get; }
        public string TargetFramework { get; }

        public TargetFrameworkUpdatedEventArgs(string projectName, string targetFramework)
        {
            ProjectName = projectName;
            TargetFramework = targetFramework;
        }
    }

}
