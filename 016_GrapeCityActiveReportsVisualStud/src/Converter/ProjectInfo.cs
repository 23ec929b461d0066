/*
 * Plain value bundle of two viewer flags and a required framework Version.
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
