/*
 * Builds a wizard for editing a report data source. A general page is always the first step. A
 * credentials step is added after it unless the general page reports an External connection type.
 * The group listens to the general page: a provider change re-runs ChangeVisible, which shows or
 * hides the credentials step by provider type, and a connection-type change adds or removes that
 * step. Accept reads only the first step's page, creates or updates the data set when that page
 * says fields need updating, and shows any failure in a message box instead of letting it
 * propagate.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource
{
	internal sealed class DataSourceWizardGroup : Services.UI.DesignerActionUI.WizardGroup
	{
		#region --- Fields and Constructor ---

		private readonly PageReportModel.DataSource _dataSource;
		private readonly DataSourceSmartPanelMode _smartPanelMode;
		private DataSourceGeneralPage _generalPage;
		private WizardStep _credentialsStep;
		private Action _changeVisible;

		public DataSourceWizardGroup(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, DataSourceSmartPanelMode mode)
			: base(null, null, serviceProvider)
		{
			_dataSource = dataSource;
			_smartPanelMode = mode;

			var page = new DataSourceGeneralPage(serviceProvider, dataSource, mode);
			var stepA = new WizardStep(this, page,
				DataSourceSmartPanel.DataSourceGeneralPageTitle, DataSourceSmartPanel.DataSourceGeneralName, DataSourceSmartPanel.Connection_16);

			_generalPage = page;
			Steps.Add(stepA);

			// While the starting type is External, no credentials step exists and _credentialsStep
			// stays null until the type changes.
			if (page.DataSourceType != DataSourceConnectionType.External)
			{
				CreateCredentialsPage();
			}

			// Sets visibility once for the starting provider, before the change handlers below are
			// attached.
			ChangeVisible();

			page.OnProviderTypeChanged += delegate
			{
				ChangeVisible();
			};

			page.OnDataSourceTypeChanged += delegate
			{
				OnDataSourceTypeUpdate();
			};

		}

		#endregion

		private void ChangeVisible()
		{
			// There is nothing to show or hide for an External connection or when no credentials
			// step exists.
			if (_generalPage.DataSourceType == DataSourceConnectionType.External || _credentialsStep == null)
			{
				return;
			}
			var current = DataSourceSmartPanelBuilder.GetTypeProvider(ServiceProvider, _generalPage.DataSource);
			var currentV = _credentialsStep;
			// Json, Xml, Csv, Sqlite, Excel and Other hide the credentials step; every other
			// provider type shows it.
			switch (current)
			{
				case SmartPanelProviderType.Json:
				case SmartPanelProviderType.Xml:
				case SmartPanelProviderType.Csv:
				case SmartPanelProviderType.Sqlite:
				case SmartPanelProviderType.Excel:
				case SmartPanelProviderType.Other:
					currentV.Visible = false;
					break;
				default:
					currentV.Visible = true;
					break;
			}
		}

		#region --- Events ---

		private void OnDataSourceTypeUpdate()
		{
			if (_generalPage.DataSourceType == DataSourceConnectionType.External)
			{
				RemoveCredentialsPage();
				return;
			}
			CreateCredentialsPage();
		}

		#endregion

		#region --- Methods ---

		private void CreateCredentialsPage()
		{
			// The new step is built before any existing one is removed, so calling this while a
			// credentials step exists replaces that step instead of adding a second one.
			var page = new DataSourceCredentialsPage(ServiceProvider, _dataSource, _smartPanelMode);
			var secondStep = new WizardStep(this, page,
				DataSourceSmartPanel.DataSourceCredentialsPageTitle, DataSourceSmartPanel.DataSourceCredentialsName, DataSourceSmartPanel.Credential_16);

			if (_credentialsStep != null)
			{
				RemoveCredentialsPage();
			}

			Steps.Add(secondStep);
			_credentialsStep = secondStep;
		}

		private void RemoveCredentialsPage()
		{
			// The credentials step must be the last step. If it is anywhere else, the method
			// throws before Steps is changed.
			int index = Steps.IndexOf(_credentialsStep);
			if (index != Steps.Count - 1)
			{
				throw new InvalidOperationException();
			}
			if (index >= 0)
				Steps.RemoveAt(index);
			_credentialsStep.Dispose();
			// Clearing the field lets ChangeVisible and a later CreateCredentialsPage see that no
			// credentials step exists.
			_credentialsStep = null;
		}

		#endregion

		public override void Accept()
		{
			var firstPage = (DataSourcePageBase)Steps[0].Page;

			try
			{
				var generalPage = firstPage as DataSourceGeneralPage;
				if (generalPage?.NeedUpdateFields() == true)
				{
					DataSetUtils.CreateOrUpdateDataSetForDataSource(firstPage.Report, firstPage.DataSource);
				}

			}
			catch (DataSourceException)
			{
				// A DataSourceException gets a message that names the data source; any other
				// exception shows its own message text.
				ServiceProvider.GetService<IUIService>().ShowDialog(new ArMessageBox(
					string.Format(CommonResources.XmlIsNotAccissibleAction, firstPage.DataSource.Name),
					string.Format(CommonResources.XmlIsNotAccessibleReason, firstPage.DataSource.Name),
					CommonResources.UpdateDataSetErrorTitle,
					MessageBoxIcon.Error)
				);
			}
			catch (Exception e)
			{
				ServiceProvider.GetService<IUIService>().ShowDialog(new ArMessageBox(
					e.Message,
					CommonResources.ErrorUpdateDataSet,
					CommonResources.UpdateDataSetErrorTitle,
					MessageBoxIcon.Error)
				);
			}
		}
	}
}
