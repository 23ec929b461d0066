/*
 * Exposes the executing assembly's major version, read once when the type is initialized.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class VersionInfo
    {
        public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major; 
    }
}
