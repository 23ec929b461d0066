using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	/// <summary>
	/// Links a text box to a value of type T through two converters: the text shown for a value, and the value read from
	/// a text with a flag that marks the text as unusable (such text is not reported, so the model keeps its value).
	/// Written from its callers (the wizard's page size, start row and image size boxes); declared in no file of the tree.
	/// </summary>
	internal sealed class TextBoxConverterAdapter<T> : ControlAdapter<T>
	{
		private readonly TextBox _textBox;
		private readonly Func<T, string> _toText;
		private readonly Func<string, (T value, bool ignoreValue)> _fromText;
		private readonly Func<string, T, bool> _equals;

		/// <summary>
		/// Reports the value when the box is left, and on each change of its text too when subscribeToTextChange is set.
		/// </summary>
		public TextBoxConverterAdapter(TextBox textBox, Func<T, string> toText, Func<string, (T, bool)> fromText, bool subscribeToTextChange)
			: this(textBox, toText, fromText, null, subscribeToTextChange)
		{
		}

		/// <summary>
		/// equals tells whether the box's text already stands for a value, so that setting that value leaves the text
		/// as the user typed it.
		/// </summary>
		public TextBoxConverterAdapter(TextBox textBox, Func<T, string> toText, Func<string, (T, bool)> fromText,
			Func<string, T, bool> equals, bool subscribeToTextChange)
		{
			_textBox = textBox ?? throw new ArgumentNullException(nameof(textBox));
			_toText = toText ?? throw new ArgumentNullException(nameof(toText));
			_fromText = fromText ?? throw new ArgumentNullException(nameof(fromText));
			_equals = equals;
			_textBox.Leave += OnTextChanged;
			if (subscribeToTextChange)
				_textBox.TextChanged += OnTextChanged;
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			var (value, ignoreValue) = _fromText(_textBox.Text);
			if (!ignoreValue)
				OnContentChanged(value);
		}

		protected override void SetValueImpl(T value)
		{
			var same = _equals != null ? _equals(_textBox.Text, value) : _textBox.Text == _toText(value);
			if (!same)
				_textBox.Text = _toText(value);
		}

		public override void Dispose()
		{
			_textBox.TextChanged -= OnTextChanged;
			_textBox.Leave -= OnTextChanged;
		}
	}
}
