/*
 * Binds a string to a TextBox's Text, reporting edits late: text changes and leaving the box hand
 * an update to a LazyAction built with the delay, and that update reports the text on the
 * control's thread through Invoke. Dispose runs the collected removals, undoing each subscription
 * made.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using GrapeCity.ActiveReports.Viewer.Common.Internal;

	using System;
	using System.Windows.Forms;

	using GrapeCity.ActiveReports.Win.Tools;
	using GrapeCity.Viewer.Common;

	internal sealed class TextBoxLazyAdapter : ControlAdapter<string>
	{
		#region Default settings

		/// <summary>
		/// Used by the one-argument constructor.
		/// </summary>
		private static readonly TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(500);

		#endregion

		private readonly DisposablesCollection _disposables = new DisposablesCollection();
		private readonly LazyAction _lazyUpdater;
		private readonly TextBox _textBox;

		public TextBoxLazyAdapter(TextBox textBox)
			: this(textBox, true, DefaultDelay)
		{ }

		public TextBoxLazyAdapter(TextBox textBox, TimeSpan delay)
			: this(textBox, true, delay)
		{ }

		public TextBoxLazyAdapter(TextBox textBox, bool subscribeToTextChange, TimeSpan delay)
		{
			if (textBox == null)
			{
				throw new ArgumentNullException(nameof(textBox));
			}

			_textBox = textBox;

			_lazyUpdater = new LazyAction(delay);

			// Each removal is registered with its subscription, so Dispose always detaches Leave
			// and detaches TextChanged only if it was attached.
			_disposables.Add(() => { _textBox.Leave -= OnTextChanged; });
			_textBox.Leave += OnTextChanged;

			if (subscribeToTextChange)
			{
				_textBox.TextChanged += OnTextChanged;
				_disposables.Add(() => { _textBox.TextChanged -= OnTextChanged; });
			}
		}

		/// <summary>
		/// Text is read inside the Invoke callback, so the report carries the text when the update
		/// runs, not when the event fired.
		/// </summary>
		private void OnTextChanged(object sender, EventArgs e) => _lazyUpdater.Execute(() => _textBox.Invoke((Action)(() => OnContentChanged(_textBox.Text))));

		protected override void SetValueImpl(string value)
		{
			if (_textBox.Text != value)
			{
				_textBox.Text = value;
			}
		}

		public override void Dispose() => _disposables.Dispose();
	}
}
