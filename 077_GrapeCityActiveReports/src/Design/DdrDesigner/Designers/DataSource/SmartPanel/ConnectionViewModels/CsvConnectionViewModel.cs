/*
 * Serves CSV connections with its own model instead of deriving from the base connection model.
 * Every assignment to `ConnectionString`, whether from the view, from `SaveConnectionString` or
 * from a finished wizard, writes to the builder. It then saves the builder's expression to the
 * data source and raises notifications for the string and the validate button.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    internal class CsvConnectionViewModel : ActiveModel, IConnectionWithWizardViewModel
    {
        private readonly CsvConnectionBuilder _connectionBuilder;
        private readonly Action<Action<DataSource>> _updateDataSourceAction;
        private readonly Func<string, ResourceLocator, WizardResult> _runWizardFunc;

        public CsvConnectionViewModel(CsvConnectionBuilder connectionStringBuilder, DataSource dataSource, Action<Action<DataSource>> updateDataSourceAction, Func<string, ResourceLocator, WizardResult> runWizardFunc)
        {
            _connectionBuilder = connectionStringBuilder;
            _updateDataSourceAction = updateDataSourceAction;
            _runWizardFunc = runWizardFunc;
            DataSource = dataSource;
        }

        /// <summary>
        /// The wizard gets the builder's string evaluated as a constant. A cancelled result leaves
        /// everything unchanged, and any other result goes through the full setter path.
        /// </summary>
        public void RunWizard(ResourceLocator reportFile)
        {
            var wizardResult = _runWizardFunc(_connectionBuilder.ConnectionString.EvalConstString(), reportFile);
            if (wizardResult.Cancelled)
                return;
            ConnectionString = wizardResult.ConnectionString;
        }

        /// <summary>
        /// The edit button is shown in every case.
        /// </summary>
        public bool EditButtonVisible => true;
        public DataSource DataSource { get; }

        public bool ValidateButtonEnabled => _connectionBuilder.ConnectionString.IsConstant;

        public void SaveConnectionString(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString
        {
            // An empty builder expression is shown as an empty string, and any other expression as
            // its text.
            get => !DesignerHelpers.IsEmptyExpression(_connectionBuilder.ConnectionString) ? _connectionBuilder.ConnectionString.ToString() : string.Empty;
            set
            {
                // The setter has no equality check, so assigning the current value again still
                // saves and raises both notifications.
                _connectionBuilder.ConnectionString = value;
                SaveConnectionStringToDataSource(_connectionBuilder.ConnectionString);
                RaisePropertyChanged(nameof(ConnectionString));
                RaisePropertyChanged(nameof(ValidateButtonEnabled));
            }
        }

        private void SaveConnectionStringToDataSource(ExpressionInfo connectionString)
        {
            // With no update action, nothing is written to the data source.
            _updateDataSourceAction?.Invoke(item =>
            {
                item.ConnectionProperties.ConnectString = connectionString;
            });
        }
    }
}
