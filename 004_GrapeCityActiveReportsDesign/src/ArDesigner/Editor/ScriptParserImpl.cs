/*
 * Keeps a script editor's code-completion parser in step with a section report. It registers the
 * report itself as "rpt", then builds C# stub source with one public field per named section and
 * control, parses it, and registers the resulting tree with the completion repository.
 * RefreshReportObjects first undoes the previous registration, so each call replaces what
 * completion sees rather than adding to it. The assembly and default namespaces are registered
 * once, on the first non-null report. ObjectNames lists the names from the latest refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Text;
using Microsoft.CSharp;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using VelneNo.Editor.TextSource;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	internal sealed class ScriptParserImpl
	{
		internal const string ScriptNamespace = "CalroRenamics.ActiveReports";
		internal const string ScriptClass = "ReportScript";

		private readonly NetSyntaxParser _parser;
		/// <summary>
		/// True until the first non-null report is refreshed; after that, the assembly and
		/// namespaces are not registered again.
		/// </summary>
		private bool _pendingRegisteringUsings;

		private readonly IList<string> _registeredObjects = new List<string>();
		private readonly IList<string> _objectNames = new List<string>();
		private readonly IList<ISyntaxTree> _registeredTrees = new List<ISyntaxTree>();

		#region Ctor/Dtor/Attributes
		public ScriptParserImpl(NetSyntaxParser parser)
		{
			if (parser == null)
				throw new ArgumentNullException("parser");

			_parser = parser;
			_pendingRegisteringUsings = true;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Clearing happens before the null check, so passing null removes all earlier
		/// registrations and leaves ObjectNames empty.
		/// </summary>
		public void RefreshReportObjects(SectionReport report)
		{
			foreach (var item in _registeredObjects)
				_parser.UnregisterObject(item);
			_registeredObjects.Clear();

			foreach (var tree in _registeredTrees)
				_parser.CompletionRepository.UnregisterSyntaxTree(tree);
			_registeredTrees.Clear();
			_objectNames.Clear();

			if (report == null) return;

			if (_pendingRegisteringUsings)
			{
				_parser.RegisterAssembly(typeof(SectionReport).Assembly);
				foreach (var ns in report.ScriptReferences.DefaultNamespaces)
					_parser.RegisterNamespace(ns);

				_pendingRegisteringUsings = false;
			}

			_parser.RegisterObject("rpt", report);
			_registeredObjects.Add("rpt");
			_objectNames.Add("rpt");

			var reportItems = GetReportObjects(report);
			var values = GenerateNamedItems(reportItems).ToString();
			// Cutting at the first "class" drops the generated "public" modifier, so the text
			// becomes a partial declaration of ReportScript.
			var pos = values.IndexOf("class");
			values = "partial " + values.Substring(pos);

			// A separate CsParser parses the stub wrapped in ScriptNamespace, so its tree can be
			// registered for completion on its own.
			var parser = new CsParser
			{
				Strings = new TextStrings
				{
					Text = string.Format("namespace {0} {{ {1} }}", ScriptNamespace, values)
				}
			};
			parser.ReparseText();
			var reportTree = parser.SyntaxTree;

			_registeredTrees.Add(reportTree);
			_parser.CompletionRepository.RegisterSyntaxTree(reportTree);

			foreach (var item in reportItems)
				_objectNames.Add(item.Key);

			// Reparsing the main parser makes it pick up the newly registered objects and tree.
			_parser.ReparseText();
		}

		public IEnumerable<string> ObjectNames
		{
			get { return _objectNames; }
		}

		#endregion

		#region Private methods
		/// <summary>
		/// Lazily walks the sections in order, each followed by its controls. Empty names and names
		/// already seen are skipped, so the first item with a name wins; for example, a control
		/// with a section's name is dropped.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, object>> GetReportObjects(SectionReport report)
		{
			if (report == null) throw new ArgumentNullException("report");

			var existed = new Dictionary<string, bool>();

			foreach (Section section in report.Sections)
			{
				if (!string.IsNullOrEmpty(section.Name) && !existed.ContainsKey(section.Name))
				{
					yield return new KeyValuePair<string, object>(section.Name, section);
					existed.Add(section.Name, true);
				}

				foreach (ARControl arcontrol in section.Controls)
				{
					if (!string.IsNullOrEmpty(arcontrol.Name)
					    && !existed.ContainsKey(arcontrol.Name))
					{
						yield return new KeyValuePair<string, object>(arcontrol.Name, arcontrol);
						existed.Add(arcontrol.Name, true);
					}
				}
			}
		}
		private static StringBuilder GenerateNamedItems(IEnumerable<KeyValuePair<string, object>> reportItems)
		{
			// Creates stub C# source code, declaring each named report item!
			var output = new StringBuilder();
			using (var writer = new StringWriter(output))
			{
				using (CodeDomProvider cs = new CSharpCodeProvider())
				{
					var generator = cs.CreateGenerator(writer);
					var csType = new CodeTypeDeclaration(ScriptClass)
					{
						Attributes = MemberAttributes.Public,
						IsClass = true
					};
					foreach (var item in reportItems)
					{
						// Each field takes the item's runtime type and name; names are already
						// unique, so the stub never declares a field twice.
						var csField = new CodeMemberField(item.Value.GetType(), item.Key)
						{
							Attributes = MemberAttributes.Public
						};

						csType.Members.Add(csField);
					}

					generator.GenerateCodeFromType(csType, writer, new CodeGeneratorOptions());
				}
			}
			return output;
		}
		#endregion
	}
}
