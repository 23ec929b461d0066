/*
 * Reads class, member and version information from .NET assemblies through MetadataLoadContext,
 * which inspects metadata without running the assembly in the current process. Each public method
 * builds a PathAssemblyResolver from the DLLs in the runtime directory, and two of them also add
 * the DLLs next to the target assembly. Each one loads the target path, reads what it needs and
 * disposes the context before returning. GetClasses filters the assembly's types through
 * SkipClass, and GetClassMemberNames collects the public instance property and field names of one
 * named type.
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
        /// Returns true for any type GetClasses should leave out: static classes, types under the
        /// Microsoft. or System. prefixes, non-classes, and types whose base type name contains
        /// System.Windows.Forms, DbContext or DataContext.
        /// </summary>
        private static bool SkipClass(TypeInfo tp)
        {
            // In metadata a static class is marked both abstract and sealed.
            bool standart = tp.IsAbstract && tp.IsSealed;
            bool microsoft = (tp.FullName!.StartsWith(@"Microsoft.") || tp.FullName.StartsWith(@"System."));
            bool isNotClass = !tp.IsClass;
            // BaseType is null for interfaces and System.Object, so this line throws for them; the
            // empty catch in GetClasses then drops the type.
            string baseString = tp.BaseType!.FullName!;
            bool isNotDataRun = baseString.Contains("System.Windows.Forms") ||
                baseString.Contains("DbContext") ||
                baseString.Contains("DataContext");
            return standart || microsoft || isNotClass || isNotDataRun;
        }

        /// <summary>
        /// Only the runtime DLLs are given to the resolver, which is enough to read the assembly
        /// name; Version! throws if the assembly has no version.
        /// </summary>
        internal static string GetAssemblyVersion(string assemblyPath)
        {
            MetadataLoadContext mlc = new MetadataLoadContext(new PathAssemblyResolver(
                new List<string>(Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll"))));
            using (mlc)
            {
                var assembly = mlc.LoadFromAssemblyPath(assemblyPath);
                return assembly.GetName().Version!.ToString();
            }
        }
        public static HashSet<string> GetClassMemberNames(string assemblyPath, string classFullName)
        {
            string[] assemblyDlls = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            // Adding the DLLs beside the target lets types that depend on sibling assemblies
            // resolve when their members are inspected.
            string[] ardesigDlls = Directory.GetFiles(new FileInfo(assemblyPath).DirectoryName!, "*.dll");

            List<string> list = new List<string>(assemblyDlls);
            list.AddRange(ardesigDlls);

            MetadataLoadContext mlc = new MetadataLoadContext(new PathAssemblyResolver(list));
            using (mlc)
            {
                var assembly = mlc.LoadFromAssemblyPath(assemblyPath);
                assembly.GetName();
                // A set keeps each member name only once.
                var hashSet = new HashSet<string>();
                // Passing true makes GetType throw if classFullName is not in the assembly; each
                // property is judged by its first accessor, so virtual, non-public or static ones
                // are left out, e.g. public string Name { get; set; } is kept but public virtual
                // int Id { get; } is not.
                var props = assembly.GetType(classFullName, true)!.GetProperties().Where(p => !p.GetAccessors()[0].IsVirtual && p.GetAccessors()[0].IsPublic && !p.GetAccessors()[0].IsStatic);
                var fields = assembly.GetType(classFullName, true)!.GetFields().Where(x => x.IsPublic && !x.IsStatic);

                foreach (var p in props)
                {
                    hashSet.Add(p.Name);
                }

                foreach (var f in fields)
                {
                    hashSet.Add(f.Name);
                }
                return hashSet;
            }
        }

        public static HashSet<string> GetClasses(string assemblyPath)
        {
            string[] assemblyDlls = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            string[] ardesigDlls = Directory.GetFiles(new FileInfo(assemblyPath).DirectoryName!, "*.dll");

            List<string> list = new List<string>(assemblyDlls);
            list.AddRange(ardesigDlls);
            MetadataLoadContext mlc = new MetadataLoadContext(new PathAssemblyResolver(list));
            using (mlc)
            {
                var assembly = mlc.LoadFromAssemblyPath(assemblyPath);
                assembly.GetName();
                var hashSet = new HashSet<string>();
                // GetTypes needs every referenced assembly to resolve, which is why the target's
                // own directory is included in the resolver list.
                var types = assembly.GetTypes();
                foreach (TypeInfo tp in types)
                {
                    // An exception from SkipClass skips that type instead of ending the whole
                    // scan.
                    try
                    {
                        if (SkipClass(tp))
                            continue;
                        hashSet.Add(tp.FullName!);
                    }
                    catch { }
                }
                return hashSet;
            }
        }
    }
}
