/*
 * Reports a text box's text to the adapter base after a delay, and writes model values straight
 * into the box. Leave, and TextChanged unless turned off, both hand a report to a LazyAction built
 * with the delay. That report reads the text through the box's Invoke and passes it to
 * OnContentChanged. Dispose sets a flag that pending reports check, then removes the handlers.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class LazyTextBoxAdapter : ControlAdapter<string>
    {
        private readonly GrapeCity.ActiveReports.Win.Tools.LazyAction _lazyUpdater;
        private readonly TextBox _textBox;
        /// <summary>
        /// Read by the delayed action and again inside the Invoke callback, so a report already
        /// scheduled is dropped once Dispose runs.
        /// </summary>
        private volatile bool _disposed;

        public LazyTextBoxAdapter(TextBox textBox)
            : this(textBox, true, DefaultDelay)
        { }

        public LazyTextBoxAdapter(TextBox textBox, TimeSpan delay)
            : this(textBox, true, delay)
        { }

        /// <summary>
        /// With subscribeToTextChange false, only Leave schedules a report; the other constructors
        /// pass true, with a 500 ms delay unless one is given.
        /// </summary>
        public LazyTextBoxAdapter(TextBox textBox, bool subscribeToTextChange, TimeSpan delay)
        {
            if(textBox == null)
            {
                throw new System.ArgumentNullException(nameof(textBox));
            }
            _textBox = textBox;
            _lazyUpdater = new GrapeCity.ActiveReports.Win.Tools.LazyAction(delay);

            // Each unsubscription is registered beside its subscription, so Dispose removes
            // exactly the handlers that were attached.
            _disposables.Add(() =>
            {
                _textBox.Leave -= OnTextChanged;
            });

            _textBox.Leave += OnTextChanged;

            if(subscribeToTextChange)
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
            _lazyUpdater.Execute(() =>
            {
                // The delayed action may run off the UI thread, so the text is read and reported
                // through the control's Invoke. Nothing is reported once the adapter or the box is
                // disposed.
                if(_disposed || _textBox.IsDisposed || !_textBox.IsHandleCreated)
                {
                    return;
                }
                // The box can be disposed or lose its handle between the check and Invoke; the
                // exceptions this raises are swallowed and the report is skipped.
                try
                {
                    _textBox.Invoke(new Action(() =>
                    {
                        if(!_disposed && !_textBox.IsDisposed)
                        {
                            OnContentChanged(_textBox.Text);
                        }
                    }));
                }
                catch(ObjectDisposedException)
                {
                }
                catch(InvalidOperationException)
                {
                }
            });
        }

        protected override void SetValueImpl(string value)
        {
            // Writing an equal text is skipped, so setting the value does not raise TextChanged
            // and schedule a report that echoes it back.
            if(_textBox.Text != value)
            {
                _textBox.Text = value;
            }
        }

        public override void Dispose()
        {
            // Set before the handlers are removed so an action already queued sees it and reports
            // nothing.
            _disposed = true;
            _disposables.Dispose();
        }

        private static readonly TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(500);

        private readonly GrapeCity.Viewer.Common.DisposablesCollection _disposables = new GrapeCity.Viewer.Common.DisposablesCollection();
    }
}
