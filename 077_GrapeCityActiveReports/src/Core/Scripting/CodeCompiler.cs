/*
 * Compiles one source string with the C# or VB CodeDom provider and returns either the built
 * assembly or the compiler messages. With enableDebug, the source goes through a temp file and is
 * built into a temp .dll with debug information. Otherwise it is compiled in memory when the
 * domain is fully trusted, and to disk when it is not. In a partially trusted domain, the compiled
 * file is reread and loaded through the supplied IAssemblyLoader.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting.I;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class CodeCompiler
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool TryCompile(
			Language language,
			string sourceCode,
			string[] references,
			IAssemblyLoader loader,
			out Assembly assembly,
			out IEnumerable<CompilationResult> compilationResults,
			bool enableDebug = false)
		{
			assembly = null;
			compilationResults = null;
			// Any language value other than CSharp selects the VB provider.
			var provider = language == Language.CSharp
				? (CodeDomProvider)new Microsoft.CSharp.CSharpCodeProvider()
				: new Microsoft.VisualBasic.VBCodeProvider();
			CompilerResults results = enableDebug
				? CompileDebuggable(provider, sourceCode, references)
				: Compile(provider, sourceCode, references);
			// When any error exists, every entry in Errors, warnings included, is copied into
			// compilationResults, and assembly stays null. On success, warnings are dropped and
			// compilationResults stays null.
			if (results.Errors.HasErrors)
			{
				var cr = new List<CompilationResult>();
				foreach (CompilerError error in results.Errors)
				{
					cr.Add(new CompilationResult
					{
						Severity = error.IsWarning ? Severity.Warning : Severity.Error,
						Message = error.ErrorText,
						LineNumber = error.Line,
						CharacterNumber = error.Column,
					});
				}
				compilationResults = cr;
				return false;
			}

			assembly = results.CompiledAssembly;

			// Under partial trust, Compile set GenerateInMemory to false, so the assembly's
			// Location file is opened and its bytes are loaded through the loader.
			if (!AppDomain.CurrentDomain.IsFullyTrusted)
			{
				using (var stream = new FileStream(
					assembly.Location,
					FileMode.Open,
					FileAccess.Read,
					FileShare.Read))
				{
					assembly = loader.LoadFromStream(stream);
				}
			}

			return true;
		}

		private static CompilerResults Compile(CodeDomProvider provider, string sourceCode, string[] references)
		{
			var compilerParams = new CompilerParameters
			{
				GenerateExecutable = false,
				GenerateInMemory = AppDomain.CurrentDomain.IsFullyTrusted,
				IncludeDebugInformation = false,
			};
			compilerParams.ReferencedAssemblies.AddRange(references);
			return provider.CompileAssemblyFromSource(compilerParams, new[] {sourceCode});
		}

		private static CompilerResults CompileDebuggable(CodeDomProvider provider, string sourceCode, string[] references)
		{
			// GetTempFileName creates an empty temp file; the source is written to a second name
			// formed by appending the provider's extension, for example tmp1A.tmp.cs.
			var tempFile = System.IO.Path.GetTempFileName() + "." + provider.FileExtension;
			using (var writer = new StreamWriter(tempFile))
			{
				writer.Write(sourceCode);
			}

			// The output is also a new temp name, so repeated debug builds do not overwrite each
			// other's .dll.
			var compilerParams = new CompilerParameters
			{
				GenerateInMemory = false,
				IncludeDebugInformation = true,
				OutputAssembly = System.IO.Path.GetTempFileName() + ".dll",
			};
			compilerParams.ReferencedAssemblies.AddRange(references);

			return provider.CompileAssemblyFromFile(compilerParams, new[] {tempFile});
		}
	}
}
