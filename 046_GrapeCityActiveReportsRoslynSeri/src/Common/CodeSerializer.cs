using GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp;
using GrapeCity.ActiveReports.RoslynSerializer.Common.VB;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Information about external base classes of a report deserialized from a <see cref="CodeSerializationKind.Serialized"/> .cs file.
    /// </summary>
    /// <param name="AssemblyPath">The filesystem path of its assembly, relative to the .cs file or absolute. May be null.</param>
    /// <param name="TypeFullName">The base class name, including the namespace, e.g. &quot;MyNamespace.MyReport. May be null.</param>
    public readonly struct ExternalBaseClassInfo
    {
        public string AssemblyPath { get; }

        public string TypeFullName { get; }

        public ExternalBaseClassInfo(string assemblyPath, string typeFullName)
        {
            AssemblyPath = assemblyPath;
            TypeFullName = typeFullName;
        }

        /// <summary>
        /// <b>True</b> if both of <see cref="AssemblyPath"/> and <see cref="TypeFullName"/>
        /// are not null or empty strings. <b>False</b> otherwise.
        /// </summary>
        public bool HasValue => !string.IsNullOrEmpty(AssemblyPath) && !string.IsNullOrEmpty(TypeFullName);

        public static readonly ExternalBaseClassInfo None = new ExternalBaseClassInfo(null, null);
    }

    /// <summary>
    /// Names of types of recognized built-in report classes.
    /// </summary>
    public static class KnownReportRootTypes
    {
        /// <summary>
        /// Root type names are matched with an ordinal comparison, so case and culture differences
        /// mean a name does not match.
        /// </summary>
        public static readonly IReadOnlyCollection<string> FullNames =
            new HashSet<string>(StringComparer.Ordinal) { typeof(SectionReport).FullName, typeof(object).FullName };
    }

    internal class CodeSerializerFactory : ICodeSerializerFactory
    {
        public static readonly ICodeSerializerFactory Instance = new CodeSerializerFactory();

        public ICodeSerializer GetCodeSerializer(CodeLanguage type)
        {
            // Only C# and Visual Basic are supported; any other language throws
            // ArgumentOutOfRangeException.
            return type switch
            {
                CodeLanguage.CSharp => CSharpCodeSerializer.Instance,
                CodeLanguage.VisualBasic => VbCodeSerializer.Instance,
                _ => throw new ArgumentOutOfRangeException(nameof(type))
            };
        }
    }
}
