// Stand-in for the code-editor engine the designer's script and code editors are built on (the
// VelneNo syntax tree and parser base; not in the tree). Written from the designer's callers:
// a parser splits the text into lines and words and records the method declarations it finds,
// which is what the script editor's navigation reads. No full language parse.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace VelneNo.Syntax
{
	internal class TextRange : ITextRange
	{
		public TextRange() { }

		public TextRange(Point start, Point end)
		{
			StartPoint = start;
			EndPoint = end;
		}

		public Point StartPoint { get; set; }
		public Point EndPoint { get; set; }

		public Size Size
		{
			get { return new Size(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y); }
			set { EndPoint = new Point(StartPoint.X + value.Width, StartPoint.Y + value.Height); }
		}

		public bool IsEmpty => StartPoint == EndPoint;

		public object Clone() => new TextRange(StartPoint, EndPoint);
	}

	internal class SyntaxAttribute
	{
		public SyntaxAttribute(Point position, string name, object value)
		{
			Position = position;
			Name = name;
			Value = value;
		}

		public Point Position { get; set; }
		public string Name { get; set; }
		public object Value { get; set; }
	}

	internal interface ISyntaxNode
	{
		string Name { get; set; }
		int NodeType { get; set; }
		Point Position { get; set; }
		TextRange Range { get; }
		SyntaxNodeOptions Options { get; set; }
		bool HasErrors { get; }
		SyntaxError[] Errors { get; }
		bool HasChildren { get; }
		IList<ISyntaxNode> Childs { get; }
		bool HasAttributes { get; }
		IList<SyntaxAttribute> Attributes { get; }
		void AddAttribute(SyntaxAttribute attribute);
		void AddChild(ISyntaxNode node);
	}

	internal class SyntaxNode : ISyntaxNode
	{
		private readonly List<ISyntaxNode> _childs = new List<ISyntaxNode>();
		private readonly List<SyntaxAttribute> _attributes = new List<SyntaxAttribute>();

		public SyntaxNode(Point position, string text, int nodeType, SyntaxNodeOptions options)
		{
			Position = position;
			Name = text;
			NodeType = nodeType;
			Options = options;
			Range = new TextRange(position, position);
		}

		public string Name { get; set; }
		public int NodeType { get; set; }
		public Point Position { get; set; }
		public TextRange Range { get; }
		public SyntaxNodeOptions Options { get; set; }
		public bool HasErrors => false;
		public SyntaxError[] Errors => new SyntaxError[0];
		public bool HasChildren => _childs.Count > 0;
		public IList<ISyntaxNode> Childs => _childs;
		public bool HasAttributes => _attributes.Count > 0;
		public IList<SyntaxAttribute> Attributes => _attributes;
		public void AddAttribute(SyntaxAttribute attribute) => _attributes.Add(attribute);
		public void AddChild(ISyntaxNode node) => _childs.Add(node);
	}

	internal interface ISyntaxTree
	{
		ISyntaxNode Root { get; }
		ISyntaxNode Current { get; }
		void Push(ISyntaxNode node);
		ISyntaxNode Pop();
	}

	internal class SyntaxTree : ISyntaxTree
	{
		private readonly Stack<ISyntaxNode> _stack = new Stack<ISyntaxNode>();

		public SyntaxTree()
		{
			Root = new SyntaxNode(Point.Empty, string.Empty, 0, SyntaxNodeOptions.None);
		}

		public ISyntaxNode Root { get; }
		public ISyntaxNode Current => _stack.Count > 0 ? _stack.Peek() : Root;
		public void Push(ISyntaxNode node) => _stack.Push(node);
		public ISyntaxNode Pop() => _stack.Count > 0 ? _stack.Pop() : null;
		internal int Depth => _stack.Count;
	}

	internal interface ISyntaxParser
	{
		ISyntaxTree SyntaxTree { get; }
		void ReparseText();
	}

	/// <summary>
	/// The editor's text as a list of lines; Text joins them with CR LF.
	/// </summary>
	internal class TextStrings : List<string>, IStringList
	{
		public string Text
		{
			get { return string.Join("\r\n", this); }
			set
			{
				Clear();
				AddRange((value ?? string.Empty).Replace("\r\n", "\n").Split('\n'));
			}
		}

		public bool LoadFile(string file) => LoadFile(file, Encoding.UTF8);
		public bool LoadFile(string file, Encoding encoding) { Text = System.IO.File.ReadAllText(file, encoding); return true; }
		public bool LoadStream(System.IO.TextReader stream) { Text = stream.ReadToEnd(); return true; }
		public bool LoadStream(System.IO.Stream stream) => LoadStream(stream, Encoding.UTF8);
		public bool LoadStream(System.IO.Stream stream, Encoding encoding) => LoadStream(new System.IO.StreamReader(stream, encoding));
		public bool SaveFile(string file) => SaveFile(file, Encoding.UTF8);
		public bool SaveFile(string file, Encoding encoding) { System.IO.File.WriteAllText(file, Text, encoding); return true; }
		public bool SaveStream(System.IO.TextWriter stream) { stream.Write(Text); stream.Flush(); return true; }
		public bool SaveStream(System.IO.Stream stream) => SaveStream(stream, Encoding.UTF8);
		public bool SaveStream(System.IO.Stream stream, Encoding encoding) => SaveStream(new System.IO.StreamWriter(stream, encoding));
	}

	/// <summary>
	/// What the editor's code completion is asked for: the kind and the span of text it is for.
	/// </summary>
	internal class CodeCompletionArgs : EventArgs
	{
		public CodeCompletionType CompletionType { get; set; }
		public Point StartPosition { get; set; }
		public Point EndPosition { get; set; }
		public bool NeedReparse { get; set; }
	}
}
