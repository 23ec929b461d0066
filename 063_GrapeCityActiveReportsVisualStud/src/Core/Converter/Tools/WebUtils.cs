using System;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Converter.Tools
{
    /// <summary>
    /// Helpers for inspecting web project kinds.
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// Checks if project is a Web Site.
        /// </summary>
        /// <remarks>Based on <see cref="https://learn.microsoft.com/en-us/visualstudio/extensibility/internals/specifying-project-type-guids?view=vs-2022"/></remarks>
        public static bool IsWebSiteProject(string kind)
        {
            // The kind GUID is compared without regard to case, so upper and lower case forms both
            // match. A null kind throws.
            if (kind.Equals(ProjectKindGuid.StrProjectKindWebSite, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
