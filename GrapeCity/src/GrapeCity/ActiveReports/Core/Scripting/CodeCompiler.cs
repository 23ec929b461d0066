/*
 * Compiles C# or Visual Basic source into an assembly through CodeDom and reports diagnostics as
 * CompilationResult values. TryCompile picks the provider and hands compilation to Compile, or to
 * CompileDebuggable when debugging is requested, then converts every compiler error and warning.
 * Compile builds in memory only when the current domain is fully trusted, and TryCompile relies on
 * that same check. When the domain is not fully trusted, the assembly was written to disk, so its
 * file is opened and loaded again through the caller's IAssemblyLoader.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using GrapeCity.ActiveReports.Expressions;

#region Designer generated code

namespace GrapeCity.ActiveReports.Core.Scripting
{
    /// <summary>
    /// One compiler diagnostic. LineNumber and CharacterNumber are taken unchanged from the
    /// compiler, so they count lines of the whole compiled source.
    /// </summary>
    public struct CompilationResult
    {
        public Severity Severity { get; set; }

        public string Message { get; set; }

        public int LineNumber { get; set; }

        public int CharacterNumber { get; set; }
    }

    public static class CodeCompiler
    {
        public static bool TryCompile(Language language, string sourceCode, string[] references, IAssemblyLoader loader, out Assembly assembly, out IEnumerable<CompilationResult> compilationResults, bool enableDebug = false)
        {
            assembly = null;
            compilationResults = null;
            // Any language value other than CSharp selects the Visual Basic provider.
            CodeDomProvider provider = (language == Language.CSharp) ? (CodeDomProvider)(new CSharpCodeProvider()) : (CodeDomProvider)(new VBCodeProvider());
            CompilerResults results = enableDebug ? CompileDebuggable(provider, sourceCode, references) : Compile(provider, sourceCode, references);
            // The error collection also holds warnings. With warnings only, compilationResults is
            // filled and compilation still succeeds; with no diagnostics at all it stays null.
            if (results.Errors.Count > 0)
            {
                var errors = new List<CompilationResult>();
                foreach (CompilerError error in results.Errors)
                {
                    errors.Add(new CompilationResult { Severity = error.IsWarning ? Severity.Warning : Severity.Error, Message = error.ErrorText, LineNumber = error.Line, CharacterNumber = error.Column });
                }
                compilationResults = errors;
                if (results.Errors.HasErrors)
                    return false;
            }
            assembly = results.CompiledAssembly;
            if (!AppDomain.CurrentDomain.IsFullyTrusted)
            {
                using (var stream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    assembly = loader.LoadFromStream(stream);
                }
            }
            return true;
        }

        static CompilerResults Compile(CodeDomProvider provider, string sourceCode, string[] references)
        {
            var parameters = new CompilerParameters
            {
                GenerateExecutable = false,
                GenerateInMemory = AppDomain.CurrentDomain.IsFullyTrusted,     // if compiling in user domain generate on disk
                IncludeDebugInformation = false
            };
            parameters.ReferencedAssemblies.AddRange(references);
            var results = provider.CompileAssemblyFromSource(parameters, sourceCode);
            return results;
        }

        static CompilerResults CompileDebuggable(CodeDomProvider provider, string sourceCode, string[] references)
        {
            // The source is written to a file so the debug information can point at it; the temp
            // file name gets the provider's extension appended.
            string srcFile = Path.GetTempFileName() + "." + provider.FileExtension;
            using (StreamWriter sw = new StreamWriter(srcFile))
            {
                sw.Write(sourceCode);
            }

            var parameters = new CompilerParameters
            {
                GenerateInMemory = false,
                IncludeDebugInformation = true,
                OutputAssembly = Path.GetTempFileName() + ".dll"
            };
            parameters.ReferencedAssemblies.AddRange(references);
            var results = provider.CompileAssemblyFromFile(parameters, srcFile);
            return results;
        }
    }
}
#endregion Designer generated code
