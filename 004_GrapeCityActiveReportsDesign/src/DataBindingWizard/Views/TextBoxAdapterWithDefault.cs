using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    /// <summary>
    /// Wrapper for TextBox.
    /// </summary>
    public sealed class TextBoxAdapterWithDefault : ControlAdapter<string>
    {
        /// <summary>
        /// Text box adapter that never reports the filter placeholder text as a value.
        /// </summary>
        private readonly TextBox _textBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxAdapterWithDefault"/> class.
        /// </summary>
        /// <param name="textBox">The text box.</param>
        /// <exception cref="ArgumentNullException"><paramref name="textBox" /> is <see langword="null" />.</exception>
        public TextBoxAdapterWithDefault(TextBox textBox)
            : this(textBox, true)
        {
        }

        private readonly DisposableCollection _disposables = new DisposableCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxAdapterWithDefault" /> class.
        /// </summary>
        /// <param name="textBox">The text box.</param>
        /// <param name="subscribeToTextChange">if set to <c>true</c> [subscribe to text change].</param>
        /// <exception cref="ArgumentNullException"><paramref name="textBox" /> is <see langword="null" />.</exception>
        public TextBoxAdapterWithDefault(TextBox textBox, bool subscribeToTextChange)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException(nameof(textBox));
            }

            _textBox = textBox;
            _disposables.Add(() =>
            {
                _textBox.Leave -= OnTextChanged;
            });
            // Leave always reports the text, so the value reaches the model even when TextChanged
            // is not subscribed.
            _textBox.Leave += OnTextChanged;
            if (subscribeToTextChange)
            {
                _textBox.TextChanged += OnTextChanged;
                _disposables.Add(() =>
                {
                    _textBox.TextChanged -= OnTextChanged;
                });
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // The placeholder stands for "no input" and is never passed on.
            if(_textBox.Text != DataBindingWizardResources.FilterInputLabel)
                OnContentChanged(_textBox.Text);
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override void SetValueImpl(string value)
        {
            // Assigning only on a real difference avoids a TextChanged round trip back into the
            // model.
            if (_textBox.Text != value)
            {
                _textBox.Text = value;
            }
        }

        public override void Dispose()
        {
            // Removes the Leave and TextChanged handlers attached above.
            _disposables.Dispose();
        }
    }
}
