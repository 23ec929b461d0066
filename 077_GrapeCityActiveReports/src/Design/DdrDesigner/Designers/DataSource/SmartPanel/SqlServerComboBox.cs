/*
 * A server-name combo box that starts loading its list from SqlServerBrowser once its window
 * handle exists. It raises SqlServerChanged when the selected or typed server differs from the
 * last value it recorded. OnHandleCreated cancels any earlier lookup before starting a new one,
 * and the callback appends the names it receives. _previousValue is set on focus and after each
 * raise, and it suppresses repeated events from selection commit, focus loss and validation.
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
		/// Cancels a running lookup when the handle is recreated or the control is disposed.
		/// </summary>
		private CancellationTokenSource _cancel;

		public event EventHandler SqlServerChanged;
		private string _previousValue;

		public SqlServerComboBox(IServiceProvider serviceProvider): base(serviceProvider)
		{
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// The AppStarting cursor marks the running lookup until the callback resets it.
			Cursor = Cursors.AppStarting;
			_cancel?.Cancel();
			_cancel?.Dispose();
			_cancel = new CancellationTokenSource();
			SqlServerBrowser.GetServerNamesAsync(GetServerNamesCallbackHandler, this, _cancel.Token);
		}

		private void GetServerNamesCallbackHandler(object state)
		{
			// A null state, or one that is not a string array, leaves the list unchanged but still
			// restores the cursor.
			var serverNames = state as string[];
			BeginUpdate();
			try
			{
				if (serverNames != null)
				{
					Items.AddRange(serverNames);
				}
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
			// No event is raised when the committed item equals the remembered value.
			if (_previousValue != null && SelectedIndex >= 0 && SelectedItem is string item && _previousValue == item)
				return;

			Validate();
			_previousValue = (string) SelectedItem;
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (_previousValue != null && _previousValue == Text)
				return;

			Validate();
			_previousValue = Text;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Records the text on entry, so leaving the box without a change raises nothing.
			_previousValue = Text;
			base.OnGotFocus(e);
		}

		protected override void OnValidated(EventArgs e)
		{
			base.OnValidated(e);
			if (_previousValue != null && _previousValue == Text)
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
