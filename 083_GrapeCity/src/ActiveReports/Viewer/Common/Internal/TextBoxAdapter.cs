using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Links a text box to a string value, reporting each change of its text (written from its callers: the TwoWayBind
	/// overloads for a TextBox in ControlAdapters.cs; LazyTextBoxAdapter is the delayed form).
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class TextBoxAdapter : ControlAdapter<string>
	{
		private readonly TextBox _textBox;

		public TextBoxAdapter(TextBox textBox)
		{
			_textBox = textBox ?? throw new ArgumentNullException(nameof(textBox));
			_textBox.TextChanged += OnTextChanged;
		}

		/// <summary>
		/// Reports the text when the box is left, and on each change only when subscribeToTextChange is set
		/// (as LazyTextBoxAdapter does, without its delay).
		/// </summary>
		public TextBoxAdapter(TextBox textBox, bool subscribeToTextChange)
		{
			_textBox = textBox ?? throw new ArgumentNullException(nameof(textBox));
			_textBox.Leave += OnTextChanged;
			if (subscribeToTextChange)
				_textBox.TextChanged += OnTextChanged;
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			OnContentChanged(_textBox.Text);
		}

		protected override void SetValueImpl(string value)
		{
			if (_textBox.Text != value)
				_textBox.Text = value;
		}

		public override void Dispose()
		{
			_textBox.TextChanged -= OnTextChanged;
			_textBox.Leave -= OnTextChanged;
		}
	}
}
