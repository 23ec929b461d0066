/*
 * Declares one try-style compile of script code in a chosen language, returning an assembly and
 * diagnostics, with optional debug symbols.
 */
using System.Collections.Generic;
using System.Reflection;
using GrapeCity.ActiveReports.Core.Scripting;

namespace GrapeCity.ActiveReports.Internal
{
    internal interface IScriptCompiler
    {
        bool TryCompile(Language language, string code, string[] defaultNamespaces, out Assembly assembly, out IEnumerable<CompilationResult> results, bool withPdb = false);
    }
}
