/*
 * Reads .NET assemblies through a MetadataLoadContext, which inspects type metadata without
 * running the assembly's code. It lists an assembly's report-candidate classes, the public
 * instance member names of one class, or the assembly's version. Each public method builds its own
 * PathAssemblyResolver and disposes its context before returning, so no loaded metadata outlives a
 * call. GetClasses passes every type through SkipClass. The class and member lookups also resolve
 * against DLLs beside the target assembly, while the version lookup uses only the runtime
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio
{
    static class AssemblyData
    {
        /// <summary>
        /// Need to skip nested class. Example:
        /// ActiveReport has class "MyReport" but also has class "MyReport+FORM_FIXUP_TYPE_TAG" 
        /// </summary>
        private static bool SkipClass(TypeInfo tp)
        {
            // Skip enum and etc.
            var startsWithPointerFlag = !tp.IsClass;

            // Skip abstract static classes
            var isStatic = tp.IsAbstract && tp.IsSealed;

            var isSkipped = tp.FullName.StartsWith("Microsoft.") || tp.FullName.StartsWith("System.");

            var baseFullName = tp.BaseType.FullName;
            var isInheritedFromWinForms = baseFullName.Contains("System.Windows.Forms") || baseFullName.Contains("DbContext") || baseFullName.Contains("DataContext");

            return isStatic || isSkipped || startsWithPointerFlag || isInheritedFromWinForms;
        }

        internal static string GetAssemblyVersion(string assemblyPath)
        {
            var resolver = new PathAssemblyResolver(new List<string>(Directory.GetFiles(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "*.dll")));
            using var context = new MetadataLoadContext(resolver);
            return context.LoadFromAssemblyPath(assemblyPath).GetName().Version.ToString();
        }

        public static HashSet<string> GetClassMemberNames(string assemblyPath, string classFullName)
        {
            var serverRuntimeDlls = Directory.GetFiles(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            var currentDirectoryDlls = Directory.GetFiles(new FileInfo(assemblyPath).DirectoryName, "*.dll");

            var assemblyPaths = new List<string>(serverRuntimeDlls);
            assemblyPaths.AddRange(currentDirectoryDlls);

            var resolver = new PathAssemblyResolver(assemblyPaths);
            using var context = new MetadataLoadContext(resolver);
            var assembly = context.LoadFromAssemblyPath(assemblyPath);
            var rez = new HashSet<string>();
            // Keeps a property only when its first public accessor is a non-virtual instance
            // method, so virtual and overriding properties are left out. GetType with true throws
            // when the class name is not found.
            var properties =
                assembly.GetType(classFullName, true).GetProperties().Where(p =>
                    !p.GetAccessors()[0].IsVirtual && p.GetAccessors()[0].IsPublic && !p.GetAccessors()[0].IsStatic);


            var fields =
                assembly.GetType(classFullName, true).GetFields().Where(x => x.IsPublic && !x.IsStatic);

            // Properties and fields go into one set, so a name seen twice is stored once.
            foreach (var p in properties)
            {
                rez.Add(p.Name);
            }

            foreach (var f in fields)
            {
                rez.Add(f.Name);
            }

            return rez;
        }

        public static HashSet<string> GetClasses(string assemblyPath)
        {
            var serverRuntimeDlls = Directory.GetFiles(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            var currentDirectoryDlls = Directory.GetFiles(new FileInfo(assemblyPath).DirectoryName, "*.dll");

            var assemblyPaths = new List<string>(serverRuntimeDlls);
            assemblyPaths.AddRange(currentDirectoryDlls);

            // Adding the assembly's own folder lets base types from neighbouring DLLs resolve when
            // SkipClass reads BaseType.
            var resolver = new PathAssemblyResolver(assemblyPaths);
            using var context = new MetadataLoadContext(resolver);
            var assembly = context.LoadFromAssemblyPath(assemblyPath);
            var rez = new HashSet<string>();
            var types = assembly.GetTypes();
            foreach (TypeInfo tp in types)
            {
                try
                {
                    if (SkipClass(tp))
                        continue;
                    rez.Add(tp.FullName);
                }
                catch
                {
                    // exclusion in the FullName?
                }
            }

            return rez;
        }
    }
}
