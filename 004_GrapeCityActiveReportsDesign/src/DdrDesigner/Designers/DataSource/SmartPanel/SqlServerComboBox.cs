/*
 * Fills a server-name combo box in the background and reports committed changes of its text. When
 * the handle is created, any earlier lookup is cancelled and SqlServerBrowser is asked for names,
 * which the callback appends. The focus, selection and validation handlers compare the text with
 * the last recorded value and raise SqlServerChanged only when it differs.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    using System;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using System.Threading;

    internal sealed partial class SqlServerComboBox : ComboBoxEx
    {
        private CancellationTokenSource _cancel;
        /// <summary>
        /// Last value seen or reported; while it is null, every check raises SqlServerChanged.
        /// </summary>
        private string _previousValue;

        public SqlServerComboBox(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Cursor = Cursors.AppStarting;

            // A handle can be recreated, so a lookup started for an earlier handle is cancelled
            // first.
            _cancel?.Cancel();
            _cancel?.Dispose();
            _cancel = new CancellationTokenSource();

            SqlServerBrowser.GetServerNamesAsync(GetServerNamesCallbackHandler, this, _cancel.Token);
        }

        /// <summary>
        /// A state that is not a string array adds nothing but still restores the cursor and ends
        /// the update; names are appended to any existing items.
        /// </summary>
        private void GetServerNamesCallbackHandler(object state)
        {
            var servers = state as string[];

            BeginUpdate();

            try
            {
                if (servers != null)
                    Items.AddRange(servers);
            }
            finally
            {
                Cursor = Cursors.Default;
                EndUpdate();
            }
        }

        public event EventHandler SqlServerChanged;

        protected override void Dispose(bool disposing)
        {
            _cancel?.Cancel();
            _cancel?.Dispose();

            base.Dispose(disposing);
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);

            // Committing the same string item again is ignored; a different item, or a null
            // _previousValue, raises the event.
            if (_previousValue != null && SelectedIndex >= 0)
            {
                if (SelectedItem is string currentSelection && _previousValue == currentSelection)
                    return;
            }

            Validate();
            _previousValue = (string)SelectedItem;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            if (_previousValue != null && _previousValue == this.Text)
                return;

            Validate();
            _previousValue = this.Text;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Records the text on entry, so leaving focus without editing raises nothing.
            _previousValue = this.Text;
            base.OnGotFocus(e);
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);

            if (_previousValue != null && _previousValue == this.Text)
                return;

            Validate();
            _previousValue = this.Text;
        }

        private void Validate()
        {
            SqlServerChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
