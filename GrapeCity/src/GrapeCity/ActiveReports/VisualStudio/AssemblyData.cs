/*
 * Reads metadata from a compiled assembly through a MetadataLoadContext, without running its code.
 * It can return the assembly's version, the public instance members of one class, or the names of
 * its classes that SkipClass does not filter out. Each public method builds its own resolver and
 * context and disposes of the context before it returns, so callers get only plain strings. The
 * runtime directory's DLLs are always on the resolver path, and the member and class lookups also
 * add every DLL beside the target assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class AssemblyData
    {
        /// <summary>
        /// Returns true for types that should not be listed: non-classes, static classes, anything
        /// in a Microsoft. or System. namespace, and classes whose base type name contains
        /// System.Windows.Forms, DbContext or DataContext. For example, a Form subclass has the
        /// base System.Windows.Forms.Form and is skipped. A type with no base type throws on
        /// BaseType.FullName; GetClasses catches that and drops the type.
        /// </summary>
        static bool SkipClass(TypeInfo tp)
        {
            var skipClass = !tp.IsClass;
            // C# emits a static class as abstract and sealed in metadata, so this pair identifies
            // static classes.
            var staticClass = tp.IsAbstract && tp.IsSealed;
            var systemNamespace = tp.FullName.StartsWith("Microsoft.") || tp.FullName.StartsWith("System.");
            var baseType = tp.BaseType.FullName;
            var belongsToFramework = baseType.Contains("System.Windows.Forms") ||
                                     baseType.Contains("DbContext") ||
                                     baseType.Contains("DataContext");

            return staticClass || systemNamespace || skipClass || belongsToFramework;
        }

        internal static string GetAssemblyVersion(string assemblyPath)
        {
            // Resolves only against the runtime directory; GetName reads the version straight from
            // the assembly's own metadata.
            var resolver = new PathAssemblyResolver(new List<string>(Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll")));
            using (var mlc = new MetadataLoadContext(resolver))
            {
                var assembly = mlc.LoadFromAssemblyPath(assemblyPath);
                return assembly.GetName().Version.ToString();
            }
        }

        public static HashSet<string> GetClassMemberNames(string assemblyPath, string classFullName)
        {
            var referencesAssemblies = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            // Adds the DLLs in the target's own folder so that base and member types from sibling
            // assemblies can be resolved.
            var projectBinAssemblies = Directory.GetFiles(new FileInfo(assemblyPath).DirectoryName, "*.dll");
            var allAssemblies = new List<string>(referencesAssemblies);
            allAssemblies.AddRange(projectBinAssemblies);
            var resolver = new PathAssemblyResolver(allAssemblies);
            using (var mlc = new MetadataLoadContext(resolver))
            {
                var assembly = mlc.LoadFromAssemblyPath(assemblyPath);
                var assemblyName = assembly.GetName();
                // A set, so a property and a field with the same name appear once.
                var classNames = new HashSet<string>();
                // GetType with true throws when the class is absent. A property is kept only when
                // its first accessor is public, non-static and non-virtual, so virtual and
                // overriding properties are left out.
                var properties = assembly.GetType(classFullName, true).GetProperties()
                    .Where(p => !p.GetAccessors()[0].IsVirtual && p.GetAccessors()[0].IsPublic &&
                        (!p.GetAccessors()[0].IsStatic));
                var fields = assembly.GetType(classFullName, true).GetFields().Where(x => x.IsPublic && !x.IsStatic);
                foreach (var property in properties)
                {
                    classNames.Add(property.Name);
                }

                foreach (var field in fields)
                {
                    classNames.Add(field.Name);
                }

                return classNames;
            }
        }

        public static HashSet<string> GetClasses(string assemblyPath)
        {
            var referencesAssemblies = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            var projectBinAssemblies = Directory.GetFiles(new FileInfo(assemblyPath).DirectoryName, "*.dll");
            var allAssemblies = new List<string>(referencesAssemblies);
            allAssemblies.AddRange(projectBinAssemblies);
            var resolver = new PathAssemblyResolver(allAssemblies);
            using (var mlc = new MetadataLoadContext(resolver))
            {
                var assembly = mlc.LoadFromAssemblyPath(assemblyPath);
                var assemblyName = assembly.GetName();
                var classNames = new HashSet<string>();
                // A type that throws while being read or checked is skipped by the empty catch
                // instead of ending the scan.
                foreach (TypeInfo tp in assembly.GetTypes())
                {
                    try
                    {
                        if (SkipClass(tp)) continue;
                        classNames.Add(tp.FullName);
                    }
                    catch { }
                }
                return classNames;
            }
        }
    }
}
