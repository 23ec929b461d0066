/*
 * Compiles formula expressions into methods and invokes them. Callers register a formula with
 * AddFormula, give it text with SetFormulaExpression, call Prepare to create the code provider and
 * compile every pending formula into one generated module, then call Evaluate and finally
 * Unprepare. A compile failure leaves the formulas without methods, and Evaluate then returns
 * null.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class FormulaEngine
	{
		public abstract void Prepare();
		public abstract void Unprepare();
		public abstract int AddFormula();
		public abstract void RemoveFormula(int formulaId);
		public abstract void Evaluate(int formulaId, object[] args, out object result);
		public abstract void SetFormulaExpression(int formulaId, string expression);
	}

	internal class CodeDomFormulaEngine : FormulaEngine
	{
		private const string moduleNamePrefix = "GraphFormulaCode";

		private CodeDomProvider codeProvider;
		private CompilerParameters compilerParameters;
		private CompilerResults compilerResults;
		private int lastFormulaId;
		private readonly Hashtable formulas = new Hashtable();
		private string moduleTemplate = string.Empty;
		private string functionTemplate = string.Empty;
		private const string moduleTemplateVB = @"
			Option Strict Off
			Imports System.Math
			Imports System.Collections
			Public Module $moduleName$
				$functions$
			End Module
		";

		private const string functionTemplateVB = @"
			Public Function $function$(internalProviders as ArrayList, i as Integer) As Double
				$function$ = $expression$
			End Function
		";

		private const string moduleTemplateJScript = @"
			import System.Math;
			import System.Collections;
			public class $moduleName$ {
				$functions$
			}
		";

		private const string functionTemplateJScript = @"
			static public function $function$(internalProviders: ArrayList, i: int): double {return ($expression$);}
		";

		/// <summary>
		/// Static and shared by all instances, so each compile uses a new module name such as
		/// GraphFormulaCode1, then GraphFormulaCode2, and never reuses a type name.
		/// </summary>
		private static int engineGeneration;
		private bool needsCompile;
		private CalcEngines engine;
		private Type providerType;

		public CodeDomFormulaEngine(CalcEngines engineType)
		{
			this.Engine = engineType;
		}

		public CalcEngines Engine
		{
			get
			{
				return engine;
			}
			set
			{
				// The provider is disposed only when the engine kind actually changes. VB gets the
				// VB provider and templates, and any other value clears them.
				if (engine != value)
				{
					if (codeProvider != null)
					{
						codeProvider.Dispose();
						codeProvider = null;
					}
					engine = value;
					if (engine == CalcEngines.VB)
					{
						SetCustomEngineProps(typeof(Microsoft.VisualBasic.VBCodeProvider), CodeDomFormulaEngine.moduleTemplateVB, CodeDomFormulaEngine.functionTemplateVB);
					}
					else
					{
						SetCustomEngineProps(null, string.Empty, string.Empty);
					}
				}
			}
		}

		public void SetCustomEngineProps(Type engineType, string customModuleTemplate, string customFunctionTemplate)
		{
			providerType = engineType;
			moduleTemplate = customModuleTemplate;
			functionTemplate = customFunctionTemplate;
		}

		private void CreateProvider()
		{
			// The provider type must have a public parameterless constructor.
			codeProvider = providerType.GetConstructor(Type.EmptyTypes).Invoke(null) as CodeDomProvider;
			compilerParameters = new CompilerParameters();
			compilerParameters.GenerateExecutable = false;
			// Compiles to memory only when the current domain is fully trusted.
			compilerParameters.GenerateInMemory = AppDomain.CurrentDomain.IsFullyTrusted;
			compilerParameters.OutputAssembly = "DDSharpGraph.dll";
			compilerParameters.TreatWarningsAsErrors = false;
			// References the chart assembly so generated code can use its types.
			compilerParameters.ReferencedAssemblies.Add(typeof(SeriesCollection).Assembly.Location);
			compilerParameters.ReferencedAssemblies.Add("System.dll");
		}

		/// <summary>
		/// The provider is created lazily, and compiling happens only when a formula expression
		/// changed since the last successful compile.
		/// </summary>
		public override void Prepare()
		{
			if (codeProvider == null)
			{
				this.CreateProvider();
			}
			if (needsCompile)
			{
				this.Compile();
			}
		}

		public override void Unprepare()
		{
			codeProvider.Dispose();
			codeProvider = null;
		}

		private void Compile()
		{
			needsCompile = true;
			engineGeneration++;
			string moduleName = CodeDomFormulaEngine.moduleNamePrefix + engineGeneration.ToString();
			StringBuilder stringBuilder = new StringBuilder();
			foreach (int formulaId in formulas.Keys)
			{
				var info = formulas[formulaId] as FormulaInfo;
				// Each formula becomes one function named formulaN whose body is the expression
				// text. Its old method is cleared, so a failed compile leaves no stale method
				// behind.
				string function = functionTemplate.Replace("$function$", info.functionName).Replace("$expression$", info.expression);
				stringBuilder.Append("\n").Append(function);
				info.formulaMethod = null;
			}
			string sourceCode = moduleTemplate.Replace("$moduleName$", moduleName).Replace("$functions$", stringBuilder.ToString());
			try
			{
				ICodeCompiler codeCompiler = codeProvider.CreateCompiler();
				compilerResults = codeCompiler.CompileAssemblyFromSource(compilerParameters, sourceCode);
				// needsCompile returns to false only on an error-free compile. On errors or
				// exceptions it stays true and every formulaMethod stays null.
				if (compilerResults.Errors.Count == 0)
				{
					needsCompile = false;
					Type type = compilerResults.CompiledAssembly.GetType(moduleName, true, true);
					foreach (int formulaId in formulas.Keys)
					{
						var info2 = formulas[formulaId] as FormulaInfo;
						info2.formulaMethod = type.GetMethod(info2.functionName);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public override int AddFormula()
		{
			int formulaId;
			FormulaInfo info;
			// Ids start at 1 and only increase, so a removed id is never handed out again.
			formulaId = ++lastFormulaId;
			info = new FormulaInfo();
			info.functionName = "formula" + formulaId.ToString(CultureInfo.InvariantCulture);
			formulas[formulaId] = info;
			return formulaId;
		}

		public override void RemoveFormula(int formulaId)
		{
			formulas.Remove(formulaId);
		}

		public override void Evaluate(int formulaId, object[] args, out object result)
		{
			// An unknown id or an uncompiled formula gives null, and so does any exception thrown
			// while invoking the method.
			var info = formulas[formulaId] as FormulaInfo;
			if (info == null || info.formulaMethod == null)
			{
				result = null;
			}
			else
			{
				try
				{
					result = info.formulaMethod.Invoke(null, args);
				}
				catch (Exception)
				{
					result = null;
				}
			}
		}

		/// <summary>
		/// Takes effect only after the next Prepare, which recompiles all formulas.
		/// </summary>
		public override void SetFormulaExpression(int formulaId, string expression)
		{
			var info = formulas[formulaId] as FormulaInfo;
			info.expression = expression;
			needsCompile = true;
		}
		private sealed class FormulaInfo
		{
			public MethodInfo formulaMethod;
			public string functionName = string.Empty;
			public string expression = string.Empty;
		}
	}
}
