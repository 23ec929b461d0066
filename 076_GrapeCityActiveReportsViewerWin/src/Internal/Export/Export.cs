/*
 * Abstract base for each export format the export dialog offers. Subclasses supply the display
 * name, file filter, extension, options object, property names to hide, and whether output is a
 * single file, and they do the work in DoExport. ToString returns DisplayName so list controls can
 * show an export directly. Two static helpers load assemblies at runtime: one returns null when
 * loading fails, and the other falls back to this library's own assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal abstract class Export
    {
        protected Export(ExportType exportType)
        {
            ExportType = exportType;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        public ExportType ExportType { get; private set; }

        public string DisplayName { get; protected set; }

        /// <summary>
        /// ExportForm keeps only exports whose Enabled is true when it builds its lists, so a
        /// format disabled at construction never reaches the combo box.
        /// </summary>
        public bool Enabled { get; protected set; }

        public abstract bool IsOneFileExport { get; }
        public abstract IList<string> FilteredProperties { get; }
        public abstract string Filter { get; }
        public abstract string Extension { get; }
        public abstract object ExportOptions { get; }

        public abstract void DoExport(IExportViewer viewer, string fileName);
        /// <summary>
        /// First tries the full strong name. If that throws, it loads by partial name and keeps the
        /// result only when that assembly's public key token matches the token in the full name.
        /// Otherwise it returns null.
        /// </summary>
        protected static Assembly LoadExcelMsAssembly()
        {
            try
            {
                //will look at the executable directory
                return Assembly.Load("DocumentFormat.OpenXml, Version=3.2.0.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17");
            }
            catch (Exception)
            {
                try
                {
                    var asm = Assembly.LoadWithPartialName("DocumentFormat.OpenXml");
                    // BitConverter.ToString gives dash-separated hex pairs, and stripping the
                    // dashes makes them comparable case-insensitively. A null asm makes GetName
                    // throw, which the inner catch turns into a null result.
                    if ("8fb06cb64d019a17".Equals(BitConverter.ToString(asm.GetName().GetPublicKeyToken()).Replace("-", string.Empty), StringComparison.InvariantCultureIgnoreCase))
                        return asm;
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Where the named export assembly does not load, the filters are looked up in this library's own assembly,
        /// which holds them all in this build; callers check the type they get for null.
        /// </summary>
        protected static Assembly LoadAssembly(string name)
        {
            try
            {
                // Any failure to resolve or load the name is swallowed so the fallback below is
                // returned.
                return Assembly.Load(AssemblyNames2.GetAssemblyFullName(name));
            }
            catch (Exception)
            {
            }
            return typeof(Export).Assembly;
        }
    }
}
