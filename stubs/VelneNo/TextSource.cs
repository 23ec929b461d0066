// Stand-in for the code-editor engine the designer's script and code editors are built on (the
// VelneNo text source: the text an editor shows, its caret position and undo; not in the tree).
// Written from the designer's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.Syntax.Lexer;

namespace VelneNo.Editor.TextSource
{
	[Flags]
	internal enum NotifyState
	{
		None = 0, Edit = 0x01, PositionChanged = 0x02, SyntaxChanged = 0x04, ModifiedChanged = 0x08
	}

	/// <summary>
	/// The text of an editor as lines. Each change keeps the text before it, so Undo and Redo step
	/// back and forth (UndoLimit above zero bounds how many are kept).
	/// </summary>
	internal class TextSource : Component
	{
		private readonly TextStrings _lines = new TextStrings { string.Empty };
		private readonly List<string> _undo = new List<string>();
		private readonly List<string> _redo = new List<string>();
		private bool _modified;
		private ILexer _lexer;

		public TextSource() { }

		public TextSource(IContainer container) : this()
		{
			container?.Add(this);
		}

		public event EventHandler TextChanged;
		public event EventHandler ModifiedChanged;

		public string Text
		{
			get { return _lines.Text; }
			set { SetText(value, true); }
		}

		public IList<string> Lines => _lines;

		public string[] Strings
		{
			get { return _lines.ToArray(); }
			set { Text = string.Join(LineTerminator, value ?? new string[0]); }
		}

		public string LineTerminator { get; set; } = "\r\n";

		/// <summary>The caret: X the column, Y the line.</summary>
		public Point Position { get; set; }

		public bool ReadOnly { get; set; }
		public int UndoLimit { get; set; }
		public NotifyState State { get; set; }
		public BracesOptions BracesOptions { get; set; }
		public SyntaxEdit ActiveEdit { get; set; }

		public bool Modified
		{
			get { return _modified; }
			set
			{
				if (_modified == value)
					return;
				_modified = value;
				ModifiedChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>The parser that reads this text; it gets the lines and reparses on each change.</summary>
		public ILexer Lexer
		{
			get { return _lexer; }
			set
			{
				_lexer = value;
				Reparse();
			}
		}

		public bool CanUndo() => _undo.Count > 0;
		public bool CanRedo() => _redo.Count > 0;

		public void Undo()
		{
			if (!CanUndo())
				return;
			_redo.Add(Text);
			string text = _undo[_undo.Count - 1];
			_undo.RemoveAt(_undo.Count - 1);
			SetText(text, false);
		}

		public void Redo()
		{
			if (!CanRedo())
				return;
			_undo.Add(Text);
			string text = _redo[_redo.Count - 1];
			_redo.RemoveAt(_redo.Count - 1);
			SetText(text, false);
		}

		internal void SetText(string value, bool recordUndo)
		{
			value = value ?? string.Empty;
			string old = Text;
			if (old == value)
				return;
			if (recordUndo)
			{
				_undo.Add(old);
				if (UndoLimit > 0 && _undo.Count > UndoLimit)
					_undo.RemoveAt(0);
				_redo.Clear();
			}
			_lines.Text = value;
			Modified = true;
			Reparse();
			TextChanged?.Invoke(this, EventArgs.Empty);
		}

		private void Reparse()
		{
			if (_lexer is SyntaxParser parser)
			{
				parser.Strings = _lines;
				parser.ReparseText();
			}
		}
	}
}
