/*
 * Builds the data source wizard from a general step, plus a credentials step for non-external
 * sources, and keeps that second step in line with the general page. The general page raises two
 * events. A provider change re-runs ChangeVisible, which hides the credentials step for file-like
 * providers. A data source type change adds or drops the step through OnDataSourceTypeUpdate.
 * _credentialsStep holds the current credentials step or null, and Accept reads the general page
 * back from Steps[0] to rebuild the data set, showing any failure in a dialog.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Dialogs;
using GrapeCity.ActiveReports.Design.Resources;
using static GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource;
using GrapeCity.ActiveReports.Design.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource
{
	internal sealed class DataSourceWizardGroup : WizardGroup
	{
		public DataSourceWizardGroup(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode)
			: base(null, null, serviceProvider)
		{
			_dataSource = dataSource;
			_smartPanelMode = smartPanelMode;
			var pageGeneral = new DataSourceGeneralPage(serviceProvider, dataSource, smartPanelMode);
			var step = new WizardStep(this, pageGeneral, DataSourceGeneralPageTitle, DataSourceGeneralName, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource.Connection_16);
			_generalPage = pageGeneral;
			// The general step is added first so that Accept can find its page at Steps[0].
			Steps.Add(step);
			// External sources get no credentials step; this only sets the initial state, and
			// later type switches go through OnDataSourceTypeUpdate.
			if(pageGeneral.DataSourceType != DataSourceConnectionType.External)
			{
				CreateCredentialsPage();
			}
			ChangeVisible();

			pageGeneral.OnProviderTypeChanged += (object _, EventArgs _) =>
			{
				ChangeVisible();
			};
			pageGeneral.OnDataSourceTypeChanged += (object _, EventArgs _) => OnDataSourceTypeUpdate();
		}

		/// <summary>
		/// Change visible for step credentials
		/// </summary>
		private void ChangeVisible()
		{			
			// There is nothing to show or hide when the source is external or no credentials step
			// exists, for example right after construction with an External type.
			if(_generalPage.DataSourceType == DataSourceConnectionType.External || _credentialsStep == null)
			{
				return;
			}
			var typeProvider = DataSourceSmartPanelBuilder.GetTypeProvider(ServiceProvider, _generalPage.DataSource);
			// Json, Other, Xml, Csv, Sqlite and Excel hide the step without removing it, so
			// switching back to another provider shows the same page again.
			_credentialsStep.Visible = typeProvider != SmartPanelProviderType.Json && typeProvider != SmartPanelProviderType.Other &&
									   typeProvider != SmartPanelProviderType.Xml && typeProvider != SmartPanelProviderType.Csv && typeProvider != SmartPanelProviderType.Sqlite && typeProvider != SmartPanelProviderType.Excel;
		}

		/// <summary>
		/// Update state for generates credentials page, after actived emit user datasource type.
		/// </summary>
		private void OnDataSourceTypeUpdate()
		{
			if(_generalPage.DataSourceType == DataSourceConnectionType.External)
			{
				RemoveCredentialsPage();
				return;
			}
			// Runs on every non-external type change, so an existing credentials step is replaced
			// by a fresh page built from the same data source and mode.
			CreateCredentialsPage();
		}

		/// <summary>
		/// Create new page credentials
		/// </summary>
		private void CreateCredentialsPage()
		{
			var pageCredentials = new DataSourceCredentialsPage(ServiceProvider, _dataSource, _smartPanelMode);
			var step = new WizardStep(this, pageCredentials, DataSourceCredentialsPageTitle, DataSourceCredentialsName, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource.Credential_16);

			// Only one credentials step may exist, so the old one is removed and disposed before
			// the new step is appended at the end.
			if(_credentialsStep != null)
			{
				RemoveCredentialsPage();
			}
			Steps.Add(step);
			_credentialsStep = step;
		}

		/// <summary>
		/// Remove step and page credentials
		/// </summary>
		/// <exception cref="InvalidOperationException">In the step does not exist in the collection</exception>
		private void RemoveCredentialsPage()
		{
			var index = Steps.IndexOf(_credentialsStep);
			// The credentials step must be the last step. Any other position throws before
			// anything is removed, and that includes absence (index -1) while other steps remain.
			if(index != Steps.Count - 1)
			{
				throw new InvalidOperationException();
			}
			if(index >= 0)
			{
				Steps.RemoveAt(index);
			}
			// Clearing the field after disposal lets ChangeVisible and CreateCredentialsPage see
			// that no credentials step exists.
			_credentialsStep.Dispose();
			_credentialsStep = null;
		}

		public override void Accept()
		{
			var page = (DataSourcePageBase)Steps[0].Page;
			try
			{
				// The data set is only created or updated when the general page reports that its
				// fields need refreshing; if the first page isn't a general page, nothing happens.
				if(page is DataSourceGeneralPage generalPage && generalPage.NeedUpdateFields())
				{
					DataSetUtils.CreateOrUpdateDataSetForDataSource(page.Report, page.DataSource);
				}
			}
			catch(DataSourceException)
			{
				// A DataSourceException produces a message naming the data source as not
				// accessible; the dialog takes the place of the exception, so Accept returns
				// normally.
				var uiService = ServiceProvider.GetService<IUIService>();
				uiService.ShowDialog(
					new ArMessageBoxDialog(
						string.Format(CommonResources.XmlIsNotAccissibleAction, page.DataSource.Name),
						string.Format(CommonResources.XmlIsNotAccessibleReason, page.DataSource.Name),						
						CommonResources.UpdateDataSetErrorTitle,
						MessageBoxIcon.Error)
					);
			}
			catch(Exception ex)
			{
				// Any other failure shows its own message text with the generic update-data-set
				// reason.
				var uiService = ServiceProvider.GetService<IUIService>();
				uiService.ShowDialog(
					new ArMessageBoxDialog(
						ex.Message,
						CommonResources.ErrorUpdateDataSet,						
						CommonResources.UpdateDataSetErrorTitle,
						MessageBoxIcon.Error)
					);
			}
		}

		private readonly PageReportModel.DataSource _dataSource;
		private readonly DataSourceSmartPanelMode _smartPanelMode;
		/// <summary>
		/// Read on each event to learn the current data source type and provider.
		/// </summary>
		private DataSourceGeneralPage _generalPage;
		private WizardStep _credentialsStep;
	}
}
