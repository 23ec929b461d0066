/*
 * Converts report-related source in a Visual Studio project from old namespaces and type names to
 * new ones, working through the EnvDTE code model. ModifyCode walks a file's code elements with
 * ModifyCodeElement, which rewrites class and method text in place. The walk also collects imports
 * to drop, imports and aliases to add, and fields whose types change; ModifyCode then applies
 * those collections in that order. ConvertType maps a type name, first by fixed names, then by the
 * static namespace map checked against the given assemblies, then by plain text replacement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public sealed class CodeProcessor
	{
		public const string AR6_MAIN_NAMESPACE = "CalroRenamics.ActiveReports";
		public const string DDR_MAIN_NAMESPACE = "CalroRenamics.Reports";

		public const string ActiveReportName = "ActiveReport";
		public const string ActiveReportFullName = "CalroRenamics.ActiveReports.ActiveReport";
		public const string ActiveReport3FullName = "CalroRenamics.ActiveReports.ActiveReport3";
		public const string ActiveReport3Name = "ActiveReport3";
		public const string DOCUMENT = "CalroRenamics.ActiveReports.Document";
		public const string DocumentName = "Document";
		public const string REPLACE_AR = "GrapeCity.ActiveReports.SectionReport";
		public const string REPLACE_DOCUMENT = "GrapeCity.ActiveReports.Document.SectionDocument";

		/// <summary>
		/// Matches Print only as a whole word, so x.Print() matches but PrintDocument does not.
		/// </summary>
		private static readonly Regex _printRegex = new Regex(@"\b(Print)\b");

		public const string PRINT_NAMESPACE = "GrapeCity.ActiveReports";

		/// <summary>
		/// Both short and fully qualified spellings are listed because ConvertType and
		/// ModifyBaseClassNames compare whole strings exactly; any of the four becomes REPLACE_AR.
		/// </summary>
		public static readonly string[] ArClassNamesNeedConvert = { ActiveReportName, ActiveReportFullName, ActiveReport3FullName, ActiveReport3Name };
		public static readonly string[] Ar7ClassNamesNeedConvert = { "SectionReport", REPLACE_AR };
		/// <summary>
		/// Either spelling becomes REPLACE_DOCUMENT, by the same exact-match rule.
		/// </summary>
		public static readonly string[] DocumentClassNamesNeedConvert = { DOCUMENT, DocumentName };
		/// <summary>
		/// Maps an old namespace to its candidate new namespaces. Order matters: ConvertType
		/// returns the first candidate that holds the type, and an aliased import is pointed at the
		/// first entry.
		/// </summary>
		private static readonly IDictionary<string, IList<string>> _namespacesMap;

		private const string GLOBAL_ALIAS_CS = "global::";
		private const string GLOBAL_ALIAS_VB = "Global.";

		public const string AR6_SAMPLES = "CalroRenamics.ActiveReports.Samples";
		public const string REPLACE_AR6_SAMPLES = "GrapeCity.ActiveReports.Samples";

		/// <summary>
		/// Searched by ConvertType for the relocated type; when null or empty, ConvertType falls
		/// back to text replacement.
		/// </summary>
		private readonly HashSet<Assembly> _assemblies;
		/// <summary>
		/// When true, type references get the language's root prefix and changed field types may
		/// get generated Ar aliases.
		/// </summary>
		private readonly bool _withAliases;

		static CodeProcessor()
		{
			_namespacesMap = new Dictionary<string, IList<string>>();
			_namespacesMap.Add("CalroRenamics.ActiveReports.Chart", new string[] { "GrapeCity.ActiveReports.Chart" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Design.Toolbox", new string[] { "GrapeCity.ActiveReports.Design.Toolbox" });
			_namespacesMap.Add(DOCUMENT, new string[] { "GrapeCity.ActiveReports.Document", "GrapeCity.ActiveReports.Document.Section" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Document.Annotations", new string[] { "GrapeCity.ActiveReports.Document.Section.Annotations" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export", new string[] { "GrapeCity.ActiveReports.Export" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Html", new string[] { "GrapeCity.ActiveReports.Export.Html.Section", "GrapeCity.ActiveReports.Export.Html" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Pdf", new string[] { "GrapeCity.ActiveReports.Export.Pdf.Section" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Pdf.Signing", new string[] { "GrapeCity.ActiveReports.Export.Pdf.Section.Signing" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Rtf", new string[] { "GrapeCity.ActiveReports.Export.Word.Section" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Text", new string[] { "GrapeCity.ActiveReports.Export.Xml.Section" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Tiff", new string[] { "GrapeCity.ActiveReports.Export.Image.Tiff.Section" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Viewer", new string[] { "GrapeCity.ActiveReports.Viewer.Win" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Toolbar", new string[] { "GrapeCity.ActiveReports.Design.Toolbox" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Web", new string[] { "GrapeCity.ActiveReports.Web" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Web.Controls", new string[] { "GrapeCity.ActiveReports.Web.Controls" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Web.ExportOptions", new string[] { "GrapeCity.ActiveReports.Web.ExportOptions" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Web.Handlers", new string[] { "GrapeCity.ActiveReports.Web.Handlers" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Excel", new string[] { "GrapeCity.ActiveReports.Export.Excel.Section" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Export.Xls", new string[] { "GrapeCity.ActiveReports.Export.Excel.Section" });
			// The main old namespace fans out into four new namespaces, so an unaliased import of
			// it is replaced by four imports.
			_namespacesMap.Add(AR6_MAIN_NAMESPACE, new string[] { PRINT_NAMESPACE, "GrapeCity.ActiveReports.Controls", "GrapeCity.ActiveReports.SectionReportModel", "GrapeCity.ActiveReports.Document.Section" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.DataSources", new string[] { "GrapeCity.ActiveReports.Data" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Design", new string[] { "GrapeCity.ActiveReports.SectionReportModel.Design", "GrapeCity.ActiveReports.Design" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.GrapeCity.BarCode", new string[] { "GrapeCity.ActiveReports.SectionReportModel" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Options", new string[] { "GrapeCity.ActiveReports.BarCodes" });
			_namespacesMap.Add("CalroRenamics.ActiveReports.Interop", new string[] { "GrapeCity.ActiveReports.Interop" });
			_namespacesMap.Add(DDR_MAIN_NAMESPACE, new string[] { PRINT_NAMESPACE, "GrapeCity.ActiveReports.PageReportModel" });
			_namespacesMap.Add("CalroRenamics.Reports.Web", new string[] { "GrapeCity.ActiveReports.Web" });
			_namespacesMap.Add("GrapeCity.ActiveReports.Options", new string[] { "GrapeCity.ActiveReports.BarCodes" });
			_namespacesMap.Add("GrapeCity.ActiveReports.Extensibility.Printing", new string[] { "GrapeCity.ActiveReports.Printing" });
		}

		public CodeProcessor(HashSet<Assembly> assemblies, bool withAliases)
		{
			_assemblies = assemblies;
			_withAliases = withAliases;
		}

		/// <summary>
		/// Returns the list for an exact key, or null when the namespace is not mapped, since
		/// TryGetValue leaves the out value at its default.
		/// </summary>
		public static IList<string> MapNamespace(string namespaceName)
		{
			IList<string> mappedValue;
			_namespacesMap.TryGetValue(namespaceName, out mappedValue);
			return mappedValue;
		}

		/// <summary>
		/// Works on raw file text without the code model: it reads the whole file, applies the full
		/// or minimal script update chosen by the mode, and writes it back in the same encoding.
		/// </summary>
		public void ModifyCodeDummy(string filePath, Encoding encoding, ProcessingMode processingMode)
		{
			string content = File.ReadAllText(filePath, encoding);
			if (processingMode == ProcessingMode.FullUpdate)
			{
				content = ScriptUpdater.UpdateScript(content);
			}
			else
			{
				content = ScriptUpdater.MinTextualUpdate(content);
			}
			File.WriteAllText(filePath, content, encoding);
		}

		public void ModifyCode(ProjectItem projectItem, ProcessingMode processingMode)
		{
			ModifyCode(projectItem, true, processingMode);
		}

		/// <summary>
		/// With changeText true, source text is edited through edit points; with false, only
		/// code-model calls are used, e.g. Remove for old imports instead of blanking their text.
		/// Items without a FileCodeModel are left alone.
		/// </summary>
		public void ModifyCode(ProjectItem projectItem, bool changeText, ProcessingMode processingMode)
		{
			FileCodeModel fileCodeModel = projectItem.FileCodeModel;
			if (fileCodeModel == null)
			{
				return;
			}
			FileCodeModel2 modelToModify = fileCodeModel as FileCodeModel2;

			// Computed before any change, so an unsupported project language makes
			// GetAssemblyAlias throw while the file is still untouched.
			string assemblyAlias = _withAliases ? GetAssemblyAlias(projectItem) : string.Empty;
			var newImports = new HashSet<string>();
			var newAliases = new Dictionary<string, string>();
			var oldImports = new HashSet<CodeImport>();
			// Fields whose type changes, paired with their owning class; entries whose class stays
			// null are skipped below.
			var oldVariables = new Dictionary<CodeVariable2, CodeClass2>();

			// Collection pass: class text, method text and parameters are changed in place here,
			// but imports and field types are applied only after the whole walk.
			foreach (CodeElement codeElement in fileCodeModel.CodeElements)
			{
				ModifyCodeElement(codeElement, changeText, processingMode, assemblyAlias, newImports, newAliases, oldImports, oldVariables);
			}

			// Old imports go first, then plain imports, then aliased ones; an exception on one old
			// import is swallowed and the loop moves on.
			foreach (CodeImport codeImport in oldImports)
			{
				try
				{
					if (!changeText)
					{
						modelToModify.Remove(codeImport);
						continue;
					}

					EditPoint2 start = codeImport.StartPoint.CreateEditPoint() as EditPoint2;
					EditPoint2 end = codeImport.EndPoint.CreateEditPoint() as EditPoint2;
					start.ReplaceText(end, string.Empty, 0x8);
				}
				catch (Exception)
				{
				}
			}
			foreach (string newImport in newImports)
			{
				// Position 0 with an empty alias adds a plain import; since newImports is a set,
				// each namespace is added once.
				modelToModify.AddImport(newImport, 0, string.Empty);
			}
			foreach (KeyValuePair<string, string> keyValuePair in newAliases)
			{
				// The dictionary key is the alias and the value is the namespace it points to.
				modelToModify.AddImport(keyValuePair.Value, 0, keyValuePair.Key);
			}

			// Field names are collected so the generated alias can be stepped past any name
			// already used by a field.
			HashSet<string> namesOfVariables = new HashSet<string>();
			foreach (CodeVariable2 codeVariable in oldVariables.Keys)
			{
				namesOfVariables.Add(codeVariable.Name);
			}
			IDictionary<string, string> newAliasesForVariableTypes = new Dictionary<string, string>();
			foreach (CodeVariable2 codeVariable2 in oldVariables.Keys)
			{
				if (oldVariables[codeVariable2] != null)
				{
					string fullTypeName = codeVariable2.Type.AsString;
					string newFullTypeName = newFullTypeName = ConvertType(fullTypeName, processingMode);
					if (newFullTypeName != fullTypeName)
					{
						//look whether that type was created in alias import
						string alias = null;
						// If an alias collected from the imports already targets exactly the new
						// type name, the field is typed through that alias.
						foreach (KeyValuePair<string, string> keyValue in newAliases)
						{
							if (keyValue.Value == newFullTypeName)
							{
								alias = keyValue.Key;
								break;
							}
						}

						// add alias for ActiveReports namespaces to fix CS0104 and CS0111 errors
						if (_withAliases && string.IsNullOrEmpty(alias))
						{
							// One alias per old type name is made and then reused for every field
							// of that type.
							if (!newAliasesForVariableTypes.TryGetValue(fullTypeName, out alias))
							{
								// For a type A.B.Viewer the right part is Viewer, giving ArViewer;
								// if that is taken it becomes ArViewer2, then ArViewer3, with idx
								// counting up across all three checks.
								string rightPart = fullTypeName;
								int pos = fullTypeName.LastIndexOf('.');
								if (pos >= 0)
									rightPart = fullTypeName.Substring(pos + 1);

								alias = "Ar" + rightPart;
								int idx = 2;
								while (newAliasesForVariableTypes.Values.Contains(alias))
								{
									alias = "Ar" + rightPart + (idx++).ToString();
								}
								while (newAliases.ContainsKey(alias))
								{
									alias = "Ar" + rightPart + (idx++).ToString();
								}
								while (namesOfVariables.Contains(alias))
								{
									alias = "Ar" + rightPart + (idx++).ToString();
								}
								newAliasesForVariableTypes.Add(fullTypeName, alias);
								// The alias import targets the converted full type name, so the
								// field below can be typed by the alias alone.
								modelToModify.AddImport(newFullTypeName, 0, alias);
							}
						}

						// Without an alias, the type reference is the assembly alias prefix
						// followed by the new full name, e.g. global:: plus the name in C# when
						// aliases are on.
						codeVariable2.Type = projectItem.ContainingProject.CodeModel.CreateCodeTypeRef(
							string.IsNullOrEmpty(alias) ? assemblyAlias + newFullTypeName : alias);
					}
				}
			}
		}

		/// <summary>
		/// Returns the language's root-namespace prefix, global:: or Global., or an empty string
		/// when aliases are off; any other project language throws.
		/// </summary>
		public string GetAssemblyAlias(ProjectItem projectItem)
		{
			if (!_withAliases)
			{
				return string.Empty;
			}

			string alias;
			string codeLanguage = ProjectHelper.GetProjectLanguage(projectItem.ContainingProject);
			switch (codeLanguage)
			{
				case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
					alias = GLOBAL_ALIAS_CS;
					break;
				case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
					alias = GLOBAL_ALIAS_VB;
					break;
				default:
					throw new ApplicationException("Language currently not supported.");
			}
			return alias;
		}

		private void ModifyCodeElement(CodeElement codeElement, bool changeText, ProcessingMode processingMode, string assemblyAlias,
			HashSet<string> newImports, IDictionary<string, string> newAliases,
			HashSet<CodeImport> oldImports, IDictionary<CodeVariable2, CodeClass2> oldVariables)
		{
			// Only classes, fields, functions, imports and namespaces are handled; other element
			// kinds are skipped together with their children.
			switch (codeElement.Kind)
			{
				case vsCMElement.vsCMElementClass:
					CodeClass2 codeClass = codeElement as CodeClass2;
					if (changeText)
					{
						{
							EditPoint2 startPoint = codeClass.StartPoint.CreateEditPoint() as EditPoint2;
							EditPoint2 endPoint = codeClass.EndPoint.CreateEditPoint() as EditPoint2;
							string codeText;
							// The whole class text, members included, is read and rewritten in a
							// single replace.
							codeText = startPoint.GetText(endPoint);
							if (processingMode == ProcessingMode.FullUpdate)
							{
								codeText = ScriptUpdater.UpdateScript(codeText);
								startPoint.ReplaceText(endPoint, codeText, 0x8);

								// For a partial class, base names are changed on every part,
								// because any part may declare the base.
								if (codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass)
								{
									foreach (CodeElement element in codeClass.Parts)
									{
										ModifyBaseClassNames(element as CodeClass2, processingMode, assemblyAlias);
									}
								}
								else
								{
									ModifyBaseClassNames(codeClass, processingMode, assemblyAlias);
								}
							}
							else
							{
								codeText = ScriptUpdater.MinTextualUpdate(codeText);
								startPoint.ReplaceText(endPoint, codeText, 0x8);
							}
						}
					}
					// Each child gets its own dictionary so fields found directly in this class,
					// which come back with a null owner, are tagged with this class, while fields
					// from nested classes keep their nested owner.
					foreach (CodeElement codeElementChild in codeElement.Children)
					{
						Dictionary<CodeVariable2, CodeClass2> dictionary = new Dictionary<CodeVariable2, CodeClass2>();
						ModifyCodeElement(codeElementChild, changeText, processingMode, assemblyAlias, newImports, newAliases, oldImports, dictionary);
						foreach (KeyValuePair<CodeVariable2, CodeClass2> keyValuePair in dictionary)
						{
							if (keyValuePair.Value != null)
							{
								oldVariables.Add(keyValuePair.Key, keyValuePair.Value);
							}
							else
							{
								oldVariables.Add(keyValuePair.Key, codeClass);
							}
						}
					}
					break;
				case vsCMElement.vsCMElementVariable:
					CodeVariable2 codeVariable = codeElement as CodeVariable2;
					string fullTypeName = codeVariable.Type.AsString;
					string typeName = ConvertType(fullTypeName, processingMode);
					if (fullTypeName != typeName)
					{
						// Only records the field; its type is changed in ModifyCode once the
						// imports are settled.
						oldVariables.Add(codeVariable, null);
					}
					break;
				case vsCMElement.vsCMElementFunction:
					CodeFunction2 codeFunction = codeElement as CodeFunction2;
					// Changed parameters are collected first and replaced afterwards, so the
					// Parameters collection is not altered while it is enumerated.
					IDictionary<int, CodeParameter> dictionary1 = new Dictionary<int, CodeParameter>();
					int index = 0;
					foreach (var item in codeFunction.Parameters)
					{
						CodeParameter codeFunctionParameter = (item as CodeElement) as CodeParameter;
						string fullTypeName2 = codeFunctionParameter.Type.AsString;
						string typeName2 = ConvertType(fullTypeName2, processingMode);
						if (fullTypeName2 != typeName2)
						{
							dictionary1.Add(index, codeFunctionParameter);
						}
						++index;
					}
					foreach (KeyValuePair<int, CodeParameter> keyValuePair in dictionary1)
					{
						CodeParameter codeFunctionParameter = keyValuePair.Value;
						string fullTypeName2 = codeFunctionParameter.Type.AsString;
						string typeName2 = ConvertType(fullTypeName2, processingMode);
						string parameterName = codeFunctionParameter.Name;
						codeFunction.RemoveParameter(keyValuePair.Value);
						// The parameter is removed and added back under the same name with the
						// converted type, passing its recorded index as the position.
						codeFunction.AddParameter(parameterName, assemblyAlias + typeName2, keyValuePair.Key);
					}

					if (changeText)
					{
						EditPoint2 startPoint1 = codeFunction.StartPoint.CreateEditPoint() as EditPoint2;
						EditPoint2 endPoint1 = codeFunction.EndPoint.CreateEditPoint() as EditPoint2;
						// Read after the parameter edits, so the text already carries the new
						// parameter types.
						string scriptBody = startPoint1.GetText(endPoint1);
						scriptBody = ScriptUpdater.UpdateImplicitAssignments(scriptBody);
						// add using as we can't insert assembly name directly
						if (_printRegex.IsMatch(scriptBody) && codeElement.ProjectItem != null &&
							!WebProjectHelper.IsWebSiteProject(codeElement.ProjectItem.ContainingProject) &&
							!WebProjectHelper.IsWebApplicationProject(codeElement.ProjectItem.ContainingProject))
						{
							newImports.Add(PRINT_NAMESPACE);
						}
						startPoint1.ReplaceText(endPoint1, scriptBody, 0x8);
					}
					break;
				case vsCMElement.vsCMElementImportStmt:
					CodeImport codeImport = codeElement as CodeImport;
					string nspName = codeImport.Namespace;

					// Any import containing the samples namespace is handled by text substitution
					// before the map is consulted.
					if (nspName.Contains(AR6_SAMPLES))
					{
						oldImports.Add(codeImport);
						newImports.Add(nspName.Replace(AR6_SAMPLES, REPLACE_AR6_SAMPLES));
						break;
					}

					var alias = codeImport.Alias ?? string.Empty;
					// For an unaliased import in full mode, a mapped namespace is replaced by
					// every candidate. An unmapped one stops here, so the ConvertType fallback
					// below never sees it.
					if (processingMode == ProcessingMode.FullUpdate && string.IsNullOrEmpty(alias))
					{
						IList<string> mappedValue;
						if (_namespacesMap.TryGetValue(nspName, out mappedValue))
						{
							oldImports.Add(codeImport);
							for (int i = 0; i < mappedValue.Count; i++)
							{
								newImports.Add(mappedValue[i]);
							}
						}
					}
					else if (processingMode == ProcessingMode.FullUpdate && _namespacesMap.TryGetValue(nspName, out IList<string> mappedList))
					{
						oldImports.Add(codeImport);
						
						if(mappedList.Count == 1)
							newAliases[alias] = mappedList[0];
						else if(mappedList.Count > 1)
						{
							//Add new namespaces to the imports list without changing the namespace alias
							for (int i = 0; i < mappedList.Count; i++)
							{
								newImports.Add(mappedList[i]);
							}
							//Add new namespace to the aliases
							newAliases[alias] = mappedList[0];
						}
					}
					else
					{
						// In the other modes, or for an aliased import with no map entry, the
						// namespace goes through ConvertType and is replaced only if that changed
						// it, keeping its alias.
						string convertedType = ConvertType(nspName, processingMode);
						if (convertedType != nspName)
						{
							oldImports.Add(codeImport);
							if (string.IsNullOrEmpty(alias))
								newImports.Add(convertedType);
							else
								newAliases[alias] = convertedType;
						}
					}
					break;
				case vsCMElement.vsCMElementNamespace:
					CodeNamespace namespaceElement = codeElement as CodeNamespace;
					if (namespaceElement.Name.Contains(AR6_SAMPLES))
					{
						// Renaming a samples namespace also adds every namespace mapped from the
						// main old namespace as a plain import.
						namespaceElement.Name = namespaceElement.Name.Replace(AR6_SAMPLES, REPLACE_AR6_SAMPLES);
						foreach (string newImport in _namespacesMap[AR6_MAIN_NAMESPACE])
						{
							newImports.Add(newImport);
						}
					}
					foreach (CodeElement codeElementChild in codeElement.Children)
					{
						ModifyCodeElement(codeElementChild, changeText, processingMode, assemblyAlias, newImports, newAliases, oldImports, oldVariables);
					}
					break;
			}
		}

		/// <summary>
		/// Converts one type or namespace name in stages. Every path first applies the samples
		/// rename and the minimal text update, and TextOnlyNoConversion returns right after that.
		/// </summary>
		private string ConvertType(string type, ProcessingMode processingMode)
		{
			type = type.Replace(AR6_SAMPLES, REPLACE_AR6_SAMPLES);
			type = ScriptUpdater.MinTextualUpdate(type);

			if (processingMode == ProcessingMode.TextOnlyNoConversion)
				return type;

			// easier approach: check if type should be converted
			if (ArClassNamesNeedConvert.Contains(type))
			{
				return REPLACE_AR;
			}
			if (DocumentClassNamesNeedConvert.Contains(type))
			{
				return REPLACE_DOCUMENT;
			}
			int pos = type.LastIndexOf('.');
			// A name with no dot gives -1 and skips the map.
			if (pos > 0)
			{
				string ns = type.Substring(0, pos);
				IList<string> mappedValue;
				if (_namespacesMap.TryGetValue(ns, out mappedValue))
				{ // find name in assemblies. We assume that the type name wasn't changed
					// Without assemblies to inspect, the map is not used and text replacement
					// decides.
					if (_assemblies == null || _assemblies.Count == 0)
					{
						return ConvertTypeTextReplacement(type);
					}

					// For a name N.Foo whose N is a map key, each candidate C is tried as C.Foo in
					// every module of every assembly. The first match's FullName is returned; if
					// none match, the text replacement below applies.
					string cleanedName = type.Substring(pos + 1);
					// iterate through new alias names to find the type there
					foreach (string newAlias in mappedValue)
					{
						string fullName = newAlias + "." + cleanedName;
						Type reflectionType = null;
						foreach (Assembly assembly in _assemblies)
						{
							Module[] modules = assembly.GetModules();
							foreach (Module module in modules)
							{
								reflectionType = module.GetType(fullName);
								if (reflectionType != null)
									break;
							}
							if (reflectionType != null)
								break;
						}
						if (reflectionType != null)
						{
							return reflectionType.FullName;
						}
					}
				}
			}
			// just ordinary code with the type name CalroRenamics
			return ConvertTypeTextReplacement(type);
		}

		private string ConvertTypeTextReplacement(string type)
		{
			return ScriptUpdater.ReplaceCalroRenamicsNames(type);
		}

		/// <summary>
		/// Replaces at most one old report base and one old document base, each found by exact base
		/// name. The new base is prefixed with the assembly alias and added at position 0, and
		/// code-model exceptions are swallowed so the conversion continues.
		/// </summary>
		private void ModifyBaseClassNames(CodeClass2 codeClass, ProcessingMode processingMode, string assemblyAlias)
		{
			List<string> baseElementNames = codeClass.Bases.Cast<CodeElement>().Select(b => b.Name).ToList();

			Action<string[], string> ReplaceBaseElements = (namesNeedConvert, newBaseName) =>
			{
				// FirstOrDefault yields null when no listed name is a base, and the class is then
				// left unchanged.
				string found = namesNeedConvert.FirstOrDefault(baseElementNames.Contains);
				if (string.IsNullOrEmpty(found))
				{
					return;
				}
				try
				{
					codeClass.RemoveBase(found);
					codeClass.AddBase(assemblyAlias + newBaseName, 0);
				}
				catch (Exception)
				{
				}
			};

			// base classes are easier: just remove old and add new
			ReplaceBaseElements(ArClassNamesNeedConvert, REPLACE_AR);
			ReplaceBaseElements(DocumentClassNamesNeedConvert, REPLACE_DOCUMENT);
		}
	}
}
