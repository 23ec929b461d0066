/*
 * Plain data about a project: which viewers it has and its required framework version.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public struct ProjectInfo
    {
        public bool HaveWinFormsViewer;
        public bool HaveWebFormsViewer;
        public Version RequiredFrameworkVersion;
    }
}
