/*
 * Abstract base for one export format in the export dialog. Subclasses supply the file filter, the
 * extension, the options object and the DoExport work. The base keeps the format type, the display
 * name and the enabled flag, and offers helpers that load optional assemblies at run time.
 * ToString returns DisplayName, which is the text a combo box shows for each entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal abstract class Export
    {

        /// <summary>
        /// When true, the dialog asks for one file name. When false, it asks for a folder and
        /// builds the file name inside it.
        /// </summary>
        public abstract bool IsOneFileExport { get; }

        public ExportType ExportType { get; private set; }

        public string DisplayName { get; protected set; }

        public bool Enabled { get; protected set; }

        public abstract IList<string> FilteredProperties { get; }

        protected Export(ExportType exportType)
        {
            ExportType = exportType;
        }

        public abstract string Filter { get; }

        public abstract string Extension { get; }

        public abstract object ExportOptions { get; }

        public abstract void DoExport(IExportViewer viewer, string fileName);

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Loads the OpenXml assembly by its full strong name. If that throws, it falls back to a
        /// partial-name load and accepts the result only when its public key token, turned into hex
        /// without dashes, matches the same token compared case-insensitively. Any other outcome
        /// returns null.
        /// </summary>
        protected static Assembly LoadExcelMsAssembly()
        {
            try
            {
                return Assembly.Load("DocumentFormat.OpenXml, Version=3.2.0.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17");
            }
            catch (Exception ex)
            {
                try
                {
                    var assembly = Assembly.LoadWithPartialName("DocumentFormat.OpenXml");
                    var assemblyPublicKeyToken = BitConverter.ToString(assembly.GetName().GetPublicKeyToken()).Replace("-", string.Empty);
                    if ("8fb06cb64d019a17".Equals(assemblyPublicKeyToken, StringComparison.InvariantCultureIgnoreCase))
                        return assembly;
                } catch { }
            }
            return null;
        }

        /// <summary>
        /// Gets the full assembly name from AssemblyNameProvider and returns null instead of
        /// throwing when the load fails.
        /// </summary>
        protected static Assembly LoadAssembly(string name)
        {
            try
            {
                return Assembly.Load(AssemblyNameProvider.GetAssemblyFullName(name));
            }
            catch (Exception ex)
            {
            }

            return null;
        }
    }
}
