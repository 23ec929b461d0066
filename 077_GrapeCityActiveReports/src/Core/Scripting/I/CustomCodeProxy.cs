/*
 * Builds the runtime object behind report custom code. It loads code-module assemblies by name,
 * instantiates the named class instances, compiles the VB source into a class named Code, and
 * hands all three to CustomCodeModuleFactory. Compiled code is cached in a static dictionary keyed
 * by a hash of the source, so the same source compiles once per domain and later calls only create
 * a fresh Code object. Class instances whose names match writable properties of that Code object
 * are injected into those properties.
 */
using System;
using System.Collections.Concurrent;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;

namespace GrapeCity.ActiveReports.Core.Scripting.I
{
	internal sealed class CustomCodeProxy : MarshalByRefObject
	{
		/// <summary>
		/// Values are a Code instance, or null when no module was built, and null values are cached
		/// too. A build that throws adds nothing, so it runs again on the next call.
		/// </summary>
		private static readonly ConcurrentDictionary<string, object> customCodeDictionary = new ConcurrentDictionary<string, object>();
		private IAssemblyLoader assemblyLoader;
		private IInstanceFactory instanceFactory;


		private string GetNetstandardPath()
		{
			// netstandard.dll is looked for in the same directory as the assembly that defines
			// object.
			var path = Path.GetDirectoryName(typeof(object).GetTypeInfo().Assembly.Location);
			var netstandardPath = Path.Combine(path, "netstandard.dll");
			return netstandardPath;
		}

		private IAssemblyLoader AssemblyLoader
		{
			get => assemblyLoader;
			set => assemblyLoader = value;
		}

		private IInstanceFactory InstanceFactory
		{
			get => instanceFactory;
			set => instanceFactory = value;
		}

		public CustomCodeProxy(IAssemblyLoader assemblyLoader, IInstanceFactory instanceFactory)
		{
			AssemblyLoader = assemblyLoader;
			InstanceFactory = instanceFactory;
		}

		private Assembly TryLoadAssembly(string assemblyName)
		{
			// An empty name throws, but the three caught load failures give null, so an unloadable
			// module name is skipped by the caller.
			if (string.IsNullOrEmpty(assemblyName))
			{
				throw new ArgumentNullException(nameof(assemblyName));
			}

			Assembly assembly = null;
			try
			{
				assembly = LoadAssembly(assemblyName);
			}
			catch (FileNotFoundException)
			{
				// Assembly cannot be found.
			}
			catch (SecurityException)
			{
				// The caller does not have the required permission.
			}
			catch (BadImageFormatException)
			{
			}

			if (assembly == null)
			{
				return null;
			}
			return assembly;
		}

		private object CreateInstance(string typeName)
		{
			// Type.GetType resolves assembly-qualified names, or types in the calling assembly and
			// mscorlib. Otherwise each assembly in the loader's domain is searched, and the first
			// match wins.
			Type type = Type.GetType(typeName, false);
			if (type == null)
			{
				foreach (Assembly assembly in this.AssemblyLoader.GetAssemblies())
				{
					type = assembly.GetType(typeName, false);
					if (type != null)
					{
						break;
					}
				}
			}
			return CreateInstance(type, true);
		}

		/// <summary>
		/// The instance factory is asked first only when useInstanceFactory is true. If it is
		/// skipped or returns null, a public parameterless constructor is required, and without one
		/// the result is null.
		/// </summary>
		private object CreateInstance(Type type, bool useInstanceFactory)
		{
			if (type == null)
			{
				return null;
			}
			if (useInstanceFactory)
			{
				object obj = InstanceFactory?.CreateInstance(type);
				if (obj != null)
				{
					return obj;
				}
			}
			ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
			if (constructor == null)
			{
				return null;
			}
			return constructor.Invoke(new object[0]);
		}

		internal object CreateModule(CustomCode customCode)
		{
			// Modules are loaded before the VB build because their file locations become compiler
			// references.
			List<Assembly> modules = CreateCustomCodeModules(customCode);
			Dictionary<string, object> customCodeClasses = CreateCustomCodeClassInstances(customCode);
			object visualBasicCode = CreateVisualBasicModule(customCode, modules);
			// Property names are matched case-insensitively through the dictionary's comparer; for
			// example, instance name "report" fills a property named Report.
			if (visualBasicCode != null &&
				customCodeClasses.Count > 0)
			{
				var properties = visualBasicCode.GetType().GetProperties();
				foreach (var property in properties)
				{
					if (property.CanWrite && customCodeClasses.ContainsKey(property.Name))
					{
						property.SetValue(visualBasicCode, customCodeClasses[property.Name]);
					}
				}
			}

			// Returns null only when there is no Code object, no class instance and no module.
			if (visualBasicCode != null || customCodeClasses.Count != 0 || modules.Count != 0)
			{
				return CustomCodeModuleFactory.CreateCustomCodeModule(visualBasicCode, customCodeClasses, modules);
			}

			return null;
		}

		private Dictionary<string, object> CreateCustomCodeClassInstances(CustomCode customCode)
		{
			// For a duplicate instance name, the first created instance is kept. Class names that
			// cannot be resolved or constructed are skipped.
			var customCodeClasses = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
			var classeInstances = customCode.ClassInstances;
			foreach (var classInstance in classeInstances ?? Enumerable.Empty<CodeClassInstance>())
			{
				object obj = CreateInstance(classInstance.ClassName);

				if (obj != null && !customCodeClasses.ContainsKey(classInstance.InstanceName))
				{
					customCodeClasses.Add(classInstance.InstanceName, obj);
				}
			}

			return customCodeClasses;
		}

		private List<Assembly> CreateCustomCodeModules(CustomCode customCode)
		{
			var modules = new List<Assembly>();
			var codeModules = customCode.CodeModules;
			// Each name is wrapped by LoadNamedAssembly, and only entries whose t is non-null are
			// kept, in the original order.
			foreach (var tuple in (from m in codeModules ?? Enumerable.Empty<string>() select LoadNamedAssembly(m)).Where(m => m.t != null).Select(m => m.t))
			{
				modules.Add(tuple);
			}

			return modules;
		}

		private object CreateVisualBasicModule(CustomCode customCode, List<Assembly> modules)
		{
			// The closure runs only when the cache has no entry for this key. References are the
			// netstandard facade, this assembly, the assemblies of Parameter and ReportProxy, and
			// every loaded module's location, deduplicated case-insensitively.
			Func<object> creationFunction = () =>
			{
				var refAssemblies = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

				//Core Library
				refAssemblies.Add(GetNetstandardPath());
				refAssemblies.Add(new Uri(Assembly.GetExecutingAssembly().Location).LocalPath);
				refAssemblies.Add(new Uri(typeof(Parameter).Assembly.Location).LocalPath);
				refAssemblies.Add(new Uri(typeof(ReportProxy).Assembly.Location).LocalPath);

				modules.ForEach(a => refAssemblies.Add(a.Location));

				return string.IsNullOrEmpty(customCode.Code)
					? null
					: BuildCodeModule(customCode.Code, refAssemblies.ToArray());
			};

			// The key depends only on Code, so the same source with different modules reuses the
			// first build.
			string key = GetMD5Hash(customCode.Code);
			object cachedCode = customCodeDictionary.GetOrAdd(key, _ => creationFunction());
			// Each call gets a new object from the cached type's parameterless constructor,
			// bypassing the instance factory, so property values are not shared between builds.
			return cachedCode == null ? null : CreateInstance(cachedCode.GetType(), false);
		}

		private object BuildCodeModule(string vbasicSourceCode, string[] references)
		{
			// The user source is wrapped as a class body: fixed Imports lines, then Public Class
			// Code inheriting MarshalByRefObject, then the user code, an IsDBNull helper, and End
			// Class.
			string imports = $"Imports System{Environment.NewLine}" +
							$"Imports System.Math{Environment.NewLine}" +
							$"Imports System.Convert{Environment.NewLine}" +
							$"Imports Microsoft.VisualBasic{Environment.NewLine}" +
							$"Imports Microsoft.VisualBasic.Conversion{Environment.NewLine}" +
							$"Imports Microsoft.VisualBasic.Interaction{Environment.NewLine}" +
							$"Imports Microsoft.VisualBasic.Information{Environment.NewLine}" +
							$"Imports Microsoft.VisualBasic.Constants{Environment.NewLine}" +
							$"Imports Microsoft.VisualBasic.DateAndTime{Environment.NewLine}" +
							$"Imports Microsoft.VisualBasic.Strings{Environment.NewLine}" +
							$"Imports GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes{Environment.NewLine} ";

			string codeModuleWrapperHead = "Public Class Code" + Environment.NewLine +
											$"Inherits {typeof(MarshalByRefObject).FullName}{Environment.NewLine}";

			string placeHolder =
				$"{Environment.NewLine}" +
				$"Private Function IsDBNull(ByVal expression As Object) As Boolean{Environment.NewLine}" +
				$"	Return {typeof(Convert).FullName}.{nameof(Convert.IsDBNull)}(expression){Environment.NewLine}" +
				$"End Function{Environment.NewLine}";

			string footer = $"{Environment.NewLine}" +
							$"End Class";

			string code = imports + codeModuleWrapperHead + vbasicSourceCode + placeHolder + footer;

			if (CodeCompiler.TryCompile(Language.VB, code, references, this.AssemblyLoader, out Assembly assembly, out var results))
			{
				// The wrapper declares Code with no namespace, so its plain name finds it in the
				// compiled assembly.
				var codeClass = assembly.GetType("Code");
				return codeClass == null ? null : CreateInstance(codeClass, false);
			}
			else if (results != null)
			{
				int lnNum = imports.LinesNumber() + codeModuleWrapperHead.LinesNumber();

				var errorStr = new StringBuilder("Code Compile Errors: ");
				bool hasErrors = false;
				int errorNum = 0;
				// Errors and warnings share one running number that starts at 0, and ErrorData
				// receives every message.
				foreach (var res in results.Where(r => r.Severity == Severity.Error || r.Severity == Severity.Warning))
				{
					errorStr.Append($"{Environment.NewLine}\t{(res.Severity == Severity.Warning ? "Warning" : "Error")}: {errorNum++} '{res.Message}' at line {res.LineNumber - lnNum}, column {res.CharacterNumber};");
					if(res.Severity == Severity.Error)
					{
						hasErrors = true;
					}
				}

				if (hasErrors)
				{
					throw new ReportScriptException(errorStr.ToString()) { ErrorData = results.Select(x => x.Message).ToArray() };
				}
			}

			return null;
		}

		private NamedAssembly<string, Assembly> LoadNamedAssembly(string assemblyName)
		{
			return new NamedAssembly<string, Assembly>(assemblyName, TryLoadAssembly(assemblyName));
		}

		/// <summary>
		/// The name is parsed as an assembly display name, from a simple name up to a full strong
		/// name, and loaded in the loader's domain.
		/// </summary>
		private Assembly LoadAssembly(string assemblyName)
		{
			return this.AssemblyLoader.LoadFromAssemblyName(new AssemblyName(assemblyName));
		}

		private static string GetMD5Hash(string input)
		{
			// BitConverter.ToString gives uppercase hex pairs joined by dashes, for example
			// "0A-1B".
			byte[] value = HashCalculator.ComputeMD5(Encoding.UTF8.GetBytes(input));
			return BitConverter.ToString(value);
		}
	}
}
