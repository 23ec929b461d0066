/*
 * A combo box that fills its item list from an asynchronous lookup started once its window handle
 * exists, and raises SqlServerChanged when the committed text differs from the last value it
 * recorded. OnHandleCreated cancels any earlier lookup before starting a new one. The callback
 * appends the returned names and restores the cursor, and Dispose cancels a pending lookup.
 * Selection commits, focus loss and validation each compare the current value with _previousValue,
 * which OnGotFocus seeds, so committing the same value again raises no event.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class SqlServerComboBox : ComboBoxEx
    {
        /// <summary>
        /// Token source for the lookup in flight; it is replaced on each handle creation, so a
        /// re-created handle abandons the earlier request.
        /// </summary>
        private CancellationTokenSource _cancel;
        /// <summary>
        /// Null means nothing has been recorded yet, so the next check always raises the event.
        /// </summary>
        private string _previousValue;

        public event EventHandler SqlServerChanged;

        public SqlServerComboBox(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // The callback sets the cursor back to Default in its finally block, even when no
            // names arrive.
            Cursor = Cursors.AppStarting;

            _cancel?.Cancel();
            _cancel?.Dispose();

            _cancel = new CancellationTokenSource();

            SqlServerBrowser.GetServerNamesAsync(GetServerNamesCallbackHandler, this, _cancel.Token);
        }

        private void GetServerNamesCallbackHandler(object state)
        {
            // A null or non-array state adds no items, but the cursor is still reset.
            var serverNames = state as string[];

            BeginUpdate();

            try
            {
                if (serverNames != null)
                    Items.AddRange(serverNames);
            }
            finally
            {
                Cursor = Cursors.Default;
            
                EndUpdate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            _cancel?.Cancel();
            _cancel?.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            // When SelectedIndex is -1 or the item is not a string, the equality check is skipped
            // and the event is always raised.
            if(_previousValue != null && SelectedIndex >= 0)
                if ((SelectedItem is string) && _previousValue == (string)SelectedItem)
                    return;
            Validate();
            _previousValue = (string)SelectedItem;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (_previousValue != null)
                if (_previousValue == Text)
                    return;
            Validate();
            _previousValue = Text;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            _previousValue = Text;
            base.OnGotFocus(e);
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            if (_previousValue != null)
                if (_previousValue == Text)
                    return;
            Validate();
            _previousValue = Text;
        }

        private void Validate()
        {
            SqlServerChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
