/*
 * Supplies code completion data for report scripts. ScriptParserImpl registers the report under
 * the name rpt, plus each uniquely named section and control. It does this by generating a partial
 * class declaration whose public fields carry those names and runtime types, then registering that
 * declaration's syntax tree with the parser's completion repository. VbSnippetParser wraps
 * whatever it parses in a namespace node and a partial class node with the same names, so the
 * parsed script and the generated fields meet in one class. Each refresh undoes the previous
 * registrations before adding new ones.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Microsoft.CSharp;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using SyntaxNode = GrapeCity.ActiveReports.Design.Win.Internal.SyntaxNode;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	internal sealed class ScriptParserImpl
	{
		internal const string ScriptNamespace = "CalroRenamics.ActiveReports";

		internal const string ScriptClass = "ReportScript";

		private readonly NetSyntaxParser _parser;
		/// <summary>
		/// True until the first refresh with a non-null report registers the report assembly and
		/// default namespaces; later refreshes skip that step, even for another report.
		/// </summary>
		private bool _pendingRegisteringUsings;
		private readonly IList<string> _registeredObjects = new List<string>();
		private readonly IList<string> _objectNames = new List<string>();
		private readonly IList<ParseTree> _registeredTrees = new List<ParseTree>();

		public ScriptParserImpl(NetSyntaxParser parser)
		{
			if (parser == null)
				throw new ArgumentNullException("parser");
			_parser = parser;
			_pendingRegisteringUsings = true;
		}

		public void RefreshReportObjects(SectionReport report)
		{
			// unregister old objects
			foreach (var item in _registeredObjects)
				_parser.UnregisterObject(item);
			_registeredObjects.Clear();
			foreach (var tree in _registeredTrees)
				_parser.CompletionRepository.UnregisterSyntaxTree(tree);
			_registeredTrees.Clear();
			_objectNames.Clear();
			// A null report leaves every earlier registration removed and ObjectNames empty.
			if (report == null)
				return;

			// register new
			if (_pendingRegisteringUsings)
			{
				_parser.RegisterAssembly(typeof(SectionReport).Assembly);
				foreach (var item in report.ScriptReferences.DefaultNamespaces)
					_parser.RegisterNamespace(item);
				_pendingRegisteringUsings = false;
			}
			_parser.RegisterObject("rpt", report);
			_registeredObjects.Add("rpt");
			_objectNames.Add("rpt");
			var items =
				GetReportObjects(report);
			var text = GenerateNamedItems(items).ToString();
			// Keeps the generated text from the class keyword on, which drops the public modifier,
			// then marks it partial and wraps it in the script namespace; for example, public
			// class ReportScript { public Label Label1; } becomes namespace ScriptNamespace {
			// partial class ReportScript { public Label Label1; } }.
			var idx = text.IndexOf("class");
			text = "partial " + text.Substring(idx);
			text = string.Format("namespace {0} {{ {1} }}", ScriptNamespace, text);
			var userDefinedObjects = new SourceDocument { Strings = new SourceText { Text = text } };
			userDefinedObjects.ReparseText();
			var tree2 = userDefinedObjects.SyntaxTree;
			_registeredTrees.Add(tree2);
			_parser.CompletionRepository.RegisterSyntaxTree(tree2);
			foreach (var item in items)
			{
				_objectNames.Add(item.Key);
			}
			// Reparses the current script text once the registrations have changed.
			_parser.ReparseText();
		}

		public IEnumerable<string> ObjectNames { get { return _objectNames; } }

		private static IEnumerable<KeyValuePair<string, object>> GetReportObjects(SectionReport report)
		{
			if (report == null)
				throw new ArgumentNullException("report");
			// Tracks names already yielded: the first object with a given name wins, a section
			// comes before its own controls, and null or empty names are skipped.
			var items = new Dictionary<string, bool>();
			foreach (Section section in report.Sections)
			{
				if (!string.IsNullOrEmpty(section.Name) && !items.ContainsKey(section.Name))
				{
					yield return new KeyValuePair<string, object>(section.Name, section);
					items.Add(section.Name, true);
				}
				foreach (ARControl c in section.Controls)
				{
					if (!string.IsNullOrEmpty(c.Name) && !items.ContainsKey(c.Name))
					{
						yield return new KeyValuePair<string, object>(c.Name, c);
						items.Add(c.Name, true);
					}
				}
			}
		}

		private static StringBuilder GenerateNamedItems(IEnumerable<KeyValuePair<string, object>> items)
		{
			StringBuilder code = new StringBuilder();
			using (StringWriter w = new StringWriter(code))
			using (var provider = new CSharpCodeProvider())
			{
				var gen = provider.CreateGenerator(w);
				var cl = new CodeTypeDeclaration(ScriptClass);
				cl.Attributes = MemberAttributes.Public;
				cl.IsClass = true;

				foreach (var kvp in items)
				{
					// The field takes the object's runtime type, so completion offers the members
					// of the concrete section or control class rather than a base type.
					var field = new CodeMemberField(kvp.Value.GetType(), kvp.Key);
					field.Attributes = MemberAttributes.Public;
					cl.Members.Add(field);
				}
				gen.GenerateCodeFromType(cl, w, new CodeGeneratorOptions());
			}
			return code;
		}
	}

	internal sealed class VbSnippetParser : SyntaxParserBase2, IReportScriptParser
	{
		private readonly ScriptParserImpl _scriptStuff;
		private const string EmptyClass = "EmptyClass";
		private const int CompilationUnitNodeType = 1;
		private const int NamespaceNodeType = 7;
		private const int TypeNodeType = 8;

		public VbSnippetParser()
		{
			_scriptStuff = new ScriptParserImpl(this);
		}

		protected override bool ParseUnit()
		{
			var root = SyntaxTree.Root;
			root.NodeType = CompilationUnitNodeType;
			root.Position = Point.Empty;
			// ParseEmptyClass, ClearStack and FixupRegions each report success as true; the result
			// stays true only when all three do.
			var hasErrors = ParseEmptyClass();
			SyntaxTree.Root.Range.EndPoint = prevPosition;
			if (!ClearStack())
				hasErrors = false;
			if (!FixupRegions(SyntaxTree.Current))
				hasErrors = false;
			return hasErrors;
		}

		private bool ParseEmptyClass()
		{
			bool hasErrors = true;
			var ns = new SyntaxNode(this.TokenPosition, this.TokenString, NamespaceNodeType, SyntaxNodeOptions.BackIndentation);
			ns.Name = ScriptParserImpl.ScriptNamespace;
			ns.Options |= SyntaxNodeOptions.CodeCompletion;

			var cl = new SyntaxNode(this.TokenPosition, this.TokenString, TypeNodeType, SyntaxNodeOptions.BackIndentation);
			cl.Name = ScriptParserImpl.ScriptClass;
			cl.Options |= SyntaxNodeOptions.CodeCompletion;
			cl.AddAttribute(new ModifierAttribute(this.TokenPosition, VelneNo.Syntax.CodeCompletion.NetNodeType.Modifier.ToString(), "partial"));
			AddNode(ns);
			// Pushing the namespace and then the class makes the nodes added by ParseClassBody
			// children of the class; the finally blocks pop both even if parsing throws, which
			// keeps the tree stack balanced.
			SyntaxTree.Push(ns);
			try
			{
				AddNode(cl);
				SyntaxTree.Push(cl);
				try
				{
					if (!ParseClassBody())
						hasErrors = false;
				}
				finally
				{
					SyntaxTree.Pop();
				}
				// Each end point is set one line below the token position reached after the class
				// body.
				cl.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
			}
			finally
			{
				SyntaxTree.Pop();
			}
			ns.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
			return hasErrors;
		}

		public void RefreshReportObjects(SectionReport report)
		{
			_scriptStuff.RefreshReportObjects(report);
		}

		public IEnumerable<string> ObjectNames { get { return _scriptStuff.ObjectNames; ; } }

		public override CodeSnippetList CodeSnippets
		{
			// No code snippets are offered by this parser.
			get { return null; }
		}
	}
}
