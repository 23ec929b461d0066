/*
 * Compiles report script (named items, expression strings and free-form global code) into an
 * in-memory assembly and calls its members by reflection. Callers fill a ScriptData through
 * AddNamedItem, AddExpression, AddModule, AddReferences and SetRootComponent, whose object must be
 * a SectionReport because Compile and ScriptCodeBuilder cast it. The first ExecuteExpression or
 * ExecuteMethod triggers Compile, which reuses a process-wide static cache keyed by
 * ScriptData.GetCompareString when possible. Otherwise ScriptCodeBuilder emits a Script namespace
 * with a ReportItems class of public fields and a ReportScript subclass holding the expression
 * methods and global code, recording marker line numbers that CheckErrors uses to map compiler
 * errors back to their source. After compiling or a cache hit, each named item's value is written
 * into the matching public field of a new ReportScript instance.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Document;
using Microsoft.CSharp;
using Microsoft.VisualBasic;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Class which incorporates compilation and execution functionality of scripts.
	/// </summary>
	internal sealed class ScriptEngine : IDisposable
	{
		#region Fields
		/// <summary>
		/// True on any runtime whose description does not start with ".NET Framework"; it selects
		/// the framework assembly lists in GetExtraAssemblies and GetMainArAssemblies.
		/// </summary>
		private static bool IsNetCoreApp = !RuntimeInformation.FrameworkDescription.StartsWith(".NET Framework");
		private const string ItemsContainerClassName = "ReportItems";
		private const string ScriptNamespace = "Script";
		/// <summary>
		/// CheckCachedData and Compile create the instance by the literal "Script.ReportScript", so
		/// renaming ScriptNamespace or ScriptClass needs those strings changed too.
		/// </summary>
		private const string ScriptClass = "ReportScript";
		/// <summary>
		/// Holds every script input; Dispose sets it to null, so later calls that touch it throw
		/// NullReferenceException.
		/// </summary>
		private ScriptData _scriptData;
		/// <summary>
		/// Cleared by a Language change and by Clear, which makes the next execute call compile
		/// again; adding items, expressions or code does not clear it.
		/// </summary>
		private bool _isCompiled;
		private object _compiledClassInstance;
		private bool _disposed;

		/// <summary>
		/// When true, Compile skips the cache lookup and the flag is passed on to TryCompile.
		/// </summary>
		private bool _enabledebug = false;
		//
		// Added to support the ODP and avoid dependencies on the Control Namespace.
		//
		private const string ControlsNamespace = "GrapeCity.ActiveReports.SectionReportModel";
		private const string DocumentNamespace = "GrapeCity.ActiveReports.Document.Section";
		private const string DataSourcesNamespace = "GrapeCity.ActiveReports.Data";
		private const string ActiveReportNamespace = "GrapeCity.ActiveReports";
		private readonly IScriptCompiler _compiler;
		private readonly IAssemblyLoader _loader;
		
		/// <summary>
		/// The lock objects for scriptCache and scriptCacheHashtable
		/// </summary>
		private static readonly IDictionary<string, int> __scriptCacheHashtable = new Dictionary<string, int>();
		private static readonly IList<ScriptCacheEntry> __scriptCache = new List<ScriptCacheEntry>();
		#endregion //Fields

		#region Constructors
		/// <summary>
		/// Neither dependency is null-checked; the new ScriptData starts with C# as its language.
		/// </summary>
		public ScriptEngine(IScriptCompiler compiler, IAssemblyLoader loader)
		{
			_compiler = compiler;
			_loader = loader;
			_isCompiled = false;
			_scriptData = new ScriptData();
		}
		#endregion //Constructors

		#region Public Methods
		/// <summary>
		/// Dispose the object.
		/// </summary>
		public void Dispose()
		{
			// Only the data reference is dropped; the compiled instance and any cache entry
			// remain.
			if (!this._disposed)
			{
				this._scriptData = null;
			}
			this._disposed = true;
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// A null list is ignored and duplicates are kept here; Compile later collapses paths that
		/// share a file name.
		/// </summary>
		public void AddReferences(IList<string> references)
		{
			if (references == null)
			{
				return;
			}
			for (int i = 0; i < references.Count; i++)
			{
				_scriptData.ExternalReferences.Add(references[i]);
			}
		}

		/// <summary>
		/// The type becomes the declared field type in the generated ReportItems class and the
		/// value is assigned to that field after compilation, so the name must be a valid
		/// identifier in the script language.
		/// </summary>
		public void AddNamedItem(string name, Type type, object value)
		{
			if (name == null)
				throw new ArgumentNullException(nameof(name));

			_scriptData.NamedItems.Add(new NamedItem(name, type, value));
		}

		/// <summary>
		/// Later modules are joined with a newline followed by a carriage return; a null first call
		/// leaves GlobalCode null, and appending to null later yields the separator plus the code.
		/// </summary>
		public void AddModule(string code)
		{
			if (_scriptData.GlobalCode == null)
			{
				_scriptData.GlobalCode = code;
			}
			else
			{
				_scriptData.GlobalCode += "\n\r" + code;
			}
		}

		[DefaultValue(Language.CSharp)]
		public Language Language
		{
			get { return _scriptData.Language; }
			// Compilation is invalidated only when the value actually changes, since the generated
			// code and provider depend on it.
			set
			{
				if (_scriptData.Language != value)
				{
					_isCompiled = false;
					_scriptData.Language = value;
				}
			}
		}

		/// <summary>
		/// Add root component to void the script code generator issues
		/// </summary>
		/// <param name="obj">Any value</param>
		public void SetRootComponent(object obj)
		{
			// Compile and ScriptCodeBuilder cast this object to SectionReport, so any other type
			// causes InvalidCastException when compiling.
			_scriptData.ThisObject = obj;
		}
		/// <summary>
		/// This determines whether the script will be compiled in Debug mode or not.
		/// </summary>
		public void SetEnableDebug(bool enable)
		{
			_enabledebug = enable;
		}


		/// <summary>
		/// The name becomes a generated method name. IndexOf uses ScriptExpression.Equals on name
		/// and value, so adding ("a","1") twice stores two entries but returns 0 both times.
		/// </summary>
		public int AddExpression(string name, string expression)
		{
			if (name == null)
				throw new ArgumentNullException(nameof(name));
			if (expression == null)
				throw new ArgumentNullException(nameof(expression));

			ScriptExpression e = new ScriptExpression(name, expression);
			_scriptData.Expressions.Add(e);
			return _scriptData.Expressions.IndexOf(e);
		}

		/// <summary>
		/// Returns null without throwing when compilation fails. An index outside Expressions
		/// throws, and the method is found by its name on the compiled instance.
		/// </summary>
		public object ExecuteExpression(int index)
		{
			if (!_isCompiled) Compile();
			if (!_isCompiled) return null; //compilation failed

			string methodName = _scriptData.Expressions[index].Name;
			return _compiledClassInstance.GetType().GetMethod(methodName).Invoke(_compiledClassInstance, null);
		}

		public object ExecuteMethod(string methodName)
		{
			return ExecuteMethod(methodName, null);
		}

		public object ExecuteMethod(string methodName, object[] parameters)
		{
			bool success;
			return ExecuteMethod(methodName, parameters, out success);
		}

		/// <summary>
		/// success stays false when compilation fails or no public method has that name; if
		/// invocation throws, success is false and the exception (wrapped by reflection in
		/// TargetInvocationException) is rethrown.
		/// </summary>
		public object ExecuteMethod(string methodName, object[] parameters, out bool success)
		{
			success = false;
			if (!_isCompiled) Compile();
			if (!_isCompiled) return null; //compilation failed

			MethodInfo m = _compiledClassInstance.GetType().GetMethod(methodName);
			// only continue if the defined member is actually a method
			if (m == null)
			{
				return null;
            }

			try
			{
				var retValue = m.Invoke(_compiledClassInstance, parameters);
				success = true;
				return retValue;
			}
			catch (Exception)
			{
				success = false;
				throw;
			}
		}

		/// <summary>
		/// Clear resources
		/// </summary>
		public void Clear()
		{
			// Language and the debug flag are kept, and the static cache is untouched, so a later
			// compile of equal data can reuse the cached assembly.
			this._compiledClassInstance = null;
			this._scriptData.NamedItems.Clear();
			this._scriptData.Expressions.Clear();
			this._scriptData.ExternalReferences.Clear();
			this._scriptData.GlobalCode = null;
			this._scriptData.ThisObject = null;
			this._isCompiled = false;
		}

		#endregion //public methods

		#region Private and Internal Methods
		/// <summary>
		/// Two-step lookup: the compare string yields a list index, then full Equals on global code
		/// text, report type and expressions rejects collisions, because the key only carries the
		/// global code's length.
		/// </summary>
		private static ScriptCacheEntry SearchScriptCache(ScriptData data)
		{
			if (__scriptCache == null)
			{
				return null;
			}
			int hashcode;
			// The map lock is released before the list lock is taken here, while Compile takes the
			// list lock first and the map lock inside it.
			lock (__scriptCacheHashtable)
			{
				if (!__scriptCacheHashtable.TryGetValue(data.GetCompareString(), out hashcode))
				{
                    return null;
                }
			}

			lock (__scriptCache)
			{
				// The stored index is valid because the list is only appended to.
				ScriptCacheEntry truep = __scriptCache[hashcode];
				if (!truep.Equals((ScriptCacheEntry)data))
				{
                    truep = null;
                }

				return truep;
			}
		}
		/// <summary>
		/// Try to compile with cache checking.
		/// </summary>
		/// <returns>Return true if NamedItems are successfully set.</returns>
		internal bool CheckCachedData()
		{
			// Returns true only on a hit whose assembly yields an instance and whose named items
			// all match; a false result makes Compile build a fresh assembly.
			ScriptCacheEntry sch = SearchScriptCache(_scriptData);
			if (sch != null)
			{
				_scriptData.CompiledAssembly = sch.Assembly;
				_compiledClassInstance = _scriptData.CompiledAssembly?.CreateInstance("Script.ReportScript");
				if (_compiledClassInstance == null)
				{
                    return false;
                }
				foreach (NamedItem item in _scriptData.NamedItems)
				{
					// Items with no matching field are skipped, but a field whose type is not
					// exactly the item's type (no assignability check) rejects the whole cache
					// hit.
					FieldInfo finfo = _compiledClassInstance.GetType().GetField(item.Name);
					if (finfo == null)
                    {
                        continue;
                    }
					if (finfo.FieldType != item.SysType)
					{
						return false;
					}

					finfo.SetValue(_compiledClassInstance, item.Value);

				}
				return true;
			}
			return false;
		}

		internal void Compile()
		{
			// Debug builds always recompile so the compiler receives the debug flag.
			_isCompiled = !_enabledebug && CheckCachedData();
			if (_isCompiled)
            {
                return;
            }
			var generator = new ScriptCodeBuilder(_scriptData, Language);
			// ToString must run before reading the line properties below, because it is what fills
			// them.
			string code = generator.ToString();
			int? globalcodeline = generator.GlobalCodeLine;
			int? namedItemLine = generator.NamedItemStartLine;
			IList<int> expressionLineList = generator.MethodLineList;

			// assemblies holds full paths and assembliesHash their file names, compared
			// case-insensitively, so the first path with a given file name wins; for example,
			// after C:\a\Foo.dll, D:\b\foo.dll is skipped.
			HashSet<string> assemblies = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			var assembliesHash = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			if (_scriptData.ExternalReferences != null)
			{
				UnionWith(assemblies, assembliesHash, _scriptData.ExternalReferences);
			}
			// When the report's BinPath folder exists, every .dll in it is referenced instead of
			// the report assembly, its references and the main library assemblies.
			var reportFolder = ((SectionReport)_scriptData.ThisObject).BinPath;
			if (!string.IsNullOrEmpty(reportFolder) && Directory.Exists(reportFolder))
			{ //delivering from ReportExplorer
				UnionWith(assemblies, assembliesHash, Directory.GetFiles(reportFolder).Where(file => Path.GetExtension(file)?.ToLowerInvariant() == ".dll"));
			}
			else
			{
				Assembly reportAssembly = _scriptData.ThisObject.GetType().Assembly;
				if (assembliesHash.Contains(Path.GetFileName(reportAssembly.Location)) == false)
				{
					assemblies.Add(reportAssembly.Location);
					assembliesHash.Add(Path.GetFileName(reportAssembly.Location));
				}
				UnionWith(assemblies, assembliesHash, GetReferenceAssemblies(reportAssembly));
				UnionWith(assemblies, assembliesHash, GetMainArAssemblies());
			}

			// Adds the assemblies defining each named item's type so the generated field
			// declarations resolve.
			var newAssemblies = _scriptData.NamedItems.Select(item => item.SysType.Assembly.Location);
			UnionWith(assemblies, assembliesHash, newAssemblies);
			if (!assembliesHash.Contains("netstandard.dll"))
			{
				// Explicitly use the netstandard.dll of the runtime
				var netstandardDLL = System.IO.Path.Combine(Path.GetDirectoryName(typeof(object).GetTypeInfo().Assembly.Location), "netstandard.dll");
				assemblies.Add(netstandardDLL);
				assembliesHash.Add("netstandard.dll");
			}

			// external assembly
			var externalAssemblies = ((SectionReport)_scriptData.ThisObject).ExternalAssemblyList.Select(asm => asm.Location);
			UnionWith(assemblies, assembliesHash, externalAssemblies);
			
			// additional assemblies that are required for compilation
			var additionalAssembliesFromConfig = SectionReport.AssembliesFromConfig.Select(asm => asm.Location);
			UnionWith(assemblies, assembliesHash, additionalAssembliesFromConfig);
			
			// Runs last so it sees every path already gathered and adds only missing framework
			// assemblies.
			IEnumerable<string> extraAssemblies = GetExtraAssemblies(assemblies);
			UnionWith(assemblies, assembliesHash, extraAssemblies);

			bool isCompiled = _compiler.TryCompile(Language, code, assemblies.ToArray(), _loader, out Assembly assembly,
				out IEnumerable<CompilationResult> results, _enabledebug);

			// Throws ReportScriptException on errors before any state is stored, leaving
			// _isCompiled false from the assignment above.
			CheckErrors(code, results, globalcodeline, namedItemLine, expressionLineList);

			this._scriptData.CompiledAssembly = assembly;
			// The instance stays null when the compiler produced no assembly.
			_compiledClassInstance = this._scriptData.CompiledAssembly?.CreateInstance("Script.ReportScript");
			//cache the compiled script.
			lock (__scriptCache)
			{
				// The conversion copies the current expressions; the map key is overwritten with
				// the newest entry's index.
				ScriptCacheEntry cache = (ScriptCacheEntry) this._scriptData;
				cache.Assembly = assembly;
				__scriptCache.Add(cache);
				lock (__scriptCacheHashtable)
				{
					string code2 = _scriptData.GetCompareString();
                       		__scriptCacheHashtable[code2] = __scriptCache.IndexOf(cache);
				}
			}
			foreach (NamedItem item in _scriptData.NamedItems)
			{
				// Fields that do not exist in the compiled class are ignored.
				FieldInfo fi = _compiledClassInstance?.GetType().GetField(item.Name);
				if (fi != null)
				{
					fi.SetValue(_compiledClassInstance, item.Value);
				}
			}
			// Set last, so a throwing step above leaves the engine marked uncompiled.
			_isCompiled = isCompiled;
		}

		/// <summary>
		/// Deduplicates by file name only, so a different path to an already-referenced file name
		/// is dropped.
		/// </summary>
		private static void UnionWith(HashSet<string> assemblies, HashSet<string> assembliesHash, IEnumerable<string> newAssemblies)
		{
			foreach (var newAssembly in newAssemblies)
			{
				if (assembliesHash.Contains(Path.GetFileName(newAssembly)))
				{
                    continue;
                }
				assemblies.Add(newAssembly);
				assembliesHash.Add(Path.GetFileName(newAssembly));
			}
		}

		/// <summary>
		/// Matches by a directory separator plus the file name anywhere in a gathered path,
		/// case-insensitively. On .NET Core the missing names are returned as full paths in the
		/// runtime directory without checking they exist; otherwise bare file names are returned
		/// for the compiler to resolve.
		/// </summary>
		private static IEnumerable<string> GetExtraAssemblies(HashSet<string> assemblies)
		{
			if (IsNetCoreApp)
			{
				string coreDir = Path.GetDirectoryName(typeof(object).GetTypeInfo().Assembly.Location) ?? string.Empty;
				return new[]
				{
					"mscorlib.dll",
					"system.dll",
					"system.core.dll",
					"system.drawing.dll",
					"system.drawing.primitives.dll",
					"system.xml.dll",
					"system.data.dll",
					"netstandard.dll",
					"system.xml.readerwriter.dll",
					"system.private.xml.dll",
					"System.Private.Uri.dll",
					"system.data.common.dll",
					"system.collections.nongeneric.dll",
					"System.ComponentModel.TypeConverter.dll"
				}.Where(r => !assemblies.Any(e => e.IndexOf(Path.DirectorySeparatorChar + r, StringComparison.OrdinalIgnoreCase) >= 0))
				.Select(r => Path.Combine(coreDir, r));
			}

			return new[]
			{
				"mscorlib.dll",
				"system.dll",
				"system.core.dll",
				"system.drawing.dll",
				"system.xml.dll",
				"system.data.dll",
			}.Where(r => !assemblies.Any(e => e.IndexOf(Path.DirectorySeparatorChar + r, StringComparison.OrdinalIgnoreCase) >= 0));
		}

		/// <summary>
		/// Returns the locations of the SectionDocument and SectionReport assemblies plus
		/// SectionReport's references; on .NET Core it also adds the four listed data and CodeDom
		/// assemblies, but only those present beside SectionReport's assembly. Union removes only
		/// exact duplicate strings.
		/// </summary>
		internal static IEnumerable<string> GetMainArAssemblies()
		{
			var core = new[] { typeof(SectionDocument), typeof(SectionReport) }.Select(t => t.Assembly.Location);
			IEnumerable<string> refs = GetReferenceAssemblies(typeof(SectionReport).Assembly);
			if (IsNetCoreApp)
			{
				var location = Path.GetDirectoryName(typeof(SectionReport).Assembly.Location) ?? string.Empty;
				var fixRefs = new[]
				{
					"System.CodeDom.dll",
					"System.Data.Odbc.dll",
					"System.Data.OleDb.dll",
					"System.Data.SqlClient.dll"
				}.Select(r => Path.Combine(location, r)).Where(File.Exists).ToArray();
				refs = refs.Union(fixRefs);
			}
			return core.Union(refs);
		}

		/// <summary>
		/// Loads each referenced assembly into the current domain to learn its path; load failures
		/// and empty locations are dropped.
		/// </summary>
		private static IEnumerable<string> GetReferenceAssemblies(Assembly assembly)
		{
			return assembly.GetReferencedAssemblies().Select(asmName =>
			{
				try
				{
					return AppDomain.CurrentDomain.Load(asmName).Location;
				}
				catch
				{
					return null;
				}
			}).Where(location => !string.IsNullOrEmpty(location));
		}

		/// <summary>
		/// Check compilation errors and will get an exception if any error exists.
		/// </summary>
		/// <param name="source">Script source</param>
		/// <param name="results">Compilation results</param>
		/// <param name="globalcodeline">line number of '//Global code'</param>
		/// <param name="namedItemLine">line number of '//Named Item'</param>
		/// <param name="expressionLineList">line numbers of '//Expression of exp`n`'</param>
		private void CheckErrors(string source, IEnumerable<CompilationResult> results, int? globalcodeline, int? namedItemLine, IList<int> expressionLineList)
		{
			// A null result set, or a missing global code marker, ends the check without throwing
			// even if errors exist.
			CompilationResult[] errors = results?.Where(r => r.Severity >= Severity.Error).ToArray();

			if (errors == null || globalcodeline == null)
            {
                return;
            }

			// The mapping assumes the generated text has the named-item fields first, then the
			// global code, then the expression methods.
			if (errors.Length != 0)
			{
				var errorText = new StringBuilder();
				foreach (var result in errors)
				{
					if (result.Message != null && result.Severity == Severity.Error)
					{
						if (result.LineNumber < globalcodeline)
						{
							if ((result.LineNumber >= namedItemLine))
							{
								int index = ((result.LineNumber - (int) namedItemLine) / 2);
								if (index < _scriptData.NamedItems.Count)
								{
									NamedItem item = _scriptData.NamedItems[index];
									errorText.AppendFormat(Resources.ScriptCompileErrorInAddedItemFormat, item.Name, item.Value, Environment.NewLine);
								}
								errorText.AppendFormat("\t {0}{1}{1}", result.Message, Environment.NewLine);
							}
							else
							{
								// Errors above the named items, or any before the global marker
								// when no named-item marker was found (a null comparison is
								// false), get the detailed format that includes the whole source.
								errorText.AppendFormat(Resources.ReportScriptCompileErrorDetailedFormat, result.LineNumber, result.Message, source, Environment.NewLine);
							}
						}
						else if (expressionLineList == null || expressionLineList.Count == 0 || result.LineNumber < expressionLineList[0])
						{
							errorText.AppendFormat(Resources.ReportScriptCompileErrorFormat, (result.LineNumber - globalcodeline), result.Message, Environment.NewLine);
						}
						else
						{
							// An error after the last marker maps to the last expression and one
							// between markers i and i+1 maps to expression i; an error on the last
							// marker line itself matches neither, so only the message is appended.
							var count = expressionLineList.Count - 1;
							if (result.LineNumber > expressionLineList[count])
							{
								errorText.AppendFormat(Resources.ScriptCompileErrorInControlExpressionFormat, _scriptData.Expressions[count].Name, _scriptData.Expressions[count].Value, Environment.NewLine);
							}
							else
							{
								for (int i = 0; i < expressionLineList.Count - 1; i++)
								{
									if ((result.LineNumber >= expressionLineList[i]) && (result.LineNumber < expressionLineList[i + 1]))
									{
										errorText.AppendFormat(Resources.ScriptCompileErrorInControlExpressionFormat, _scriptData.Expressions[i].Name, _scriptData.Expressions[i].Value, Environment.NewLine);
										break;
									}
								}
							}
							errorText.AppendFormat("\t {0}{1}", result.Message, Environment.NewLine);
						}
					}
				}

				// ErrorData holds the messages of every result, warnings included, not only the
				// errors counted above.
				throw new ReportScriptException(errorText.ToString())
				{
					ErrorCode = ReportProcessingError.ScriptCompilationFailed,
					ErrorData = results.Select(e => e.Message).ToArray()
				};
			}
		}
		/// <summary>
		/// Exposes the live data object, not a copy.
		/// </summary>
		internal ScriptData Data => _scriptData;
		#endregion //Private methods

		#region Internal classes
		/// <summary>
		/// Immutable name, declared type and value for one public field of the generated class.
		/// </summary>
		internal sealed class NamedItem
		{
			private readonly string _name;
			private readonly Type _type;
			private readonly object _value;

			public NamedItem(string name, Type type, object value)
			{
				this._name = name;
				this._type = type;
				this._value = value;
			}

			public string Name
			{
				get { return this._name; }
			}

			public Type SysType
			{
				get { return this._type; }
			}

			public object Value
			{
				get { return this._value; }
			}
		}

		internal sealed class ScriptData
		{
	        #region private fields
			private readonly IList<NamedItem> _namedItems = new List<NamedItem>();
			private string _globalCode;
			private readonly IList<ScriptExpression> _expressions;
			private object _thisObject;
			private readonly IList<string> _externalReferences;
			private Assembly _compiledAssembly;
			private Language _language;
			#endregion

			public ScriptData()
			{
				_expressions = new List<ScriptExpression>();
				_globalCode = null;
				_externalReferences = new List<string>();
				_language = Language.CSharp;
				_namedItems = new List<NamedItem>();
			}

			public Assembly CompiledAssembly
			{
				get { return _compiledAssembly; }
				set
				{
					_compiledAssembly = value;
				}
			}
			public IList<ScriptExpression> Expressions
			{
				get { return _expressions; }
			}

			public IList<string> ExternalReferences
			{
				get { return _externalReferences; }
			}

			public string GlobalCode
			{
				get { return _globalCode; }
				set { _globalCode = value; }
			}

			public Language Language
			{
				get { return _language; }
				set { _language = value; }
			}

			public IList<NamedItem> NamedItems
			{
				get { return _namedItems; }
			}

			public object ThisObject
			{
				get { return _thisObject; }
				set { _thisObject = value; }
			}
			/// <summary>
			/// The runtime type name of the root object, or null when none is set.
			/// </summary>
			public string ReportType
			{
				get
				{
					return this.ThisObject?.GetType()
						.ToString();
				}
			}
			/// <summary>
			/// Return a string which can distinguish the report from others,
			/// and can determine whether a compilation needs or not.
			/// </summary>
			/// <returns>A string for determining Script Cache.</returns>
			public string GetCompareString()
			{
				var sb = new StringBuilder();
				if (_globalCode != null)
				{
	                sb.Append(_globalCode.Length.ToString());
	            }

				foreach (var item in _expressions)
				{
	                sb.Append(item.Value);
	            }

				foreach (var item in _namedItems)
				{
	                sb.Append(item.Name);
	            }

	            if (_externalReferences.Count > 0)
				{
	                sb.Append(_externalReferences.Count);
	            }

	            sb.Append(ReportType);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Equality covers both name and value, and the XOR hash keeps equal instances hashing
		/// alike.
		/// </summary>
		internal sealed class ScriptExpression
		{
			private readonly string _name;
			private readonly string _value;

			public ScriptExpression(string name, string value)
			{
				_name = name;
				_value = value;
			}

			public string Name
			{
				get { return _name; }
			}

			public string Value
			{
				get { return _value; }
			}

			/// <summary>
			/// Determines whether the specified System.Object is equal to the current System.Object.
			/// </summary>
			/// <param name="obj">The System.Object to compare with the current System.Object.</param>
			/// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
			public override bool Equals(object obj)
			{
				// If parameter is null return false.
				if (obj == null)
				{
					return false;
				}

				ScriptExpression e = obj as ScriptExpression;
	            if (e == null)
	            {
	                return false;
	            }

	            if (e.Name != this.Name)
	            {
	                return false;
	            }

	            if (e.Value != this.Value)
	            {
	                return false;
	            }

				return true;
			}
			/// <summary>
			/// Serves as a hash function for a particular type.
			/// </summary>
			/// <returns>A hash code for the current System.Object.</returns>
			public override int GetHashCode()
			{
				int ret = 0;
				if (this.Name != null)
				{
	                ret = this.Name.GetHashCode();
	            }
				if (this.Value != null)
				{
	               	ret = ret ^ this.Value.GetHashCode();
	            }
				return ret;
			}
		}

		/// <summary>
		/// Compares global code text, report type and expressions in order, but not the assembly,
		/// named items or references; CheckCachedData therefore rechecks named-item field types
		/// after a hit.
		/// </summary>
		internal sealed class ScriptCacheEntry
		{
			private readonly string _code;
			private readonly string _type;
			private Assembly _assembly;
			private readonly IList<ScriptExpression> _expressions;

			public ScriptCacheEntry(string code, string type)
			{
				this._code = code;
				this._type = type;
				this._assembly = this.Assembly;
				this._expressions = null;
			}

			public ScriptCacheEntry(string code, string type, IEnumerable<ScriptExpression> e)
			{
				this._code = code;
				this._type = type;
				this._assembly = this.Assembly;
				this._expressions = new List<ScriptExpression>(e);
			}

			public Assembly Assembly
			{
				get { return this._assembly; }
				set { this._assembly = value; }
			}

			public IList<ScriptExpression> Expressions
			{
				get { return this._expressions; }
			}

			public string GlobalCode
			{
				get { return this._code; }
			}

			public string ReportType
			{
				get { return this._type; }
			}

			public override bool Equals(object obj)
			{
				// If parameter is null return false.
				if (obj == null)
				{
					return false;
				}

				ScriptCacheEntry p = obj as ScriptCacheEntry;
	            if (p == null)
	            {
	                return false;
	            }

	            if (p._code != this._code)
	            {
	                return false;
	            }

	            if (p._type != this._type)
	            {
	                return false;
	            }

	            if (p._expressions != null && this._expressions == null)
	            {
	                return false;
	            }
				if (p._expressions == null && this._expressions != null)
	            {
	                return false;
	            }
				if (p._expressions != null && this._expressions != null)
				{
					if (p._expressions.Count != this._expressions.Count)
	                {
	                    return false;
	                }

					for (int i = 0; i < this._expressions.Count; i++)
					{
					    if (!p._expressions[i].Equals(this._expressions[i]))
					    {
	                        return false; 
	                    }
					}
				}
				return true;
			}
			/// <summary>
			/// Serves as a hash function for a particular type.
			/// </summary>
			/// <returns>A hash code for the current System.Object.</returns>
			public override int GetHashCode()
			{
				return 0;
			}

			/// <summary>
			/// Copies the expressions into a new list so later edits to the data do not alter the
			/// stored entry; Assembly stays null until Compile sets it.
			/// </summary>
			public static explicit operator ScriptCacheEntry(ScriptData data)
			{
				if (data == null)
	            {
	                return null;
	            }

				return new ScriptCacheEntry(data.GlobalCode, data.ReportType, data.Expressions);
			}
		}

		/// <summary>
		/// To supply code for normal script, expression and section script
		/// </summary>
		/// <remarks>NamedItem of Normal script is contained in the reportClass as its interface property</remarks>
		internal sealed class ScriptCodeBuilder
		{
			private readonly ScriptData _scriptData;
			private readonly CodeDomProvider _provider;
			private readonly ScriptReferences _refs;
			private int? _globalCodeStartLine;
			private int? _namedItemStartLine;
			private List<int> _expressionLineList;
			/// <summary>
			/// A language other than C# selects the VB provider; the root object must be a
			/// SectionReport because its ScriptReferences supply imports and parse the global code.
			/// </summary>
			internal ScriptCodeBuilder(ScriptData scriptData, Language language)
			{
				if (scriptData == null)
					throw new ArgumentNullException(nameof(scriptData));
				_scriptData = scriptData;
				_provider = (language != Language.CSharp) // the provider should match the language
					? (CodeDomProvider)new VBCodeProvider() : new CSharpCodeProvider();
			    if (!(_scriptData.ThisObject is SectionReport report))
			        throw new InvalidCastException("_scriptData.ThisObject should be SectionReport type");
			    _refs = report.ScriptReferences;
			}

			/// <summary>
			/// These stay null until ToString has run.
			/// </summary>
			internal int? GlobalCodeLine => _globalCodeStartLine;
			internal int? NamedItemStartLine => _namedItemStartLine;
			internal IList<int> MethodLineList => _expressionLineList;

			#region Internal Methods

			/// <summary>
			/// Null items are skipped, and the marker comment goes only on the first emitted field.
			/// </summary>
			internal static CodeTypeMember[] GenerateNamedItems(IList<NamedItem> items, string namedItemStartMarker)
			{
				if (items == null)
					throw new ArgumentNullException(nameof(items));
				var declarations = new List<CodeTypeMember>();
				var startIndex = 0;
				foreach (var item in items)
				{
					if (item == null) continue;
					string itemName = item.Name;
					Type itemType = item.SysType;
					var m = new CodeMemberField(itemType, itemName);
					if ((startIndex == 0) && (!string.IsNullOrEmpty(namedItemStartMarker)))
					{
						m.Comments.Add(new CodeCommentStatement(namedItemStartMarker));
					}

					m.Attributes = MemberAttributes.Public;
					declarations.Add(m);
					startIndex++;
				}
				return declarations.ToArray();
			}

			/// <summary>
			/// Each expression becomes a public non-virtual method returning object whose body is
			/// "return &lt;text&gt;", inserted verbatim, so the text must be a valid expression in
			/// the script language. Every method carries the marker comment, giving one marker line
			/// per expression.
			/// </summary>
			internal static CodeTypeMember[] GenerateExpressions(IList<ScriptExpression> expressions, string methodStartMarker)
			{
				if (expressions == null)
					throw new ArgumentNullException(nameof(expressions));
				var methods = new List<CodeTypeMember>();
				foreach (var exp in expressions)
				{
					if (exp == null)
	                {
	                    continue;
	                }

	                CodeMemberMethod method = new CodeMemberMethod();
					if (!string.IsNullOrEmpty(methodStartMarker))
					{
						method.Comments.Add(new CodeCommentStatement(methodStartMarker));
					}

					method.Attributes = MemberAttributes.Final | MemberAttributes.Public;
					method.Name = exp.Name;
					method.ReturnType = new CodeTypeReference(typeof(object));

					CodeSnippetExpression se = new CodeSnippetExpression(exp.Value);
					CodeMethodReturnStatement rs = new CodeMethodReturnStatement(se);
					method.Statements.Add(rs);
					methods.Add(method);
				}
				return methods.ToArray();
			}

			/// <summary>
			/// Default namespaces come before custom ones, and duplicates are not removed.
			/// </summary>
			internal static CodeNamespaceImport[] GenerateNamespaces(ScriptReferences references)
			{
				if (references == null)
					throw new ArgumentNullException(nameof(references));
				var namespaces = new List<CodeNamespaceImport>();
				foreach (string s in references.DefaultNamespaces)
					namespaces.Add(new CodeNamespaceImport(s));
				foreach (string s in references.CustomNamespaces)
					namespaces.Add(new CodeNamespaceImport(s));

				return namespaces.ToArray();
			}

			/// <summary>
			/// refs.Parse returns the code to insert verbatim as a class member and the namespace
			/// names it extracted, which are handed back as imports.
			/// </summary>
			internal static CodeTypeMember GenerateGlobalCode(ScriptReferences refs, string code, out CodeNamespaceImport[] namespaces)
			{
				if (refs == null)
					throw new ArgumentNullException(nameof(refs));
				StringCollection namespaceNames;
				var parsedCode = refs.Parse(code, out namespaceNames);
				var imports = new List<CodeNamespaceImport>();

				foreach (var ns in namespaceNames)
				{
					imports.Add(new CodeNamespaceImport(ns));
				}

				namespaces = imports.ToArray();
				return new CodeSnippetTypeMember(parsedCode);
			}

			/// <summary>
			/// Generate code and whitespace lines from ScriptData
			/// </summary>
			/// <remarks>
			/// A string consisting of
			///		1. namespaces
			///		2. ReportScript (expression)
			///		3. ReportItem (namedItems)
			///		4. UserScript (globalCode)
			/// </remarks>
			/// <returns>code</returns>
			public override string ToString()
			{

				string namedItemsStartMarker = Guid.NewGuid().ToString();
				string globalcodeStartMarker = Guid.NewGuid().ToString();
				string expressionStartMarker = Guid.NewGuid().ToString();
				var sb = new StringBuilder();
				string outStr;
			    using (var stringWriter = new StringWriter(sb))
			    using (var scriptWriter = new IndentedTextWriter(stringWriter))
			    {
			        var cgo = new CodeGeneratorOptions();

			        var nspace = new CodeNamespace(ScriptNamespace);

			        //
			        // Added to support the Section Report
			        //
			        nspace.Imports.Add(new CodeNamespaceImport(ActiveReportNamespace));
			        nspace.Imports.Add(new CodeNamespaceImport(ControlsNamespace));
			        nspace.Imports.Add(new CodeNamespaceImport(DataSourcesNamespace));
			        nspace.Imports.Add(new CodeNamespaceImport(DocumentNamespace));
			        //
			        // Added for the VerticalTextAlignment enum on Drawing Lite
			        //
			        nspace.Imports.Add(new CodeNamespaceImport(typeof(Document.Section.VerticalTextAlignment).Namespace));

			        var items = new CodeTypeDeclaration(ItemsContainerClassName);
			        items.Attributes = MemberAttributes.Public;
			        items.IsClass = true;
			        items.TypeAttributes = TypeAttributes.Public;
			        items.Members.AddRange(GenerateNamedItems(_scriptData.NamedItems, namedItemsStartMarker));
			        nspace.Types.Add(items);

			        var script = new CodeTypeDeclaration(ScriptClass);
			        script.BaseTypes.Add(ItemsContainerClassName);
			        script.IsClass = true;
			        script.TypeAttributes = TypeAttributes.Public;
			        script.Members.AddRange(GenerateExpressions(_scriptData.Expressions, expressionStartMarker));
			        // This marker is inserted as raw text rather than a comment, so it is searched
			        // for without a comment prefix and removed before compiling.
			        script.Members.Add(new CodeSnippetTypeMember(globalcodeStartMarker));
			        script.Members.Add(GenerateGlobalCode(_refs, _scriptData.GlobalCode, out var namespaces));
			        nspace.Imports.AddRange(namespaces);
			        nspace.Imports.AddRange(GenerateNamespaces(_refs));
			        nspace.Types.Add(script);

			        _provider.GenerateCodeFromNamespace(nspace, scriptWriter, cgo);
			        // Adds the comment prefix the provider writes before the named-item and
			        // expression markers, since a marker line only matches as a whole trimmed
			        // line.
			        if (_provider.GetType().Name == "CSharpCodeProvider")
			        {
						// CS comments
			            namedItemsStartMarker = "// " + namedItemsStartMarker;
			            expressionStartMarker = "// " + expressionStartMarker;
			        }
			        else
			        {
						// VB comments
			            namedItemsStartMarker = "'" + namedItemsStartMarker;
			            expressionStartMarker = "'" + expressionStartMarker;
			        }

			        outStr = sb.ToString();
			        var currentLineNumber = GetSpecificLineNumber(outStr, namedItemsStartMarker);
			        _namedItemStartLine = currentLineNumber;
			        currentLineNumber = GetSpecificLineNumber(outStr, globalcodeStartMarker);
			        _globalCodeStartLine = currentLineNumber;
			    }

				if (_scriptData.Expressions.Count > 0)
				{
					// Markers are read top to bottom; sorting keeps the list ascending for the
					// range search in CheckErrors.
					_expressionLineList = GetExpressionLineList(outStr, expressionStartMarker);
					_expressionLineList.Sort();
					return outStr.Replace(namedItemsStartMarker, "").Replace(globalcodeStartMarker, "").Replace(expressionStartMarker, "");
				}
				// With no expressions the expression list stays null, which CheckErrors accepts.
				return outStr.Replace(namedItemsStartMarker, "").Replace(globalcodeStartMarker, "");
			}

			/// <summary>
			/// Returns the 1-based number of the first line whose trimmed text equals specificLine,
			/// or null when none does.
			/// </summary>
			internal static int? GetSpecificLineNumber(string text, string specificLine)
			{
				if (text == null)
					throw new ArgumentNullException(nameof(text));

				var textReader = new StringReader(text);

				int lineNumber = 1;
				for (string line = textReader.ReadLine(); line != null; line = textReader.ReadLine())
				{
					if (line.Trim() == specificLine)
					{
						return lineNumber;
					}
					++lineNumber;
				}

				return null;
			}

			/// <summary>
			/// Collects the 1-based numbers of every matching line in order, returning an empty
			/// list when none match.
			/// </summary>
			internal static List<int> GetExpressionLineList(string text, string expressionStartMarker)
			{
				var outList = new List<int>();
				if (text == null)
					throw new ArgumentNullException(nameof(text));
				using (var textReader = new StringReader(text))
				{
					int lineNumber = 1;
					for (string line = textReader.ReadLine(); line != null; line = textReader.ReadLine())
					{
						if (line.Trim() == expressionStartMarker)
						{
							outList.Add(lineNumber);
						}
						++lineNumber;
					}
				}
				return outList;
			}
			#endregion //Internal methods

		}
		#endregion //Internal classes
	}
}
