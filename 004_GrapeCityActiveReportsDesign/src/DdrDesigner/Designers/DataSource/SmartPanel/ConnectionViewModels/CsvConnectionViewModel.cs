/*
 * Connection view model for CSV sources, whose string is either typed directly or produced by a
 * wizard. It keeps no cached text: ConnectionString reads the builder on every get, and every set
 * writes the builder, saves to the data source through the update action and notifies the view.
 * The wizard is an injected function that takes the current string and a resource locator and
 * returns a WizardResult.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using ResourceLocator = GrapeCity.ActiveReports.ResourceLocator;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal class CsvConnectionViewModel : ActiveModel, IConnectionWithWizardViewModel
    {
        private CsvConnectionBuilder _csvConnectionBuilder;
        private readonly Action<Action<DataSource>> _updateDataSourceAction;
        private readonly Func<string, ResourceLocator, WizardResult> _runWizardFunc;

        public CsvConnectionViewModel(
            CsvConnectionBuilder builder,
            DataSource dataSource,
            Action<Action<DataSource>> updateDataSourceAction,
            Func<string, ResourceLocator, WizardResult> runWizard)
        {
            this._csvConnectionBuilder = builder;
            // This may be null, and then the ?. in SaveConnectionStringToDataSource skips the
            // save; there is no fallback to DataSource.
            this._updateDataSourceAction = updateDataSourceAction;
            this._runWizardFunc = runWizard;
            this.DataSource = dataSource;
        }

        public void RunWizard(ResourceLocator resourceLocator)
        {
            // The wizard receives the builder's string evaluated as a constant. A cancelled result
            // leaves the builder and the data source untouched.
            var result = this._runWizardFunc.Invoke(this._csvConnectionBuilder.ConnectionString.EvalConstString(),
                resourceLocator);
            if (result.Cancelled) return;
            // The result goes through the setter, so it is saved and both properties are notified.
            this.ConnectionString = result.ConnectionString;
        }

        public bool EditButtonVisible => true;

        public DataSource DataSource { get; }

        public bool ValidateButtonEnabled => this._csvConnectionBuilder.ConnectionString.IsConstant;

        public void SaveConnectionString(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public string ConnectionString
        {
            // An empty builder expression is shown as an empty string instead of the expression's
            // own text.
            get => DesignerUtilities.IsEmptyExpression(this._csvConnectionBuilder.ConnectionString) ? string.Empty : this._csvConnectionBuilder.ConnectionString.ToString();
            set
            {
                // There is no equality check, so assigning the same text still saves and raises
                // both notifications.
                this._csvConnectionBuilder.ConnectionString = (Enterprise.Data.Expressions.ExpressionInfo)value;
                this.SaveConnectionStringToDataSource(this._csvConnectionBuilder.ConnectionString);
                this.RaisePropertyChanged("ConnectionString");
                this.RaisePropertyChanged("ValidateButtonEnabled");
            }
        }

        private void SaveConnectionStringToDataSource(Enterprise.Data.Expressions.ExpressionInfo connectionString)
        {
            this._updateDataSourceAction?.Invoke(dataSource => dataSource.ConnectionProperties.ConnectString = connectionString);
        }
    }

    /// <summary>
    /// Outcome of the wizard: Cancel has Cancelled set to true and no string, and OkResult carries
    /// the string with Cancelled false.
    /// </summary>
    internal class WizardResult
    {
        /// <summary>
        /// Each access builds a new instance.
        /// </summary>
        public static WizardResult Cancel => new() { Cancelled = true };

        public static WizardResult OkResult(string connectionString) => new() { ConnectionString = connectionString };

        public string ConnectionString { get; private set; }

        public bool Cancelled { get; private set; }
    }
}
