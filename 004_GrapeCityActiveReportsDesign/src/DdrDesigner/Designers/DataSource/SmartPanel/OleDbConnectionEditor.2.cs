/*
 * Edits an OLE DB connection by keeping its controls and an OleDbConnectionViewModel in step in
 * both directions. Control edits are written to the view model when a control is validated or the
 * provider changes. View-model changes come back through Listen subscriptions made in the
 * constructor after UpdateUi has copied the starting values. Each subscription is kept in
 * _disposables and released on Dispose. Catalog list and enabled-state updates go through Invoke,
 * so they run on the combo box's thread whichever thread raised the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.AdoNet;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportWizard.WizardUi.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportWizard.WizardUi.Pages.SelectDataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Wizard;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class OleDbConnectionEditor : DesignerActionContainer
	{
		public OleDbConnectionEditor(IServiceProvider isp, OleDbConnectionViewModel viewModel)
				: base(isp, false)
		{
			_disposables = new List<IDisposable>();
			// A null view model fails here, before any control is created or subscribed.
			_viewModel = viewModel ?? throw new ArgumentNullException("viewModel");
			InitializeComponents();
			// Copies current values first, since the subscriptions below react only to later
			// changes.
			UpdateUi();
			_disposables.Add(_viewModel.Listen(x => x.Server, d => _textBoxServerFileName.Text = d.Server));
			_disposables.Add(_viewModel.Listen(x => x.Provider, d => _oleDbProviderComboBox.Text = _viewModel.Provider));
			_disposables.Add(_viewModel.Listen(x => x.Location, t => _textBoxLocation.Text = t.Location));
			_disposables.Add(_viewModel.DataBase.Listen(x => x.InitialCatalog, x => _initialCatalogComboBox.Text = x.InitialCatalog));
			_disposables.Add(_viewModel.DataBase.Listen(x => x.InitialCatalogEnabled, y => UpdateDbNamesEnabled(y.InitialCatalogEnabled)));
			_disposables.Add(_viewModel.DataBase.Listen(x => x.AvailableInitialCatalogs, @as => UpdateDbNames(@as.AvailableInitialCatalogs)));
			// When the file button is shown, its dialog filter follows the provider: the Mdb
			// filter for a Jet provider, the Ace filter otherwise.
			_disposables.Add(_viewModel.Listen(x => x.SelectFileButtonVisible, by =>
				{
					_buttonFileName.Visible = by.SelectFileButtonVisible;
					if ((by.SelectFileButtonVisible))
					{
						_openDialog.Filter = _viewModel.IsJetProvider ? DataSourceSmartPanel.MdbFileDialogFilter : DataSourceSmartPanel.AceFileDialogFilter;
					}
				}));
		}
		
		protected override void Dispose(bool disposing)
		{
			if ((disposing))
			{
				// Ending each subscription stops the view model from writing into controls that
				// are being disposed.
				_disposables.ForEach(x => x.Dispose());
				_disposables.Clear();
			}
			base.Dispose(disposing);
		}
		
		private void OnDbProviderChanged(object sender, EventArgs e)
		{
			_viewModel.Provider = _oleDbProviderComboBox.Text;
		}
		
		private void OnViewModelProviderChanged()
		{
			_oleDbProviderComboBox.Text = _viewModel.Provider;
		}
		
		private void OnControlValidated(object sender, EventArgs e)
		{
			
			// One handler serves four controls; it finds the sender, writes only that control's
			// value to the view model and returns, and any other sender changes nothing.
			if (sender.Equals(_oleDbProviderComboBox))
			{
				_viewModel.Provider = _oleDbProviderComboBox.Text;
				return;
			}
			if (sender.Equals(_textBoxServerFileName))
			{
				_viewModel.Server = _textBoxServerFileName.Text;
				return;
			}
			if (sender.Equals(_textBoxLocation))
			{
				_viewModel.Location = _textBoxLocation.Text;
				return;
			}
			if (sender.Equals(_initialCatalogComboBox))
			{
				_viewModel.DataBase.InitialCatalog = _initialCatalogComboBox.Text;
				return;
			}
		}
		
		void UpdateUi()
		{
			_textBoxServerFileName.Text = _viewModel.Server;
			_textBoxLocation.Text = _viewModel.Location;
			_initialCatalogComboBox.Text = _viewModel.DataBase.InitialCatalog;
			_oleDbProviderComboBox.Text = _viewModel.Provider;
			_buttonFileName.Visible = _viewModel.SelectFileButtonVisible;
		}
		
		void UpdateDbNames(string[] dbNames)
		{
			// A null array leaves the list empty; BeginUpdate pairs with EndUpdate in finally so
			// redrawing resumes even if filling throws.
			_initialCatalogComboBox.Invoke(new MethodInvoker(() =>
				{
					_initialCatalogComboBox.BeginUpdate();
					try
					{
						_initialCatalogComboBox.Items.Clear();
						if (dbNames != null)
						{
							_initialCatalogComboBox.Items.AddRange(dbNames.Cast<object>().ToArray());
						}
					}
					finally
					{
						_initialCatalogComboBox.EndUpdate();
					}
				}));
		}
		
		void UpdateDbNamesEnabled(bool enabled)
		{
			// The wait cursor is set on the whole editor while the catalog box is disabled, and
			// the default cursor comes back when it is enabled again.
			_initialCatalogComboBox.Invoke(new MethodInvoker(() =>
				{
					if ((!enabled))
					{
						Cursor = Cursors.WaitCursor;
					}
					
					_initialCatalogComboBox.Enabled = enabled;
					if ((enabled))
					{
						Cursor = Cursors.Default;
					}
				}));
		}
	}
}
