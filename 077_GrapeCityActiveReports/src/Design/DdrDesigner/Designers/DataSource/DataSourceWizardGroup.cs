/*
 * Builds a wizard whose first step is the general data source page and, for non-external
 * connections, a second credentials step that it keeps in step with the general page. Changing the
 * provider on that page re-runs the visibility check for the credentials step, while changing the
 * connection type adds or removes the step. The credentials step must stay last in Steps, because
 * removal refuses any other position. Accept reads the first step's page, rebuilds data sets when
 * that page asks for it and reports failures in a message box.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource
{
    internal sealed class DataSourceWizardGroup : WizardGroup
    {
        private readonly PageReportModel.DataSource _dataSource;

        private readonly DataSourceSmartPanelMode _smartPanelMode;

        private DataSourceGeneralPage _generalPage;

        /// <summary>
        /// Null whenever no credentials step exists; ChangeVisible and CreateCredentialsPage both
        /// test for this.
        /// </summary>
        private WizardStep _credentialsStep;

        private Action _changeVisible;

        public DataSourceWizardGroup(IServiceProvider sp, PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode) : base(null, null, sp)
        {
            _dataSource = dataSource;
            _smartPanelMode = smartPanelMode;
            DataSourceGeneralPage DataSourceGeneralPage = new DataSourceGeneralPage(sp, dataSource, smartPanelMode);
            WizardStep WizardStep = new WizardStep(this, DataSourceGeneralPage, DataSourceSmartPanel.DataSourceGeneralPageTitle, DataSourceSmartPanel.DataSourceGeneralName, DataSourceSmartPanel.Connection_16);
            _generalPage = DataSourceGeneralPage;
            // The general step is added first, so Accept finds it at index zero and any
            // credentials step comes after it.
            Steps.Add(WizardStep);
            if (DataSourceGeneralPage.DataSourceType != DataSourceConnectionType.External)
            {
                CreateCredentialsPage();
            }
            // Sets the initial visibility only after the credentials step may have been created;
            // for an external source or with no step it returns early.
            ChangeVisible();
            // Provider changes only toggle visibility, while connection-type changes add or remove
            // the credentials step itself.
            DataSourceGeneralPage.OnProviderTypeChanged += delegate
            {
                ChangeVisible();
            };
            DataSourceGeneralPage.OnDataSourceTypeChanged += delegate
            {
                OnDataSourceTypeUpdate();
            };
        }

        private void ChangeVisible()
        {
            if (_generalPage.DataSourceType == DataSourceConnectionType.External || _credentialsStep == null)
            {
                return;
            }
            // The provider kind is resolved from the general page's data source each time, so the
            // result follows the latest provider choice.
            SmartPanelProviderType typeProvider = DataSourceSmartPanelBuilder.GetTypeProvider(ServiceProvider, _generalPage.DataSource);
            WizardStep credentialsStep = _credentialsStep;
            SmartPanelProviderType smartPanelProviderType = typeProvider;
            bool visible;
            // The listed provider kinds hide the credentials step; every other kind, for example
            // SqlServer or Oracle, shows it.
            switch (smartPanelProviderType)
            {
            case SmartPanelProviderType.Json:
            case SmartPanelProviderType.Other:
            case SmartPanelProviderType.Xml:
            case SmartPanelProviderType.Csv:
            case SmartPanelProviderType.Excel:
            case SmartPanelProviderType.Sqlite:
                visible = false;
                break;
            default:
                visible = true;
                break;
            }
            credentialsStep.Visible = visible;
        }

        /// <summary>
        /// Switching to External drops the credentials step; switching to any other type builds a
        /// fresh one, replacing any step that already exists.
        /// </summary>
        private void OnDataSourceTypeUpdate()
        {
            if (_generalPage.DataSourceType == DataSourceConnectionType.External)
            {
                RemoveCredentialsPage();
            }
            else
            {
                CreateCredentialsPage();
            }
        }

        private void CreateCredentialsPage()
        {
            DataSourceCredentialsPage DataSourceCredentialsPage = new DataSourceCredentialsPage(ServiceProvider, _dataSource, _smartPanelMode);
            WizardStep WizardStep = new WizardStep(this, DataSourceCredentialsPage, DataSourceSmartPanel.DataSourceCredentialsPageTitle, DataSourceSmartPanel.DataSourceCredentialsName, DataSourceSmartPanel.Credential_16);
            // An existing credentials step is removed and disposed before the new one is added, so
            // Steps holds at most one credentials step.
            if (_credentialsStep != null)
            {
                RemoveCredentialsPage();
            }
            Steps.Add(WizardStep);
            _credentialsStep = WizardStep;
        }

        private void RemoveCredentialsPage()
        {
            int num = Steps.IndexOf(_credentialsStep);
            // The credentials step must be the last step; if another step follows it, the method
            // throws instead of reordering.
            if (num != Steps.Count - 1)
            {
                throw new InvalidOperationException();
            }
            if (num >= 0)
            {
                Steps.RemoveAt(num);
            }
            // Disposed and cleared so that ChangeVisible and later calls treat the step as absent.
            _credentialsStep.Dispose();
            _credentialsStep = null;
        }

        public override void Accept()
        {
            // Index zero is the general page that the constructor added first.
            DataSourcePageBase DataSourcePageBase = (DataSourcePageBase)Steps[0].Page;
            try
            {
                // Data sets are created or refreshed only when the general page reports that its
                // fields need updating.
                if (DataSourcePageBase is DataSourceGeneralPage DataSourceGeneralPage && DataSourceGeneralPage.NeedUpdateFields())
                {
                    DataSetUtils.CreateOrUpdateDataSetForDataSource(DataSourcePageBase.Report, DataSourcePageBase.DataSource);
                }
            }
            catch (DataSourceException)
            {
                // A DataSourceException gets a message naming the data source, and any other
                // exception shows its own message; in both cases the error is displayed and not
                // rethrown.
                ServiceProvider.GetService<System.Windows.Forms.Design.IUIService>().ShowDialog(new ArMessageBox(string.Format(CommonResources.XmlIsNotAccissibleAction, DataSourcePageBase.DataSource.Name), string.Format(CommonResources.XmlIsNotAccessibleReason, DataSourcePageBase.DataSource.Name), CommonResources.UpdateDataSetErrorTitle, System.Windows.Forms.MessageBoxIcon.Hand));
            }
            catch (Exception ex)
            {
                ServiceProvider.GetService<System.Windows.Forms.Design.IUIService>().ShowDialog(new ArMessageBox(ex.Message, CommonResources.ErrorUpdateDataSet, CommonResources.UpdateDataSetErrorTitle, System.Windows.Forms.MessageBoxIcon.Hand));
            }
        }
    }
}
