/*
 * Compiles report script text into an in-memory assembly and runs its members through reflection.
 * Callers feed named items, expressions, global code, references, the language and the root report
 * through the Add and Set methods. The first ExecuteExpression or ExecuteMethod call then runs
 * Compile. Compile asks ScriptGenerator for source text and marker line numbers, gathers assembly
 * paths, calls the injected compiler and maps any errors back to the script part that caused them.
 * Each compiled assembly goes into a static cache shared by every instance. A later host whose
 * data matches reuses that assembly and only creates a new ReportScript instance and sets its
 * fields.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace GrapeCity.ActiveReports.Internal
{
  internal sealed class ScriptHost : IDisposable
  {
    private const string ItemsContainerClassName = "ReportItems";
    private const string ScriptNamespace = "Script";
    private const string ControlsNamespace = "GrapeCity.ActiveReports.SectionReportModel";
    private const string DocumentNamespace = "GrapeCity.ActiveReports.Document.Section";
    private const string DataSourcesNamespace = "GrapeCity.ActiveReports.Data";
    private const string ActiveReportNamespace = "GrapeCity.ActiveReports";
    private const string ScriptClass = "ReportScript";
    /// <summary>
    /// Everything collected before compilation, plus the compiled assembly. Dispose sets it to
    /// null.
    /// </summary>
    private ScriptHost.ScriptData _scriptData;
    /// <summary>
    /// Stays false until a compile or cache hit succeeds. Changing Language and calling Clear reset
    /// it, so the next execute call recompiles.
    /// </summary>
    private bool _isCompiled;
    /// <summary>
    /// Instance of the generated Script.ReportScript class. Expressions and methods are invoked on
    /// it by name.
    /// </summary>
    private object _compiledClassInstance;
    private bool _disposed;
    private bool _enabledebug;
    private readonly IScriptCompiler _compiler;
    /// <summary>
    /// Maps a compare string to an index in __scriptCache. Each collection is guarded by locking
    /// the collection object itself.
    /// </summary>
    private static readonly IDictionary<string, int> __scriptCacheHashtable;
    /// <summary>
    /// Cache entries are only ever appended here, so an index stored in the hashtable stays valid.
    /// </summary>
    private static readonly IList<ScriptHost.ScriptCacheEntry> __scriptCache;

    static ScriptHost()
    {
      ScriptHost.__scriptCacheHashtable = (IDictionary<string, int>) new Dictionary<string, int>();
      ScriptHost.__scriptCache = (IList<ScriptHost.ScriptCacheEntry>) new List<ScriptHost.ScriptCacheEntry>();
    }

    public ScriptHost(IScriptCompiler compiler)
    {
      this._compiler = compiler;
      this._isCompiled = false;
      this._scriptData = new ScriptHost.ScriptData();
    }

    /// <summary>
    /// Only drops the script data reference. The compiled instance and any static cache entries are
    /// left as they are.
    /// </summary>
    public void Dispose()
    {
      if (!this._disposed)
      {
        if (this._scriptData != null)
          this._scriptData = (ScriptHost.ScriptData) null;
      }
      this._disposed = true;
      GC.SuppressFinalize((object) this);
    }

    /// <summary>
    /// Appends each path in order and ignores a null list. Duplicates are kept here; Compile later
    /// merges them in a case-insensitive set.
    /// </summary>
    public void AddReferences(IList<string> references)
    {
      if (references == null)
        return;
      int index = 0;
      while (index < references.Count)
      {
        this._scriptData.ExternalReferences.Add(references[index]);
        ++index;
      }
    }

    /// <summary>
    /// Each item becomes a public field of the generated ReportItems class, with the given name and
    /// type. Its value is assigned after compilation or a cache hit. Compile reads the type's
    /// assembly location, so the type should not be null.
    /// </summary>
    public void AddNamedItem(string name, Type type, object value)
    {
      if (name == null)
        throw new ArgumentNullException(nameof (name));
      this._scriptData.NamedItems.Add(new ScriptHost.NamedItem(name, type, value));
    }

    /// <summary>
    /// Joins modules with "\n\r". For example, adding "a" and then "b" gives "a\n\rb". It does not
    /// reset _isCompiled, so code added after a compile is not used until something else forces a
    /// recompile.
    /// </summary>
    public void AddModule(string code)
    {
      if (this._scriptData.GlobalCode == null)
      {
        this._scriptData.GlobalCode = code;
      }
      else
      {
        ScriptHost.ScriptData data = this._scriptData;
        data.GlobalCode = data.GlobalCode + "\n\r" + code;
      }
    }

    public GrapeCity.ActiveReports.Core.Scripting.Language Language
    {
      get
      {
        return this._scriptData.Language;
      }
      // Only a real change clears the compiled flag, so that the next execute regenerates source
      // with the other language's provider.
      set
      {
        if (this._scriptData.Language == value)
          return;
        this._isCompiled = false;
        this._scriptData.Language = value;
      }
    }

    public void SetRootComponent(object rootComponent)
    {
      this._scriptData.ThisObject = rootComponent;
    }

    public void SetEnableDebug(bool enableDebug)
    {
      this._enabledebug = enableDebug;
    }

    /// <summary>
    /// The returned index comes from IndexOf, which uses ScriptExpression.Equals on both name and
    /// value. Adding ("F", "1") twice returns 0 both times, even though the list then holds two
    /// entries.
    /// </summary>
    public int AddExpression(string name, string expression)
    {
      if (name == null)
        throw new ArgumentNullException(nameof (name));
      if (expression == null)
        throw new ArgumentNullException(nameof (expression));
      ScriptHost.ScriptExpression item = new ScriptHost.ScriptExpression(name, expression);
      this._scriptData.Expressions.Add(item);
      return this._scriptData.Expressions.IndexOf(item);
    }

    /// <summary>
    /// Compiles lazily. It returns null when the compiler reports failure without throwing. The
    /// expression's name is the name of a public method on the generated class, looked up again on
    /// every call.
    /// </summary>
    public object ExecuteExpression(int index)
    {
      if (!this._isCompiled)
        this.Compile();
      if (!this._isCompiled)
        return (object) null;
      string name = this._scriptData.Expressions[index].Name;
      return this._compiledClassInstance.GetType().GetMethod(name).Invoke(this._compiledClassInstance, (object[]) null);
    }

    public object ExecuteMethod(string methodName)
    {
      return this.ExecuteMethod(methodName, (object[]) null);
    }

    public object ExecuteMethod(string methodName, object[] args)
    {
      bool executed;
      return this.ExecuteMethod(methodName, args, out executed);
    }

    /// <summary>
    /// executed is true only after Invoke returns. A missing method gives null with executed false,
    /// so callers can tell "no such handler" apart from a handler that returned null. Exceptions
    /// thrown by the script arrive wrapped by reflection and are rethrown unchanged.
    /// </summary>
    public object ExecuteMethod(string methodName, object[] args, out bool executed)
    {
      executed = false;
      if (!this._isCompiled)
        this.Compile();
      if (!this._isCompiled)
        return (object) null;
      MethodInfo method = this._compiledClassInstance.GetType().GetMethod(methodName);
      if (method == (MethodInfo) null)
        return (object) null;
      try
      {
        object result = method.Invoke(this._compiledClassInstance, args);
        executed = true;
        return result;
      }
      catch (Exception)
      {
        executed = false;
        throw;
      }
    }

    /// <summary>
    /// Resets all collected input and the compiled state, but keeps Language and the debug flag.
    /// The static cache is not touched.
    /// </summary>
    public void Clear()
    {
      if (this._isCompiled)
        this._compiledClassInstance = (object) null;
      this._scriptData.NamedItems.Clear();
      this._scriptData.Expressions.Clear();
      this._scriptData.ExternalReferences.Clear();
      this._scriptData.GlobalCode = (string) null;
      this._scriptData.ThisObject = (object) null;
      this._isCompiled = false;
      this._compiledClassInstance = (object) null;
    }

    /// <summary>
    /// Looks up in two steps, each under its own lock and never nested. First the compare string
    /// gives an index. Then the stored entry is compared in full with an entry built from the
    /// current data. The key is coarse: two global scripts of the same length give the same key.
    /// Equals then compares the actual code text, the report type and the expressions, and rejects
    /// such a match.
    /// </summary>
    private static ScriptHost.ScriptCacheEntry SearchScriptCache(ScriptHost.ScriptData data)
    {
      if (ScriptHost.__scriptCache == null)
        return (ScriptHost.ScriptCacheEntry) null;
      int index;
      IDictionary<string, int> hashtable = ScriptHost.__scriptCacheHashtable;
      bool lockTaken = false;
      try
      {
        Monitor.Enter((object) hashtable, ref lockTaken);
        if (!ScriptHost.__scriptCacheHashtable.TryGetValue(data.GetCompareString(), out index))
          return (ScriptHost.ScriptCacheEntry) null;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit((object) hashtable);
      }
      IList<ScriptHost.ScriptCacheEntry> cache = ScriptHost.__scriptCache;
      lockTaken = false;
      try
      {
        Monitor.Enter((object) cache, ref lockTaken);
        ScriptHost.ScriptCacheEntry cached = ScriptHost.__scriptCache[index];
        ScriptHost.ScriptCacheEntry current = (ScriptHost.ScriptCacheEntry) data;
        if (!cached.Equals((object) current))
          return (ScriptHost.ScriptCacheEntry) null;
        return cached;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit((object) cache);
      }
    }

    /// <summary>
    /// On a hit, reuses the cached assembly but creates a fresh ReportScript instance and assigns
    /// every named item value. It returns false if the instance cannot be created or a field's
    /// declared type differs from the item's type; Compile then does a full compile. Items with no
    /// matching field are skipped.
    /// </summary>
    internal bool CheckCachedData()
    {
      ScriptHost.ScriptCacheEntry entry = ScriptHost.SearchScriptCache(this._scriptData);
      if (entry != null)
      {
        this._scriptData.CompiledAssembly = entry.Assembly;
        this._compiledClassInstance = this._scriptData.CompiledAssembly?.CreateInstance("Script.ReportScript");
        if (this._compiledClassInstance == null)
          return false;
        foreach (ScriptHost.NamedItem item in (IEnumerable<ScriptHost.NamedItem>) this._scriptData.NamedItems)
        {
          FieldInfo field = this._compiledClassInstance.GetType().GetField(item.Name);
          if (!(field == (FieldInfo) null))
          {
            if (field.FieldType != item.SysType)
              return false;
            field.SetValue(this._compiledClassInstance, item.Value);
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Tries the cache first. Otherwise it generates source, builds the reference set, compiles,
    /// checks errors, caches the result and assigns named item fields. _isCompiled is set only at
    /// the end, from the compiler's own success flag.
    /// </summary>
    internal void Compile()
    {
      this._isCompiled = this.CheckCachedData();
      if (this._isCompiled)
        return;
      ScriptHost.ScriptGenerator generator = new ScriptHost.ScriptGenerator(this._scriptData, this.Language);
      string code = generator.ToString();
      int? globalCodeLine = generator.GlobalCodeLine;
      int? namedItemStartLine = generator.NamedItemStartLine;
      IList<int> methodLines = generator.MethodLineList;
      // Case-insensitive, so the same path given in different casing is passed to the compiler
      // only once.
      HashSet<string> references = new HashSet<string>((IEqualityComparer<string>) StringComparer.InvariantCultureIgnoreCase);
      if (this._scriptData.ExternalReferences != null)
        references.UnionWith((IEnumerable<string>) this._scriptData.ExternalReferences);
      // ThisObject must be a SectionReport here. The ScriptGenerator constructor above has already
      // thrown if it is not.
      string binPath = ((GrapeCity.ActiveReports.SectionReport) this._scriptData.ThisObject).BinPath;
      // When a usable bin folder is set, every file in it with a .dll extension (any casing) is
      // referenced instead of the report's own assembly graph.
      if (!string.IsNullOrEmpty(binPath) && Directory.Exists(binPath))
      {
        foreach (string file in Directory.GetFiles(binPath))
        {
          if (Path.GetExtension(file)?.ToLowerInvariant() == ".dll")
            references.Add(file);
        }
      }
      else
      {
        // Without a bin folder, references are the report type's assembly, the assemblies it
        // references that can be loaded, and the main report assemblies.
        Assembly reportAssembly = this._scriptData.ThisObject.GetType().Assembly;
        references.Add(reportAssembly.Location);
        references.UnionWith(ScriptHost.GetReferenceAssemblies(reportAssembly));
        references.UnionWith(ScriptHost.GetMainArAssemblies());
      }
      // Each named item's type adds its assembly, so the generated field declarations can be
      // resolved.
      IEnumerable<string> namedItemAssemblies = this._scriptData.NamedItems.Select<ScriptHost.NamedItem, string>((Func<ScriptHost.NamedItem, string>) (item => item.SysType.Assembly.Location));
      references.UnionWith(namedItemAssemblies);
      IEnumerable<string> externalAssemblies = ((GrapeCity.ActiveReports.SectionReport) this._scriptData.ThisObject).ExternalAssemblyList.Select<Assembly, string>((Func<Assembly, string>) (assembly => assembly.Location));
      references.UnionWith(externalAssemblies);
      // Computed against the set built so far, so a framework assembly already present by path is
      // not added again by bare name.
      List<string> extraAssemblies = ScriptHost.GetExtraAssemblies(references).ToList<string>();
      references.UnionWith((IEnumerable<string>) extraAssemblies);
      Assembly compiledAssembly;
      IEnumerable<GrapeCity.ActiveReports.Core.Scripting.CompilationResult> results;
      bool compiled = this._compiler.TryCompile(this.Language, code, references.ToArray<string>(), out compiledAssembly, out results, this._enabledebug);
      // Throws when there are errors. In that case the cache below is left untouched.
      this.CheckErrors(code, results, globalCodeLine, namedItemStartLine, methodLines);
      this._scriptData.CompiledAssembly = compiledAssembly;
      this._compiledClassInstance = this._scriptData.CompiledAssembly?.CreateInstance("Script.ReportScript");
      IList<ScriptHost.ScriptCacheEntry> cache = ScriptHost.__scriptCache;
      // Takes the cache lock and then the hashtable lock. SearchScriptCache never holds both at
      // once, so the two cannot deadlock against each other.
      lock (cache)
      {
        ScriptHost.ScriptCacheEntry entry = (ScriptHost.ScriptCacheEntry) this._scriptData;
        entry.Assembly = compiledAssembly;
        ScriptHost.__scriptCache.Add(entry);
        IDictionary<string, int> hashtable = ScriptHost.__scriptCacheHashtable;
        lock (hashtable)
          ScriptHost.__scriptCacheHashtable[this._scriptData.GetCompareString()] = ScriptHost.__scriptCache.IndexOf(entry);
      }
      // Unlike the cache-hit path, the field type is not compared here; the value is assigned
      // directly when a field with that name exists.
      foreach (ScriptHost.NamedItem item in (IEnumerable<ScriptHost.NamedItem>) this._scriptData.NamedItems)
      {
        FieldInfo field = this._compiledClassInstance?.GetType().GetField(item.Name);
        if (field != (FieldInfo) null)
          field.SetValue(this._compiledClassInstance, item.Value);
      }
      this._isCompiled = compiled;
    }

    /// <summary>
    /// Returns each of the six framework file names that no reference path contains, checked as a
    /// directory separator followed by the name, ignoring case. For example, a path ending in
    /// "\System.dll" removes "system.dll". A path ending in "\System.Core.dll" does not, because
    /// "\system.dll" is not a substring of it. The names that remain are passed as bare file names.
    /// </summary>
    private static IEnumerable<string> GetExtraAssemblies(HashSet<string> references)
    {
      HashSet<string> assemblies = references;
      return ((IEnumerable<string>) new string[6]
      {
        "mscorlib.dll",
        "system.dll",
        "system.core.dll",
        "system.drawing.dll",
        "system.xml.dll",
        "system.data.dll"
      }).Where<string>((Func<string, bool>) (fileName =>
      {
        string name = fileName;
        return !assemblies.Any<string>((Func<string, bool>) (path =>
        {
          string separator = Path.DirectorySeparatorChar.ToString();
          return path.IndexOf(separator + name, StringComparison.OrdinalIgnoreCase) >= 0;
        }));
      }));
    }

    /// <summary>
    /// Locations of the assemblies that define SectionDocument and SectionReport, plus the loadable
    /// references of SectionReport's assembly. Union drops exact duplicate strings.
    /// </summary>
    internal static IEnumerable<string> GetMainArAssemblies()
    {
      IEnumerable<string> mainAssemblies = ((IEnumerable<Type>) new Type[2]
      {
        typeof (GrapeCity.ActiveReports.Document.SectionDocument),
        typeof (GrapeCity.ActiveReports.SectionReport)
      }).Select<Type, string>((Func<Type, string>) (type => type.Assembly.Location));
      IEnumerable<string> referenced = ScriptHost.GetReferenceAssemblies(typeof (GrapeCity.ActiveReports.SectionReport).Assembly);
      return mainAssemblies.Union<string>(referenced);
    }

    /// <summary>
    /// Loads each referenced assembly into the current AppDomain to learn its path. Names that fail
    /// to load, and assemblies with an empty location, are dropped. The query is lazy, so the loads
    /// happen when a caller such as UnionWith enumerates it.
    /// </summary>
    private static IEnumerable<string> GetReferenceAssemblies(Assembly assembly)
    {
      return ((IEnumerable<AssemblyName>) assembly.GetReferencedAssemblies()).Select<AssemblyName, string>((Func<AssemblyName, string>) (name =>
      {
        try
        {
          return AppDomain.CurrentDomain.Load(name).Location;
        }
        catch
        {
          return (string) null;
        }
      })).Where<string>((Func<string, bool>) (location => !string.IsNullOrEmpty(location)));
    }

    /// <summary>
    /// Maps compiler errors on lines of the generated file back to the part of the script that
    /// caused them, and throws a ReportScriptException with the combined text. It returns silently
    /// when there are no errors or when the generator found no global code marker.
    /// </summary>
    private void CheckErrors(string code, IEnumerable<GrapeCity.ActiveReports.Core.Scripting.CompilationResult> results, int? globalCodeLine, int? namedItemStartLine, IList<int> methodLines)
    {
      GrapeCity.ActiveReports.Core.Scripting.CompilationResult[] errors = results?.Where<GrapeCity.ActiveReports.Core.Scripting.CompilationResult>((Func<GrapeCity.ActiveReports.Core.Scripting.CompilationResult, bool>) (r => r.Severity >= GrapeCity.ActiveReports.Core.Scripting.Severity.Error)).ToArray<GrapeCity.ActiveReports.Core.Scripting.CompilationResult>();
      if (errors == null || errors.Length == 0)
        return;
      if (!globalCodeLine.HasValue)
        return;
      StringBuilder message = new StringBuilder();
      foreach (GrapeCity.ActiveReports.Core.Scripting.CompilationResult error in errors)
      {
        if (error.Message != null && error.Severity == GrapeCity.ActiveReports.Core.Scripting.Severity.Error)
        {
          // Lines before the global marker belong to the generated header. That is the named item
          // fields when the line is at or after their marker, and otherwise imports or class
          // scaffolding, which are reported with the whole generated code.
          if (error.LineNumber < globalCodeLine.Value)
          {
            if (namedItemStartLine.HasValue && error.LineNumber >= namedItemStartLine.Value)
            {
              int itemIndex = (error.LineNumber - namedItemStartLine.Value) / 2;
              if (itemIndex < this._scriptData.NamedItems.Count)
              {
                ScriptHost.NamedItem item = this._scriptData.NamedItems[itemIndex];
                message.AppendFormat(GrapeCity.ActiveReports.Resources.ScriptCompileErrorInAddedItemFormat, (object) item.Name, item.Value, (object) Environment.NewLine);
              }
              message.AppendFormat("\t {0}{1}{1}", (object) error.Message, (object) Environment.NewLine);
            }
            else
              message.AppendFormat(GrapeCity.ActiveReports.Resources.ReportScriptCompileErrorDetailedFormat, (object) error.LineNumber, (object) error.Message, (object) code, (object) Environment.NewLine);
          }
          else if (methodLines == null || methodLines.Count == 0 || error.LineNumber < methodLines[0])
          {
            message.AppendFormat(GrapeCity.ActiveReports.Resources.ReportScriptCompileErrorFormat, (object) (error.LineNumber - globalCodeLine.Value), (object) error.Message, (object) Environment.NewLine);
          }
          else
          {
            int lastIndex = methodLines.Count - 1;
            if (error.LineNumber > methodLines[lastIndex])
            {
              message.AppendFormat(GrapeCity.ActiveReports.Resources.ScriptCompileErrorInControlExpressionFormat, (object) this._scriptData.Expressions[lastIndex].Name, (object) this._scriptData.Expressions[lastIndex].Value, (object) Environment.NewLine);
            }
            else
            {
              int index = 0;
              while (index < methodLines.Count - 1)
              {
                if (error.LineNumber >= methodLines[index] && error.LineNumber < methodLines[index + 1])
                {
                  message.AppendFormat(GrapeCity.ActiveReports.Resources.ScriptCompileErrorInControlExpressionFormat, (object) this._scriptData.Expressions[index].Name, (object) this._scriptData.Expressions[index].Value, (object) Environment.NewLine);
                  break;
                }
                ++index;
              }
            }
            message.AppendFormat("\t {0}{1}", (object) error.Message, (object) Environment.NewLine);
          }
        }
      }
      // ErrorData carries the messages of all results, warnings included, not only the errors
      // summarized in the text.
      throw new GrapeCity.ActiveReports.ReportScriptException(message.ToString())
      {
        ErrorCode = GrapeCity.ActiveReports.ReportProcessingError.ScriptCompilationFailed,
        ErrorData = results.Select<GrapeCity.ActiveReports.Core.Scripting.CompilationResult, string>((Func<GrapeCity.ActiveReports.Core.Scripting.CompilationResult, string>) (r => r.Message)).ToArray<string>()
      };
    }

    /// <summary>
    /// Exposes the live data object, not a copy.
    /// </summary>
    internal ScriptHost.ScriptData Data => this._scriptData;

    /// <summary>
    /// Immutable name, type and value triple. It describes one public field of the generated class
    /// and the value put into it.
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

      public string Name => this._name;

      public Type SysType => this._type;

      public object Value => this._value;
    }

    internal sealed class ScriptData
    {
      /// <summary>
      /// The constructor assigns a new list again, so each ScriptData starts with its own empty
      /// list.
      /// </summary>
      private readonly IList<ScriptHost.NamedItem> _namedItems = (IList<ScriptHost.NamedItem>) new List<ScriptHost.NamedItem>();
      private string _globalCode;
      private readonly IList<ScriptHost.ScriptExpression> _expressions;
      private object _thisObject;
      private readonly IList<string> _externalReferences;
      private Assembly _compiledAssembly;
      private GrapeCity.ActiveReports.Core.Scripting.Language _language;

      public ScriptData()
      {
        this._expressions = (IList<ScriptHost.ScriptExpression>) new List<ScriptHost.ScriptExpression>();
        this._globalCode = (string) null;
        this._externalReferences = (IList<string>) new List<string>();
        // C# is the default until Language is set.
        this._language = GrapeCity.ActiveReports.Core.Scripting.Language.CS;
        this._namedItems = (IList<ScriptHost.NamedItem>) new List<ScriptHost.NamedItem>();
      }

      public Assembly CompiledAssembly
      {
        get
        {
          return this._compiledAssembly;
        }
        set
        {
          this._compiledAssembly = value;
        }
      }

      public IList<ScriptHost.ScriptExpression> Expressions => this._expressions;

      public IList<string> ExternalReferences => this._externalReferences;

      public string GlobalCode
      {
        get
        {
          return this._globalCode;
        }
        set
        {
          this._globalCode = value;
        }
      }

      public GrapeCity.ActiveReports.Core.Scripting.Language Language
      {
        get
        {
          return this._language;
        }
        set
        {
          this._language = value;
        }
      }

      public IList<ScriptHost.NamedItem> NamedItems => this._namedItems;

      public object ThisObject
      {
        get
        {
          return this._thisObject;
        }
        set
        {
          this._thisObject = value;
        }
      }

      /// <summary>
      /// Full name of ThisObject's runtime type, or null when no root object is set. It is part of
      /// both the cache key and the cache entry.
      /// </summary>
      public string ReportType => this.ThisObject?.GetType().ToString();

      /// <summary>
      /// Builds the cache key by joining parts with no separators. With global code "abc",
      /// expression values "1" and "2", item "x", one reference and type "R", the key is "312x1R".
      /// Named item names and the reference count take part only through this key; the entry's
      /// Equals does not compare them.
      /// </summary>
      public string GetCompareString()
      {
        StringBuilder builder = new StringBuilder();
        if (this._globalCode != null)
          builder.Append(this._globalCode.Length.ToString());
        foreach (ScriptHost.ScriptExpression expression in (IEnumerable<ScriptHost.ScriptExpression>) this._expressions)
          builder.Append(expression.Value);
        foreach (ScriptHost.NamedItem item in (IEnumerable<ScriptHost.NamedItem>) this._namedItems)
          builder.Append(item.Name);
        if (this._externalReferences.Count > 0)
          builder.Append(this._externalReferences.Count);
        builder.Append(this.ReportType);
        return builder.ToString();
      }
    }

    /// <summary>
    /// Equality compares both Name and Value by ordinal string equality. AddExpression's IndexOf
    /// and ScriptCacheEntry.Equals rely on this.
    /// </summary>
    internal sealed class ScriptExpression
    {
      private readonly string _name;
      private readonly string _value;

      public ScriptExpression(string name, string value)
      {
        this._name = name;
        this._value = value;
      }

      public string Name => this._name;

      public string Value => this._value;

      public override bool Equals(object obj)
      {
        if (obj == null)
          return false;
        ScriptHost.ScriptExpression other = obj as ScriptHost.ScriptExpression;
        if (other == null)
          return false;
        if (other.Name != this.Name)
          return false;
        return other.Value == this.Value;
      }
    }

    /// <summary>
    /// Snapshot of the inputs that decide whether a cached assembly can be reused, together with
    /// that assembly once it is compiled.
    /// </summary>
    internal sealed class ScriptCacheEntry
    {
      private readonly string _code;
      private readonly string _type;
      private Assembly _assembly;
      private readonly IList<ScriptHost.ScriptExpression> _expressions;

      public ScriptCacheEntry(string code, string type)
      {
        this._code = code;
        this._type = type;
        this._expressions = (IList<ScriptHost.ScriptExpression>) null;
      }

      /// <summary>
      /// Copies the expressions into a new list, so later changes to the source list do not change
      /// the cached entry.
      /// </summary>
      public ScriptCacheEntry(string code, string type, IEnumerable<ScriptHost.ScriptExpression> expressions)
      {
        this._code = code;
        this._type = type;
        this._expressions = (IList<ScriptHost.ScriptExpression>) new List<ScriptHost.ScriptExpression>(expressions);
      }

      public Assembly Assembly
      {
        get
        {
          return this._assembly;
        }
        set
        {
          this._assembly = value;
        }
      }

      public IList<ScriptHost.ScriptExpression> Expressions => this._expressions;

      public string GlobalCode => this._code;

      public string ReportType => this._type;

      /// <summary>
      /// Two null expression lists are equal. A null list and a non-null list are not. Non-null
      /// lists must match item by item and in the same order.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj == null)
          return false;
        ScriptHost.ScriptCacheEntry other = obj as ScriptHost.ScriptCacheEntry;
        if (other == null || other._code != this._code || other._type != this._type)
          return false;
        if (other._expressions != null && this._expressions == null)
          return false;
        if (other._expressions == null && this._expressions != null)
          return false;
        if (other._expressions != null && this._expressions != null)
        {
          if (other._expressions.Count != this._expressions.Count)
            return false;
          for (int index = 0; index < this._expressions.Count; ++index)
          {
            if (!other._expressions[index].Equals((object) this._expressions[index]))
              return false;
          }
        }
        return true;
      }

      /// <summary>
      /// Always uses the copying constructor, so entries made from ScriptData never have a null
      /// expression list. A null input gives a null entry.
      /// </summary>
      public static explicit operator ScriptHost.ScriptCacheEntry(ScriptHost.ScriptData data)
      {
        if (data == null)
          return (ScriptHost.ScriptCacheEntry) null;
        return new ScriptHost.ScriptCacheEntry(data.GlobalCode, data.ReportType, (IEnumerable<ScriptHost.ScriptExpression>) data.Expressions);
      }
    }

    /// <summary>
    /// Generates namespace Script. It holds a ReportItems class with one public field per named
    /// item, and a ReportScript class derived from it that holds one method per expression plus the
    /// global code. It records the lines of GUID markers so CheckErrors can locate errors.
    /// </summary>
    internal sealed class ScriptGenerator
    {
      private readonly ScriptHost.ScriptData _scriptData;
      private readonly CodeDomProvider _provider;
      private readonly GrapeCity.ActiveReports.ScriptReferences _refs;
      private readonly string _namespaces;
      private int? _globalCodeStartLine;
      private int? _namedItemStartLine;
      private List<int> _expressionLineList;

      internal ScriptGenerator(ScriptHost.ScriptData scriptData, GrapeCity.ActiveReports.Core.Scripting.Language language)
      {
        if (scriptData == null)
          throw new ArgumentNullException(nameof (scriptData));
        this._scriptData = scriptData;
        // Every language other than CS is generated with the VB provider.
        this._provider = language != GrapeCity.ActiveReports.Core.Scripting.Language.CS ? (CodeDomProvider) new Microsoft.VisualBasic.VBCodeProvider() : (CodeDomProvider) new Microsoft.CSharp.CSharpCodeProvider();
        if (!(this._scriptData.ThisObject is GrapeCity.ActiveReports.SectionReport sectionReport))
          throw new InvalidCastException("_scriptData.ThisObject should be SectionReport type");
        this._refs = sectionReport.ScriptReferences;
      }

      internal int? GlobalCodeLine => this._globalCodeStartLine;

      internal int? NamedItemStartLine => this._namedItemStartLine;

      internal IList<int> MethodLineList => (IList<int>) this._expressionLineList;

      /// <summary>
      /// Emits a public field for each non-null item. Only the first emitted field carries the
      /// marker comment, so the marker's line number anchors the whole field block.
      /// </summary>
      internal static CodeTypeMember[] GenerateNamedItems(
        IList<ScriptHost.NamedItem> items,
        string marker)
      {
        if (items == null)
          throw new ArgumentNullException(nameof (items));
        List<CodeTypeMember> members = new List<CodeTypeMember>();
        int count = 0;
        foreach (ScriptHost.NamedItem item in (IEnumerable<ScriptHost.NamedItem>) items)
        {
          if (item != null)
          {
            CodeMemberField field = new CodeMemberField(item.SysType, item.Name);
            if (count == 0 && !string.IsNullOrEmpty(marker))
              field.Comments.Add(new CodeCommentStatement(marker));
            field.Attributes = MemberAttributes.Public;
            members.Add((CodeTypeMember) field);
            ++count;
          }
        }
        return members.ToArray();
      }

      /// <summary>
      /// Each expression becomes a public, non-virtual method with no parameters that returns
      /// object. The expression text goes in unchanged as a raw snippet, so it must be valid in the
      /// chosen language. Every method gets a marker comment, giving one marker per expression.
      /// </summary>
      internal static CodeTypeMember[] GenerateExpressions(
        IList<ScriptHost.ScriptExpression> expressions,
        string marker)
      {
        if (expressions == null)
          throw new ArgumentNullException(nameof (expressions));
        List<CodeTypeMember> members = new List<CodeTypeMember>();
        foreach (ScriptHost.ScriptExpression expression in (IEnumerable<ScriptHost.ScriptExpression>) expressions)
        {
          if (expression != null)
          {
            CodeMemberMethod method = new CodeMemberMethod();
            if (!string.IsNullOrEmpty(marker))
              method.Comments.Add(new CodeCommentStatement(marker));
            method.Attributes = MemberAttributes.Public | MemberAttributes.Final;
            method.Name = expression.Name;
            method.ReturnType = new CodeTypeReference(typeof (object));
            CodeMethodReturnStatement statement = new CodeMethodReturnStatement((CodeExpression) new CodeSnippetExpression(expression.Value));
            method.Statements.Add((CodeStatement) statement);
            members.Add((CodeTypeMember) method);
          }
        }
        return members.ToArray();
      }

      /// <summary>
      /// Default namespaces come first, then custom ones.
      /// </summary>
      internal static CodeNamespaceImport[] GenerateNamespaces(
        GrapeCity.ActiveReports.ScriptReferences references)
      {
        if (references == null)
          throw new ArgumentNullException(nameof (references));
        List<CodeNamespaceImport> imports = new List<CodeNamespaceImport>();
        foreach (string name in references.DefaultNamespaces)
          imports.Add(new CodeNamespaceImport(name));
        foreach (string name in references.CustomNamespaces)
          imports.Add(new CodeNamespaceImport(name));
        return imports.ToArray();
      }

      /// <summary>
      /// The code passed to the snippet and the extra imports both come from refs.Parse. The
      /// snippet is inserted into the class without further processing.
      /// </summary>
      internal static CodeTypeMember GenerateGlobalCode(
        GrapeCity.ActiveReports.ScriptReferences refs,
        string globalCode,
        out CodeNamespaceImport[] imports)
      {
        if (refs == null)
          throw new ArgumentNullException(nameof (refs));
        StringCollection namespaces;
        string code = refs.Parse(globalCode, out namespaces);
        List<CodeNamespaceImport> importList = new List<CodeNamespaceImport>();
        foreach (string name in namespaces)
          importList.Add(new CodeNamespaceImport(name));
        imports = importList.ToArray();
        return (CodeTypeMember) new CodeSnippetTypeMember(code);
      }

      /// <summary>
      /// Uses three fresh GUIDs as markers. The global marker is a raw snippet, so its text appears
      /// alone on a line. The other two are CodeDom comments, so their strings are given the
      /// comment prefix of the chosen language before the lines are searched. Removing the markers
      /// afterwards leaves those lines blank, so the recorded line numbers still match the lines
      /// the compiler reports.
      /// </summary>
      public override string ToString()
      {
        string namedItemMarker = Guid.NewGuid().ToString();
        string globalCodeMarker = Guid.NewGuid().ToString();
        string expressionMarker = Guid.NewGuid().ToString();
        StringBuilder builder = new StringBuilder();
        using (StringWriter stringWriter = new StringWriter(builder))
        {
          using (IndentedTextWriter writer = new IndentedTextWriter((TextWriter) stringWriter))
          {
            CodeGeneratorOptions options = new CodeGeneratorOptions();
            CodeNamespace codeNamespace = new CodeNamespace("Script");
            codeNamespace.Imports.Add(new CodeNamespaceImport("GrapeCity.ActiveReports"));
            codeNamespace.Imports.Add(new CodeNamespaceImport("GrapeCity.ActiveReports.SectionReportModel"));
            codeNamespace.Imports.Add(new CodeNamespaceImport("GrapeCity.ActiveReports.Data"));
            codeNamespace.Imports.Add(new CodeNamespaceImport("GrapeCity.ActiveReports.Document.Section"));
            // Adds the namespace that actually declares VerticalTextAlignment.
            codeNamespace.Imports.Add(new CodeNamespaceImport(typeof (GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment).Namespace));
            CodeTypeDeclaration itemsClass = new CodeTypeDeclaration("ReportItems")
            {
              Attributes = MemberAttributes.Public,
              IsClass = true,
              TypeAttributes = TypeAttributes.Public
            };
            itemsClass.Members.AddRange(ScriptHost.ScriptGenerator.GenerateNamedItems(this._scriptData.NamedItems, namedItemMarker));
            codeNamespace.Types.Add(itemsClass);
            CodeTypeDeclaration scriptClass = new CodeTypeDeclaration("ReportScript");
            // The base class is named as a string. ReportScript inherits the item fields, and
            // GetField on the instance's type finds these inherited public fields.
            scriptClass.BaseTypes.Add("ReportItems");
            scriptClass.IsClass = true;
            scriptClass.TypeAttributes = TypeAttributes.Public;
            scriptClass.Members.AddRange(ScriptHost.ScriptGenerator.GenerateExpressions(this._scriptData.Expressions, expressionMarker));
            scriptClass.Members.Add((CodeTypeMember) new CodeSnippetTypeMember(globalCodeMarker));
            CodeNamespaceImport[] globalImports;
            scriptClass.Members.Add(ScriptHost.ScriptGenerator.GenerateGlobalCode(this._refs, this._scriptData.GlobalCode, out globalImports));
            codeNamespace.Imports.AddRange(globalImports);
            codeNamespace.Imports.AddRange(ScriptHost.ScriptGenerator.GenerateNamespaces(this._refs));
            codeNamespace.Types.Add(scriptClass);
            this._provider.GenerateCodeFromNamespace(codeNamespace, (TextWriter) writer, options);
            // The code assumes the C# provider writes comments as "// text" and the VB provider as
            // "'text", with nothing else on the line after trimming.
            if (this._provider is Microsoft.CSharp.CSharpCodeProvider)
            {
              namedItemMarker = "// " + namedItemMarker;
              expressionMarker = "// " + expressionMarker;
            }
            else
            {
              namedItemMarker = "'" + namedItemMarker;
              expressionMarker = "'" + expressionMarker;
            }
          }
        }
        string code = builder.ToString();
        this._namedItemStartLine = ScriptHost.ScriptGenerator.GetSpecificLineNumber(code, namedItemMarker);
        this._globalCodeStartLine = ScriptHost.ScriptGenerator.GetSpecificLineNumber(code, globalCodeMarker);
        // MethodLineList stays null when there are no expressions. CheckErrors treats that the
        // same as an empty list.
        if (this._scriptData.Expressions.Count > 0)
        {
          this._expressionLineList = ScriptHost.ScriptGenerator.GetExpressionLineList(code, expressionMarker);
          this._expressionLineList.Sort();
          return code.Replace(namedItemMarker, "").Replace(globalCodeMarker, "").Replace(expressionMarker, "");
        }
        return code.Replace(namedItemMarker, "").Replace(globalCodeMarker, "");
      }

      /// <summary>
      /// Returns the 1-based number of the first line whose trimmed text equals the marker exactly,
      /// or null if no line matches.
      /// </summary>
      internal static int? GetSpecificLineNumber(string text, string marker)
      {
        if (text == null)
          throw new ArgumentNullException(nameof (text));
        using (StringReader reader = new StringReader(text))
        {
          int lineNumber = 1;
          string line;
          while ((line = reader.ReadLine()) != null)
          {
            if (line.Trim() == marker)
              return new int?(lineNumber);
            ++lineNumber;
          }
        }
        return new int?();
      }

      /// <summary>
      /// Collects every matching line, 1-based, in the order the lines appear in the text.
      /// </summary>
      internal static List<int> GetExpressionLineList(string text, string marker)
      {
        List<int> lines = new List<int>();
        if (text == null)
          throw new ArgumentNullException(nameof (text));
        using (StringReader reader = new StringReader(text))
        {
          int lineNumber = 1;
          string line;
          while ((line = reader.ReadLine()) != null)
          {
            if (line.Trim() == marker)
              lines.Add(lineNumber);
            ++lineNumber;
          }
        }
        return lines;
      }
    }
  }
}
