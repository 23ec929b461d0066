// Stand-in for the code-editor engine the designer's script and code editors are built on (the
// VelneNo SyntaxEdit control; not in the tree). Written from the designer's callers: a plain
// multi-line TextBox over a text source, with its caret, selection, clipboard, search and undo
// working; no colouring, outlining or completion lists are drawn.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.Syntax.Lexer;
using TextSourceClass = VelneNo.Editor.TextSource.TextSource;

namespace VelneNo.Editor
{
	internal interface ISelection
	{
		int SelectionLength { get; }
		string SelectedText { get; set; }
		bool IsEmpty { get; }
		event EventHandler SelectionChanged;
		bool CanCopy();
		bool CanCut();
		bool CanPaste();
		void Copy();
		void Cut();
		void Paste();
		void Delete();
		void SelectAll();
		void Indent();
		void UnIndent();
	}

	internal interface ISyntaxEdit
	{
		ISelection Selection { get; }
		TextSourceClass Source { get; }
		Gutter Gutter { get; }
		EditBorderStyle BorderStyle { get; set; }
		string Text { get; set; }
		bool Focus();
	}

	internal class Gutter
	{
		public int Width { get; set; } = 16;
		public GutterOptions Options { get; set; }
		public StringAlignment LineNumbersAlignment { get; set; }
		public Color BrushColor { get; set; } = SystemColors.Control;
		public Color PenColor { get; set; } = SystemColors.ControlDark;
		public Color LineNumbersForeColor { get; set; } = SystemColors.ControlText;
	}

	internal class Outlining
	{
		public bool AllowOutlining { get; set; }
	}

	internal class Scrolling
	{
		private readonly TextBox _box;
		internal Scrolling(TextBox box) { _box = box; }

		public RichTextBoxScrollBars ScrollBars
		{
			get { return _box.ScrollBars == System.Windows.Forms.ScrollBars.Both ? RichTextBoxScrollBars.Both : (RichTextBoxScrollBars)(int)_box.ScrollBars; }
			set
			{
				switch (value)
				{
					case RichTextBoxScrollBars.None: _box.ScrollBars = System.Windows.Forms.ScrollBars.None; break;
					case RichTextBoxScrollBars.Horizontal: case RichTextBoxScrollBars.ForcedHorizontal: _box.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal; break;
					case RichTextBoxScrollBars.Vertical: case RichTextBoxScrollBars.ForcedVertical: _box.ScrollBars = System.Windows.Forms.ScrollBars.Vertical; break;
					default: _box.ScrollBars = System.Windows.Forms.ScrollBars.Both; break;
				}
			}
		}
	}

	/// <summary>The find dialog's state: the stand-in shows no dialog, so it is never visible.</summary>
	internal class SearchDialog
	{
		public bool Visible { get; private set; }
		public void Close() => Visible = false;
	}

	internal class SyntaxEdit : UserControl, ISyntaxEdit
	{
		private readonly TextBox _box = new TextBox();
		private readonly EditSelection _selection;
		private TextSourceClass _source;
		private TextSourceClass _ownSource;
		private ILexer _lexer;
		private bool _updating;
		private EditBorderStyle _borderStyle = EditBorderStyle.System;

		public SyntaxEdit()
		{
			_box.Multiline = true;
			_box.AcceptsTab = true;
			_box.AcceptsReturn = true;
			_box.WordWrap = false;
			_box.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			_box.Dock = DockStyle.Fill;
			_box.HideSelection = false;
			_box.TextChanged += Box_TextChanged;
			Controls.Add(_box);
			_selection = new EditSelection(this, _box);
			Scrolling = new Scrolling(_box);
			Source = null;
		}

		public SyntaxEdit(IContainer container) : this()
		{
			container?.Add(this);
		}

		public event EventHandler ModifiedChanged;
		public event EventHandler SelectionChanged
		{
			add { _selection.SelectionChanged += value; }
			remove { _selection.SelectionChanged -= value; }
		}

		public Gutter Gutter { get; } = new Gutter();
		public Outlining Outlining { get; } = new Outlining();
		public Scrolling Scrolling { get; }
		public SearchDialog SearchDialog { get; } = new SearchDialog();
		public ISelection Selection => _selection;

		/// <summary>The text source shown; null gives the editor one of its own.</summary>
		public TextSourceClass Source
		{
			get { return _source; }
			set
			{
				if (_source != null)
				{
					_source.TextChanged -= Source_TextChanged;
					_source.ModifiedChanged -= Source_ModifiedChanged;
				}
				_source = value ?? (_ownSource ??= new TextSourceClass());
				_source.ActiveEdit = this;
				_source.TextChanged += Source_TextChanged;
				_source.ModifiedChanged += Source_ModifiedChanged;
				if (_lexer != null)
					_source.Lexer = _lexer;
				ShowSource();
			}
		}

		public ILexer Lexer
		{
			get { return _lexer; }
			set
			{
				_lexer = value;
				_source.Lexer = value;
			}
		}

		
		public override string Text
		{
			get { return _source.Text; }
			set { _source.Text = value; }
		}

		public string[] Strings
		{
			get { return _source.Strings; }
			set { _source.Strings = value; }
		}

		public bool Modified
		{
			get { return _source.Modified; }
			set { _source.Modified = value; }
		}

		/// <summary>The caret: X the column, Y the line.</summary>
		public Point Position
		{
			get { return PointOf(_box.SelectionStart); }
			set
			{
				_box.SelectionStart = IndexOf(value);
				_box.SelectionLength = 0;
				_source.Position = value;
			}
		}

		public new EditBorderStyle BorderStyle
		{
			get { return _borderStyle; }
			set
			{
				_borderStyle = value;
				_box.BorderStyle = value == EditBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
			}
		}

		public bool WordWrap
		{
			get { return _box.WordWrap; }
			set { _box.WordWrap = value; }
		}

		public bool AcceptReturns
		{
			get { return _box.AcceptsReturn; }
			set { _box.AcceptsReturn = value; }
		}

		public bool AcceptTabs
		{
			get { return _box.AcceptsTab; }
			set { _box.AcceptsTab = value; }
		}

		public override Font Font
		{
			get { return base.Font; }
			set { base.Font = value; _box.Font = value; }
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; _box.BackColor = value; }
		}

		public char[] AutoCorrectDelimiters { get; set; }
		public bool AutoCorrection { get; set; }
		public bool FirstSearch { get; set; }
		public bool HideCaret { get; set; }
		public bool Transparent { get; set; }
		public bool WrapAtMargin { get; set; }
		public Point SearchPos { get; set; }

		public string LineTerminator
		{
			get { return _source.LineTerminator; }
			set { _source.LineTerminator = value; }
		}

		public void UpdateCaret() => _box.ScrollToCaret();

		/// <summary>Reparses when the request asks for it; the stand-in shows no completion list.</summary>
		public void CodeCompletion(CodeCompletionArgs args)
		{
			if (args != null && args.NeedReparse && _lexer is ISyntaxParser parser)
				parser.ReparseText();
		}

		/// <summary>
		/// Finds text from position (or the start, for EntireScope); on success position is where it
		/// starts, length its length and match the regular expression's match, if one was given.
		/// </summary>
		public bool Find(string text, SearchOptions options, Regex expression, ref Point position, ref int length, ref Match match)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			string all = _box.Text;
			int start = (options & SearchOptions.EntireScope) != 0 ? 0 : Math.Min(IndexOf(position), all.Length);
			string pattern = expression != null ? expression.ToString()
				: (options & SearchOptions.RegularExpressions) != 0 ? text : Regex.Escape(text);
			if ((options & SearchOptions.WholeWordsOnly) != 0)
				pattern = @"\b" + pattern + @"\b";
			var regex = new Regex(pattern, (options & SearchOptions.CaseSensitive) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase);
			Match m = regex.Match(all, start);
			if (!m.Success)
				return false;
			position = PointOf(m.Index);
			length = m.Length;
			match = m;
			return true;
		}

		bool ISyntaxEdit.Focus() => _box.Focus();

		internal TextBox TextBox => _box;

		private void ShowSource()
		{
			_updating = true;
			try
			{
				_box.Text = _source.Text;
			}
			finally
			{
				_updating = false;
			}
		}

		private void Box_TextChanged(object sender, EventArgs e)
		{
			if (_updating)
				return;
			_updating = true;
			try
			{
				_source.SetText(_box.Text.Replace("\r\n", "\n").Replace("\n", "\r\n"), true);
			}
			finally
			{
				_updating = false;
			}
		}

		private void Source_TextChanged(object sender, EventArgs e)
		{
			if (!_updating)
				ShowSource();
			OnTextChanged(EventArgs.Empty);
		}

		private void Source_ModifiedChanged(object sender, EventArgs e) => ModifiedChanged?.Invoke(this, EventArgs.Empty);

		internal Point PointOf(int index)
		{
			string text = _box.Text;
			index = Math.Max(0, Math.Min(index, text.Length));
			int line = 0, lineStart = 0;
			for (int i = 0; i < index; i++)
			{
				if (text[i] == '\n')
				{
					line++;
					lineStart = i + 1;
				}
			}
			return new Point(index - lineStart, line);
		}

		internal int IndexOf(Point position)
		{
			string text = _box.Text;
			int index = 0;
			for (int line = 0; line < position.Y && index < text.Length; line++)
			{
				int next = text.IndexOf('\n', index);
				if (next < 0)
					return text.Length;
				index = next + 1;
			}
			int end = text.IndexOf('\n', index);
			int lineLength = (end < 0 ? text.Length : end) - index;
			if (lineLength > 0 && text[index + lineLength - 1] == '\r')
				lineLength--;
			return index + Math.Max(0, Math.Min(position.X, lineLength));
		}

		private sealed class EditSelection : ISelection
		{
			private readonly SyntaxEdit _edit;
			private readonly TextBox _box;
			private int _start, _length;

			public EditSelection(SyntaxEdit edit, TextBox box)
			{
				_edit = edit;
				_box = box;
				box.KeyUp += (s, e) => Check();
				box.MouseUp += (s, e) => Check();
				box.TextChanged += (s, e) => Check();
			}

			public event EventHandler SelectionChanged;

			public int SelectionLength => _box.SelectionLength;

			public string SelectedText
			{
				get { return _box.SelectedText; }
				set { _box.SelectedText = value ?? string.Empty; Check(); }
			}

			public bool IsEmpty => _box.SelectionLength == 0;
			public bool CanCopy() => !IsEmpty;
			public bool CanCut() => !IsEmpty && !_box.ReadOnly;
			public bool CanPaste() => !_box.ReadOnly && Clipboard.ContainsText();
			public void Copy() { if (CanCopy()) _box.Copy(); }
			public void Cut() { if (CanCut()) _box.Cut(); Check(); }
			public void Paste() { if (!_box.ReadOnly) _box.Paste(); Check(); }
			public void Delete() { if (!IsEmpty) SelectedText = string.Empty; }
			public void SelectAll() { _box.SelectAll(); Check(); }

			/// <summary>Puts a tab before each selected line.</summary>
			public void Indent() => ChangeLines(line => "\t" + line);

			/// <summary>Takes one tab, or up to four spaces, off the start of each selected line.</summary>
			public void UnIndent() => ChangeLines(line =>
				line.StartsWith("\t") ? line.Substring(1) : line.Substring(Math.Min(line.Length - line.TrimStart(' ').Length, 4)));

			private void ChangeLines(Func<string, string> change)
			{
				Point first = _edit.PointOf(_box.SelectionStart);
				Point last = _edit.PointOf(_box.SelectionStart + _box.SelectionLength);
				var lines = _edit._source.Lines;
				var text = new string[lines.Count];
				lines.CopyTo(text, 0);
				for (int i = first.Y; i <= last.Y && i < text.Length; i++)
					text[i] = change(text[i]);
				_edit._source.Text = string.Join("\r\n", text);
				Check();
			}

			private void Check()
			{
				if (_box.SelectionStart == _start && _box.SelectionLength == _length)
					return;
				_start = _box.SelectionStart;
				_length = _box.SelectionLength;
				SelectionChanged?.Invoke(_edit, EventArgs.Empty);
			}
		}
	}
}
