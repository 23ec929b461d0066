using System;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Provides control for Microsoft SQL server fields.
	/// </summary>
	sealed partial class SqlServerComboBox : ComboBoxEx
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlServerComboBox"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		public SqlServerComboBox(IServiceProvider serviceProvider) : base(serviceProvider, null)
		{
		}

		/// <summary>
		/// Retrieves the window handle to which the control is bound.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			Cursor = Cursors.AppStarting;
			// A handle can be recreated; any lookup still running for the earlier handle is
			// cancelled before a new one starts.
			_cancel?.Cancel();
			_cancel?.Dispose();
			_cancel = new CancellationTokenSource();
			// Passing this control is taken to let the callback run on its UI thread, as it
			// touches Items and Cursor directly.
			SqlServerBrowser.GetServerNamesAsync(GetServerNamesCallbackHandler, this, _cancel.Token);
		}

		private void GetServerNamesCallbackHandler(object state)
		{
			// Any result that is not a string array, such as a failed or cancelled lookup, adds
			// nothing but still resets the cursor.
			string[] list = state as string[];
			BeginUpdate();
			try
			{
				if (list != null)
					Items.AddRange(list);
			}
			finally
			{
				Cursor = Cursors.Default;
				EndUpdate();
			}
		}

		/// <summary>
		/// This event is fired after user makes a selection or leave the control.
		/// </summary>
		public event EventHandler SqlServerChanged;

		/// <summary>
		/// Releases the resources used by the component.
		/// </summary>
		/// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			_cancel?.Cancel();
			_cancel?.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Raises the SelectionChangeCommitted event.
		/// </summary>
		/// <param name="e">An EventArgs object that contains event data.</param>
		protected override void OnSelectionChangeCommitted(EventArgs e)
		{
			// A committed pick of the same server as before raises no SqlServerChanged.
			base.OnSelectionChangeCommitted(e);

			if (_previousValue != null && SelectedIndex >= 0)
			{
				if (SelectedItem is string)
				{
					if (_previousValue == (string) SelectedItem)
						return;
				}
			}

			Validate();
			// SelectedItem may be null when nothing is selected, which clears the remembered value
			// so the next check always fires.
			_previousValue = (string) SelectedItem;
		}

		/// <summary>
		/// Raises the LostFocus event.
		/// </summary>
		/// <param name="e">An EventArgs object that contains event data.</param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			// Leaving the control fires SqlServerChanged only if the text differs from what it was
			// on entry or at the last notification.
			if (_previousValue != null)
			{
				if (_previousValue == Text)
					return;
			}

			Validate();
			_previousValue = Text;
		}

		/// <summary>
		/// Raises the <see cref="Control.GotFocus"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnGotFocus(EventArgs e)
		{
			// Remembering the text on entry lets LostFocus and Validated tell a real edit from a
			// mere visit.
			_previousValue = Text;
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Raises the Validated event.
		/// </summary>
		/// <param name="e">An EventArgs object that contains event data.</param>
		protected override void OnValidated(EventArgs e)
		{
			base.OnValidated(e);

			// Validated and LostFocus can both follow one edit; whichever comes first updates the
			// value so the other sees no change.
			if (_previousValue != null)
			{
				if (_previousValue == Text)
					return;
			}

			Validate();
			_previousValue = Text;
		}

		// Raises the SqlServerChanged event.
		private void Validate()
		{
			SqlServerChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
