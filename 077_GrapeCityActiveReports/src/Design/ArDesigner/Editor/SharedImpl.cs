/*
 * Feeds a report's objects into a NetSyntaxParser's code completion. Each refresh first drops
 * everything registered before. It then registers the report as "rpt" and generates C# source for
 * a partial class, with one public field for each uniquely named section and control. That source
 * is parsed into a syntax tree and registered. VbSnippetParser builds a ScriptParserImpl over
 * itself and parses its whole text as the body of one partial class, using the same namespace and
 * class names. Completion therefore treats the generated fields as members of the class being
 * edited.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;
using VelneNo.Syntax.Parsers;
using CodeDomProvider = System.CodeDom.Compiler.CodeDomProvider;
using ICodeGenerator = System.CodeDom.Compiler.ICodeGenerator;
using CodeGeneratorOptions = System.CodeDom.Compiler.CodeGeneratorOptions;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor {
    internal sealed class ScriptParserImpl
    {
        /// <summary>
        /// The generated source and the VbSnippetParser nodes both use these two names. If they
        /// differ, the registered tree and the parsed snippet stop describing the same partial
        /// class.
        /// </summary>
        internal const string ScriptNamespace = "CalroRenamics.ActiveReports";
        internal const string ScriptClass = "ReportScript";

        public ScriptParserImpl(NetSyntaxParser parser)
        {
            if(parser == null)
                throw new ArgumentNullException("parser");
            _parser = parser;
            _pendingRegisteringUsings = true;
        }
        /// <summary>
        /// Unregistering comes first so that repeated calls do not pile up objects and trees. A
        /// null report leaves everything cleared and registers nothing.
        /// </summary>
        public void RefreshReportObjects(SectionReport report)
        {
            //Always unregister our stuff
            foreach(var name in _registeredObjects)
            { _parser.UnregisterObject(name); }
            _registeredObjects.Clear();

            foreach(var tree in _registeredTrees)
            { _parser.CompletionRepository.UnregisterSyntaxTree(tree); }
            _registeredTrees.Clear();
            _objectNames.Clear();

            //Check if we need to refresh.
            if(report == null) { return; }

            // Runs once per instance, on the first non-null report. Later reports'
            // DefaultNamespaces are not registered.
            if(_pendingRegisteringUsings)
            {
                _parser.RegisterAssembly(typeof(SectionReport).Assembly);
                foreach(var name in report.ScriptReferences.DefaultNamespaces)
                { _parser.RegisterNamespace(name); }
                _pendingRegisteringUsings = false;
            }
            _parser.RegisterObject("rpt", report);
            _registeredObjects.Add("rpt");
            _objectNames.Add("rpt");

            //Register objects
            var objects = GetReportObjects(report);

            // For one section named Detail, the generated text is roughly "public class
            // ReportScript { public <runtime type of Detail> Detail; }". Cutting at the first
            // "class" and prefixing "partial" turns it into "partial class ReportScript { ... }".
            var csharpClass = GenerateNamedItems(objects).ToString();
            var classIndex = csharpClass.IndexOf("class");
            csharpClass = "partial " + csharpClass.Substring(classIndex);
            var synTree = new SyntaxDocument()
                          {
                              Strings = new TextSource {Text = string.Format("namespace {0} {{ {1} }}", ScriptNamespace, csharpClass)}
                          };
            synTree.ReparseText();
            ILexNodeStack syntaxTree = synTree.SyntaxTree;
            _registeredTrees.Add(syntaxTree);
            _parser.CompletionRepository.RegisterSyntaxTree(syntaxTree);

            // Enumerates the iterator a second time, so GetReportObjects walks the report again.
            // ObjectNames ends up holding "rpt" and then each unique name in report order.
            foreach(var item in objects)
            { _objectNames.Add(item.Key); }
            // Reparses the parser's own text so that completion picks up the newly registered tree
            // and objects.
            _parser.ReparseText();
        }
        public IEnumerable<string> ObjectNames {get {return _objectNames;}}

        /// <summary>
        /// An iterator, so the null check only fires when enumeration starts. Sections and controls
        /// share one set of names, and the first holder of a name wins. A section comes before its
        /// own controls. For example, a section and a control both named Detail yield only the
        /// section. Empty names are skipped.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, object>> GetReportObjects(SectionReport report)
        {
            if(report == null)
                throw new ArgumentNullException("report");
            var names = new Dictionary<string, bool>();
            foreach(Section section in report.Sections)
            {
                if(!string.IsNullOrEmpty(section.Name) && !names.ContainsKey(section.Name))
                {
                    yield return new KeyValuePair<string, object>(section.Name, section);
                    names.Add(section.Name, true);
                }
                foreach(ARControl control in section.Controls)
                {
                    if(!string.IsNullOrEmpty(control.Name) && !names.ContainsKey(control.Name))
                    {
                        yield return new KeyValuePair<string, object>(control.Name, control);
                        names.Add(control.Name, true);
                    }
                }
            }
        }
        private static StringBuilder GenerateNamedItems(IEnumerable<KeyValuePair<string, object>> list)
        {
            var sb = new StringBuilder();
            using(var w = new StringWriter(sb))
            {
                using(var prov = new Microsoft.CSharp.CSharpCodeProvider())
                {
                    var generator = prov.CreateGenerator(w);
#pragma warning disable 618
                    var declaration = new CodeTypeDeclaration(ScriptClass) { Attributes = MemberAttributes.Public, IsClass = true };
                    foreach(var item in list)
                    {
                        // The field is typed with the object's runtime type rather than a declared
                        // type.
                        var field = new CodeMemberField(item.Value.GetType(), item.Key)
                                    {Attributes = MemberAttributes.Public};
                        declaration.Members.Add(field);
                    }
                    generator.GenerateCodeFromType(declaration, w, new CodeGeneratorOptions());
#pragma warning restore 618
                }
            }
            return sb;
        }

        #region Private
        private readonly NetSyntaxParser _parser;
        private bool _pendingRegisteringUsings;
        /// <summary>
        /// Holds only what must be unregistered with UnregisterObject on the next refresh.
        /// _objectNames is the list exposed to callers.
        /// </summary>
        private readonly IList<string> _registeredObjects = new List<string>();
        private readonly IList<string> _objectNames = new List<string>();
        private readonly IList<ILexNodeStack> _registeredTrees = new List<ILexNodeStack>();
        #endregion
    }
    internal sealed class VbSnippetParser : SyntaxParserBase, IReportScriptParser
    {
        #region contructors

        public VbSnippetParser()
        {
            // Passing this satisfies the non-null parser check, and any refresh then registers
            // into this same parser.
            _scriptStuff = new ScriptParserImpl(this);
        }

        #endregion

        #region ParseSnippets

        /// <summary>
        /// The root becomes a Document starting at the origin and ending at prevPosition.
        /// ClearStack and FixupRegions still run when the class body fails to parse, and any one
        /// failure makes the result false.
        /// </summary>
        protected override bool ParseUnit()
        {
            var root = SyntaxTree.Root;
            root.NodeType = (int) NetNodeType.Document;
            root.Position = Point.Empty;
            var b = ParseEmptyClass();
            SyntaxTree.Root.Range.EndPoint = prevPosition;

            if(!ClearStack())
                b = false;
            if(!FixupRegions(SyntaxTree.Current))
                b = false;

            return b;
        }

        /// <summary>
        /// Builds a namespace node and a partial class node at the current token, both flagged for
        /// code completion, then parses the text as that class's body. The Pop calls sit in finally
        /// blocks so the tree stack stays balanced if ParseClassBody throws.
        /// </summary>
        private bool ParseEmptyClass()
        {
            var retVal = true;
            SyntaxNode parent = new TokenSyntaxNode(TokenPosition, TokenString, (int) NetNodeType.Namespace,
                                          SyntaxNodeOptions.BackIndentation);
            parent.Name = ScriptParserImpl.ScriptNamespace;
            parent.Options |= SyntaxNodeOptions.CodeCompletion;
            SyntaxNode child = new TokenSyntaxNode(TokenPosition, TokenString, (int) NetNodeType.Class,
                                         SyntaxNodeOptions.BackIndentation);
            child.Name = ScriptParserImpl.ScriptClass;
            child.Options |= SyntaxNodeOptions.CodeCompletion;
            child.AddAttribute(new NamedPositionItem(TokenPosition, NetNodeType.Modifier.ToString(), "partial"));
            AddNode(parent);
            SyntaxTree.Push(parent);
            try
            {
                AddNode(child);
                SyntaxTree.Push(child);
                try
                {
                    if (!ParseClassBody()) { retVal = false; }
                }
                finally
                {
                    SyntaxTree.Pop();
                }
                // The end point is placed on the row after the last token, so the class range and
                // the namespace range below take in the final row.
                child.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
            }
            finally
            {
                SyntaxTree.Pop();
            }
            parent.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
            return retVal;
        }
        #endregion

        #region Private implementation 

        private readonly ScriptParserImpl _scriptStuff;
        private const string EmptyClass = "EmptyClass";
        #endregion

        #region IReportScriptParser Members
        public void RefreshReportObjects(SectionReport report)
        {
            _scriptStuff.RefreshReportObjects(report);
        }

        public IEnumerable<string> ObjectNames { get { return _scriptStuff.ObjectNames; } }

        #endregion
        public override ICodeSnippetFinder CodeSnippets => null;
    }
}
