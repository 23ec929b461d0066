// Stand-in for the code-editor engine the designer's script and code editors are built on (the
// VelneNo parsers; not in the tree). Written from the designer's callers: the parser reads the
// editor's lines, records each method declaration as a node (type 17, the type the script editor
// looks for) with its name's start and end, and keeps the names registered for completion.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using VelneNo.Common;
using VelneNo.Syntax.CodeCompletion;
using VelneNo.Syntax.Lexer;

namespace VelneNo.Syntax
{
	internal class SyntaxParser : ILexer, ISyntaxParser
	{
		/// <summary>The node type of a method declaration, as the script editor reads it.</summary>
		internal const int MethodNodeType = NetNodeType.Method;

		private int _updateCount;
		private readonly List<INotificationHandler> _notifiers = new List<INotificationHandler>();
		private ICodeCompletionRepository _repository;
		private IStringList _strings = new TextStrings();
		private SyntaxTree _tree = new SyntaxTree();
		private Point _tokenPosition;
		protected Point prevPosition;

		public event EventHandler TextReparsed;
		public event LexParseHandler Parse;

		public SyntaxOptions Options { get; set; }

		public IStringList Strings
		{
			get { return _strings; }
			set { _strings = value ?? new TextStrings(); }
		}

		public ISyntaxTree SyntaxTree => _tree;

		public ICodeCompletionRepository CompletionRepository => _repository ??= CreateRepository();

		public virtual ICodeCompletionRepository CreateRepository() => new CodeCompletionRepository();

		public virtual ICodeSnippetsProvider CodeSnippets => null;

		protected Point TokenPosition => _tokenPosition;

		protected string TokenString => string.Empty;

		/// <summary>Parses the whole text again and tells the listeners.</summary>
		public void ReparseText()
		{
			_tree = new SyntaxTree();
			_tokenPosition = Point.Empty;
			prevPosition = Point.Empty;
			ParseUnit();
			TextReparsed?.Invoke(this, EventArgs.Empty);
		}

		protected virtual bool ParseUnit()
		{
			bool result = ParseClassBody();
			SyntaxTree.Root.Range.EndPoint = prevPosition;
			return ClearStack() && result;
		}

		/// <summary>
		/// Reads the lines from the current one to the end and adds a node under the current one
		/// for each method declaration.
		/// </summary>
		protected virtual bool ParseClassBody()
		{
			for (int line = _tokenPosition.Y; line < _strings.Count; line++)
			{
				string text = _strings[line] ?? string.Empty;
				ISyntaxNode method = ParseMethodDeclaration(text, line);
				if (method != null)
					AddNode(method);
				prevPosition = new Point(text.Length, line);
			}
			_tokenPosition = prevPosition;
			return true;
		}

		/// <summary>A method node for this line, or null when the line declares none.</summary>
		protected virtual ISyntaxNode ParseMethodDeclaration(string text, int line) => null;

		protected void AddNode(ISyntaxNode node)
		{
			SyntaxTree.Current.AddChild(node);
		}

		protected bool ClearStack()
		{
			while (_tree.Depth > 0)
				_tree.Pop();
			return true;
		}

		protected bool FixupRegions(ISyntaxNode node) => node != null;

		#region ILexer
		public int ParseText(int line, int wordNumber, string text, ref short[] states)
		{
			Parse?.Invoke(this, EventArgs.Empty);
			return DefaultState;
		}

		public int ParseText(int line, int wordNumber, string text, ref int newLine, ref int newWordNumber, ref int newWordLen)
		{
			newLine = line;
			newWordNumber = wordNumber;
			newWordLen = text?.Length ?? 0;
			return DefaultState;
		}

		public string RemovePlainText(string text, short[] states) => text;

		public void ResetDefaultState() => DefaultState = 0;

		public int DefaultState { get; set; }

		public ILexScheme Scheme { get; set; }

		public ISerializationInfo SerializationInfo { get; set; }

		public void AddNotifier(INotificationHandler notifier) => _notifiers.Add(notifier);

		public void RemoveNotifier(INotificationHandler notifier) => _notifiers.Remove(notifier);

		public void Notify()
		{
			if (_updateCount == 0)
				foreach (var n in _notifiers.ToArray())
					n.Notification(this, EventArgs.Empty);
		}

		public int BeginUpdate() => ++_updateCount;

		public int EndUpdate()
		{
			if (_updateCount > 0 && --_updateCount == 0)
				Update();
			return _updateCount;
		}

		public int DisableUpdate() => ++_updateCount;

		public int EnableUpdate() => _updateCount > 0 ? --_updateCount : 0;

		/// <summary>Reparses the text (the editor calls it after its text is set).</summary>
		public void Update()
		{
			ReparseText();
			Notify();
		}

		public int UpdateCount => _updateCount;
		#endregion
	}

	internal delegate void LexParseHandler(object sender, EventArgs e);
}

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// A .NET language parser: keeps the assemblies, namespaces and named objects that code
	/// completion offers.
	/// </summary>
	internal class NetSyntaxParser : SyntaxParser
	{
		private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

		public IDictionary<string, object> RegisteredObjects => _objects;

		public void RegisterObject(string name, object value) => _objects[name] = value;

		public void UnregisterObject(string name) => _objects.Remove(name);

		public void RegisterAssembly(Assembly assembly) => (CompletionRepository as IReflectionRepository)?.RegisterAssembly(assembly);

		public void RegisterNamespace(string name) => (CompletionRepository as IReflectionRepository)?.RegisterNamespace(name);

		/// <summary>The method node for a declaration matched by the language's pattern.</summary>
		protected ISyntaxNode MethodNode(Match match, int line, int nameGroup, params string[] attributeNames)
		{
			Group name = match.Groups[nameGroup];
			var node = new SyntaxNode(new Point(match.Index, line), name.Value, MethodNodeType, SyntaxNodeOptions.None);
			foreach (string attributeName in attributeNames)
			{
				if (attributeName == "NameStart")
					node.AddAttribute(new SyntaxAttribute(new Point(name.Index, line), attributeName, name.Value));
				else if (attributeName == "NameEnd")
					node.AddAttribute(new SyntaxAttribute(new Point(name.Index + name.Length, line), attributeName, name.Value));
				else
					node.AddAttribute(new SyntaxAttribute(new Point(match.Index, line), attributeName, null));
			}
			node.Range.EndPoint = new Point(match.Index + match.Length, line);
			return node;
		}
	}

	/// <summary>C#: a line "[modifiers] Type Name(" declares a method.</summary>
	internal class CsParser : NetSyntaxParser
	{
		private static readonly Regex Declaration = new Regex(
			@"^\s*((?:(?:public|private|protected|internal|static|virtual|override|async|new|sealed|abstract|extern|unsafe)\s+)*)([\w.<>\[\],]+)\s+(\w+)\s*\(",
			RegexOptions.Compiled);

		private static readonly HashSet<string> Statements = new HashSet<string> { "return", "new", "else", "throw", "await", "case", "goto", "using", "yield" };

		protected override ISyntaxNode ParseMethodDeclaration(string text, int line)
		{
			Match m = Declaration.Match(text);
			if (!m.Success || Statements.Contains(m.Groups[2].Value))
				return null;
			// The name's start and end are attributes 3 and 4, as the script editor reads them.
			return MethodNode(m, line, 3, "Modifiers", "ReturnType", "Kind", "NameStart", "NameEnd");
		}
	}

	/// <summary>Visual Basic: a line "[modifiers] Sub|Function Name" declares a method.</summary>
	internal class VbParser : NetSyntaxParser
	{
		private static readonly Regex Declaration = new Regex(
			@"^\s*(?:(?:Public|Private|Protected|Friend|Shared|Overrides|Overridable|Overloads|Shadows|Async)\s+)*(Sub|Function)\s+(\w+)",
			RegexOptions.Compiled | RegexOptions.IgnoreCase);

		protected override ISyntaxNode ParseMethodDeclaration(string text, int line)
		{
			Match m = Declaration.Match(text);
			// The name's start and end are attributes 1 and 2, as the script editor reads them.
			return m.Success ? MethodNode(m, line, 2, "Kind", "NameStart", "NameEnd") : null;
		}
	}
}

namespace VelneNo.Syntax.CodeCompletion
{
	/// <summary>
	/// The node types the designer's parsers give their nodes; a node's NodeType is an int, so these
	/// are int constants (the snippet parsers name the unit 1, the namespace 7 and the class 8; the
	/// script editor looks for methods as 17).
	/// </summary>
	internal static class NetNodeType
	{
		public const int None = 0;
		public const int CompilationUnit = 1;
		public const int Document = 1;
		public const int Namespace = 7;
		public const int Class = 8;
		public const int Type = 8;
		public const int ClassDecl = 8;
		public const int TypeDeclaration = 8;
		public const int Modifier = 9;
		public const int Method = 17;
	}

	internal interface ICodeSnippetsProvider
	{
	}

	internal interface ICodeCompletionRepository
	{
		void RegisterSyntaxTree(ISyntaxTree tree);
		void UnregisterSyntaxTree(ISyntaxTree tree);
	}

	internal interface IReflectionRepository
	{
		void RegisterAssembly(Assembly assembly);
		void UnregisterAssembly(string name, bool withReferences);
		void RegisterNamespace(string name);
	}

	/// <summary>What code completion may offer: the registered trees, assemblies and namespaces.</summary>
	internal class CodeCompletionRepository : ICodeCompletionRepository, IReflectionRepository
	{
		public List<ISyntaxTree> Trees { get; } = new List<ISyntaxTree>();
		public List<Assembly> Assemblies { get; } = new List<Assembly>();
		public List<string> Namespaces { get; } = new List<string>();

		public void RegisterSyntaxTree(ISyntaxTree tree) => Trees.Add(tree);
		public void UnregisterSyntaxTree(ISyntaxTree tree) => Trees.Remove(tree);

		public void RegisterAssembly(Assembly assembly)
		{
			if (assembly != null && !Assemblies.Contains(assembly))
				Assemblies.Add(assembly);
		}

		public void UnregisterAssembly(string name, bool withReferences) =>
			Assemblies.RemoveAll(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));

		public void RegisterNamespace(string name)
		{
			if (!string.IsNullOrEmpty(name) && !Namespaces.Contains(name))
				Namespaces.Add(name);
		}
	}
}
