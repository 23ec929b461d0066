/*
 * Immutable payload for the context's OnTargetFrameworkUpdated event, carrying a project name and
 * the target framework as a string.
 */
using System;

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
