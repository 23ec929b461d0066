/*
 * Builds registry path strings from the executing assembly's identity: the first dot-separated
 * segment of its full name and its major version.
 */
using System;
using System.Reflection;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
    internal static class RegistryKeys
    {
        public const string SoftwareKeyPrefix = "SOFTWARE\\";
        public static string MajorVersion = typeof(RegistryKeys).Assembly.GetName().Version.Major.ToString();
        public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
        /// <summary>
        /// Static initializers run in textual order, so both parts are set before this line reads
        /// them.
        /// </summary>
        public static string ActiveReportsKey = $"{CompanyName}\\ActiveReports\\v{MajorVersion}";
    }
}
