/*
 * Compiles chart formula expressions into one generated code module and runs them by reflection.
 * GetCount registers a numbered function slot, ReplaceInternalExpression stores its expression and
 * marks the module stale, and Complete creates the CodeDom provider and recompiles every
 * registered function when needed. PerformEvaluate then invokes the static method for a key, and
 * until a compile succeeds it yields null.
 */
namespace GrapeCity.ActiveReports.Chart.Internal;

using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Reflection;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.CSharp;
using GrapeCity.ActiveReports.Chart;

internal class CodeCalcEngine : CalcEngine {
private const string moduleNamePrefix = "GraphFormulaCode";
private const string moduleTemplateVB = "\t\t\r\n\t\t\tOption Strict Off\r\n\t\t\tImports System.Math\r\n\t\t\tImports System.Collections\r\n\t\t\tPublic Module $moduleName$\r\n\t\t\t\t$functions$\r\n\t\t\tEnd Module\r\n\t\t";
/// <summary>
/// Each VB formula takes the provider list and a row index and returns a Double, matching the {
/// children, index } array CompositeDataSource evaluates with.
/// </summary>
private const string functionTemplateVB = "\r\n\t\t\tPublic Function $function$(internalProviders as ArrayList, i as Integer) As Double\r\n\t\t\t\t$function$ = $expression$\r\n\t\t\tEnd Function\r\n\t\t";
private const string moduleTemplateJScript = "\r\n\t\t\timport System.Math;\r\n\t\t\timport System.Collections;\r\n\t\t\tpublic class $moduleName$ {\r\n\t\t\t\t$functions$\r\n\t\t\t}\r\n\t\t";
private const string functionTemplateJScript = "\r\n\t\t\tstatic public function $function$(internalProviders: ArrayList, i: int): double {return ($expression$);}\r\n\t\t";
private System.CodeDom.Compiler.CodeDomProvider provider;
private System.CodeDom.Compiler.CompilerParameters parameters;
private System.CodeDom.Compiler.CompilerResults results;
/// <summary>
/// Last key handed out by GetCount; keys start at 1 and this engine never reuses one.
/// </summary>
private int lastKey;
/// <summary>
/// Static, so every compiled module gets a distinct type name even across engines.
/// </summary>
private static int engineGeneration;
/// <summary>
/// True when an expression changed or the last compile failed; Complete recompiles only while it is
/// set.
/// </summary>
private bool needsCompile;

	private sealed class CompiledFunction {
	public System.Reflection.MethodInfo method;
	public string functionName = "";
	public string expression = "";
	}
private System.Collections.Hashtable functionTable = new System.Collections.Hashtable();
private string moduleTemplate = "";
private string functionTemplate = "";
private GrapeCity.ActiveReports.Chart.CalcEngines language;
private System.Type providerType;

public CodeCalcEngine(GrapeCity.ActiveReports.Chart.CalcEngines engine) {
	this.Language = engine;
}

public GrapeCity.ActiveReports.Chart.CalcEngines Language {
	get {
		return this.language;
	}

	// Assigning the current language keeps the provider; any other value disposes it so
	// EnsureProvider builds one of the newly configured type.
	set {
		if (this.language == value) {
			return;
		}
		if (this.provider != null) {
			this.provider.Dispose();
			this.provider = null;
		}
		this.language = value;
		if (this.language == GrapeCity.ActiveReports.Chart.CalcEngines.VB) {
			this.Configure(typeof(Microsoft.VisualBasic.VBCodeProvider), ResourceStringTable.GetResourceString(22209), ResourceStringTable.GetResourceString(22116));
		}
		else {
			this.Configure((Type)null, "", "");
		}
	}
}

public void Configure(Type providerType, string moduleTemplate, string functionTemplate) {
	this.providerType = providerType;
	this.moduleTemplate = moduleTemplate;
	this.functionTemplate = functionTemplate;
}

private void EnsureProvider() {
	if (this.provider != null) {
		return;
	}
	this.provider = this.providerType.GetConstructor(System.Type.EmptyTypes).Invoke((object[])null) as System.CodeDom.Compiler.CodeDomProvider;
	this.parameters = new System.CodeDom.Compiler.CompilerParameters();
	this.parameters.GenerateExecutable = false;
	// Compiles in memory only under full trust; otherwise the assembly is written to the
	// OutputAssembly path.
	this.parameters.GenerateInMemory = System.AppDomain.CurrentDomain.IsFullyTrusted;
	this.parameters.OutputAssembly = ResourceStringTable.GetResourceString(22406);
	this.parameters.TreatWarningsAsErrors = false;
	this.parameters.ReferencedAssemblies.Add(typeof(GrapeCity.ActiveReports.Chart.SeriesCollection).Assembly.Location);
	this.parameters.ReferencedAssemblies.Add(ResourceStringTable.GetResourceString(22447));
}

private void Compile() {
	// Set before compiling so any failure below leaves the module stale and the next Complete
	// retries.
	this.needsCompile = true;
	++engineGeneration;
	string name = ResourceStringTable.GetResourceString(22458) + engineGeneration.ToString();
	StringBuilder functions = new StringBuilder();
	foreach (int key in this.functionTable.Keys) {
		CodeCalcEngine.CompiledFunction info = this.functionTable[key] as CodeCalcEngine.CompiledFunction;
		string function = this.functionTemplate.Replace(ResourceStringTable.GetResourceString(22342), info.functionName).Replace(ResourceStringTable.GetResourceString(22365), info.expression);
		functions.Append(ResourceStringTable.GetResourceString(22382)).Append(function);
		// Cleared so a failed compile cannot leave a key bound to a previous module's method.
		info.method = null;
	}
	string source = this.moduleTemplate.Replace(ResourceStringTable.GetResourceString(22380), name).Replace(ResourceStringTable.GetResourceString(22393), functions.ToString());
	try {
		ICodeCompiler cs = this.provider.CreateCompiler();
		this.results = cs.CompileAssemblyFromSource(this.parameters, source);
		if (this.results.Errors.Count == 0) {
			this.needsCompile = false;
			// The lookup ignores case and throws if the type is absent, which the catch turns into
			// a failed compile.
			Type formulaType = this.results.CompiledAssembly.GetType(name, true, true);
			foreach (int key in this.functionTable.Keys) {
				CodeCalcEngine.CompiledFunction info = this.functionTable[key] as CodeCalcEngine.CompiledFunction;
				info.method = formulaType.GetMethod(info.functionName);
			}
		}
	}
	catch (Exception) {
	}
}

public override void Complete() {
	this.EnsureProvider();
	if (this.needsCompile) {
		this.Compile();
	}
}

public override void Reset() {
	this.provider.Dispose();
	this.provider = null;
}

public override int GetCount() {
	// Pre-increment makes the first key 1, and the key is formatted in invariant culture for the
	// function name.
	int key = ++this.lastKey;
	CodeCalcEngine.CompiledFunction info = new CodeCalcEngine.CompiledFunction();
	info.functionName = ResourceStringTable.GetResourceString(21903) + key.ToString(System.Globalization.CultureInfo.InvariantCulture);
	this.functionTable[key] = info;
	return key;
}

public override void SetCount(int key) {
	// Dropping the entry makes PerformEvaluate return null for this key and leaves it out of the
	// next compile.
	this.functionTable.Remove(key);
}

public override void PerformEvaluate(int key, object[] args, out object result) {
	CodeCalcEngine.CompiledFunction info = this.functionTable[key] as CodeCalcEngine.CompiledFunction;
	// An unknown key or one awaiting compile yields null, as does any exception thrown by the
	// formula.
	if (info != null && info.method != null) {
		try {
			result = info.method.Invoke((object)null, args);
			return;
		}
		catch (Exception) {
			result = null;
		}
	}
	else {
		result = null;
	}
}

public override void ReplaceInternalExpression(int key, string exp) {
	(this.functionTable[key] as CodeCalcEngine.CompiledFunction).expression = exp;
	this.needsCompile = true;
}
}
