using System;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Represents args of the <see cref="TargetFrameworkUpdated"/> event.
    /// </summary>
    public class TargetFrameworkUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the project Name where the TargetFramework is updated.
        /// </summary>
        public string ProjectName { get; }
        /// <summary>
        /// Gets the updated TargetFramework.
        /// </summary>
        public string TargetFramework { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetFrameworkUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="projectName">Project where the TargetFramework is updated.</param>
        /// <param name="targetFramework">Updated TargetFramework Version.</param>
        public TargetFrameworkUpdatedEventArgs(string projectName, string targetFramework)
        {
            // Values are stored as given, without validation. The properties are get-only, so
            // handlers cannot change them.
            ProjectName = projectName;
            TargetFramework = targetFramework;
        }
    }
}
