/*
 * Wraps a WinForms TextBox as a string-valued control adapter: user edits are reported through
 * OnContentChanged, and values pushed through SetValueImpl are written into the box. Edits are
 * reported when the box loses focus and, unless the second constructor turns it off, on every text
 * change.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	public sealed class TextBoxAdapterWithDefault : ControlAdapter<string>
	{
		private readonly DisposableList _disposables = new DisposableList();
		private readonly TextBox _textBox;

		public TextBoxAdapterWithDefault(TextBox textBox) : this(textBox, true)
		{
		}

		public TextBoxAdapterWithDefault(TextBox textBox, bool subscribeToTextChange)
		{
			if (textBox == null)
			{
				throw new ArgumentNullException(nameof(textBox));
			}
			_textBox = textBox;

			// The matching unsubscribe is handed to _disposables, which is disposed in Dispose.
			_disposables.Add(() => _textBox.Leave -= OnTextChanged);
			_textBox.Leave += OnTextChanged;
			if (subscribeToTextChange)
			{
				_textBox.TextChanged += OnTextChanged;
				_disposables.Add(() => _textBox.TextChanged -= OnTextChanged);
			}
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			// Text equal to the FilterInputLabel resource is never reported, so that string shown
			// in the box does not become the value.
			if (_textBox.Text != DataBindingWizardResources.FilterInputLabel)
				OnContentChanged(_textBox.Text);
		}
		protected override void SetValueImpl(string value)
		{
			if (_textBox.Text != value)
			{
				_textBox.Text = value;
			}
		}

		public override void Dispose()
		{
			_disposables.Dispose();
		}
	}
}
