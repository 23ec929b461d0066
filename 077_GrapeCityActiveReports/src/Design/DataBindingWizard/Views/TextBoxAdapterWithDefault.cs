using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using DisposableCollection = GrapeCity.ActiveReports.QueryDesigner.Joins.DisposableCollection;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    /// <summary>
    /// Provides adapter for binding <see cref="TextBox"/> to string model properties.
    /// </summary>
    public sealed class TextBoxAdapterWithDefault : ControlAdapter<string>
    {
        private readonly TextBox _textBox;

        /// <summary>
        /// Initializes new instance of the <see cref="TextBoxAdapterWithDefault"/> class.
        /// </summary>
        /// <param name="textBox">Text box control.</param>
        /// <exception cref="ArgumentNullException"><paramref name="textBox"/> is <see langword="null"/>.</exception>
        public TextBoxAdapterWithDefault(TextBox textBox)
          : this(textBox, true)
        {
        }

        private readonly DisposableCollection _disposables = new DisposableCollection();
        /// <summary>
        /// Initializes new instance of the <see cref="TextBoxAdapterWithDefault"/> class.
        /// </summary>
        /// <param name="textBox">Text box control.</param>
        /// <param name="subscribeToTextChange">Flag
        /// indicating whether adapter should subscribe updating model to text change or text lost focus event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="textBox"/> is <see langword="null"/>.</exception>
        public TextBoxAdapterWithDefault(TextBox textBox, bool subscribeToTextChange)
        {
            if (textBox == null)
                throw new ArgumentNullException(nameof(textBox));

            _textBox = textBox;
            // Leave is always subscribed, so the model updates when focus leaves even without
            // text-change tracking. Each subscription is paired with an unsubscribe that Dispose
            // runs.
            _disposables.Add(() => _textBox.Leave -= OnTextChanged);
            _textBox.Leave += OnTextChanged;
            // With this flag the model follows every keystroke, not just leaving the box.
            if (subscribeToTextChange)
            {
                _textBox.TextChanged += OnTextChanged;
                _disposables.Add(() => _textBox.TextChanged -= OnTextChanged);
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // The prompt shown in an empty box is never sent to the model, so it cannot become a
            // filter value.
            if (_textBox.Text != DataBindingWizardResources.FilterInputLabel)
            {
                OnContentChanged(_textBox.Text);
            }
        }

        /// <inheritdoc />
        protected override void SetValueImpl(string value)
        {
            // Text is assigned only when it differs, which avoids a TextChanged that would push
            // the same value back to the model.
            if (_textBox.Text != value)
                _textBox.Text = value;
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
