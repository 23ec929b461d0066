/*
 * Holds the connection string of a CSV data source as an expression that the designer can replace
 * directly or through a modal editor dialog. The wizard action evaluates the current expression to
 * text and opens the editor with that text. If the user confirms, the returned text is parsed back
 * into an expression, which ConnectionString then returns. When an advanced property value changes
 * in the base descriptor, the change is passed on as ConnectionPropertyChanged.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor;
using GrapeCity.ActiveReports.Design.Controls.DataSourceEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
  internal sealed class CsvConnectionBuilder : BaseCustomTypeDescriptor, IConnectionBuilder, IDisposable
  {
    private IExpressionEvaluatorService _eval;
    private ExpressionInfo _connectionString;
    private readonly ResourceLocator _resourceLocator;

    public event EventHandler ConnectionStringChanged;

    public event EventHandler ConnectionPropertyChanged;

    /// <summary>
    /// Starts from an empty string expression and gets the evaluator and resource locator from the
    /// provider; because of the as-casts, a service that is missing or of the wrong type arrives as
    /// null.
    /// </summary>
    public CsvConnectionBuilder(IServiceProvider serviceProvider)
      : this(ExpressionInfo.EmptyString, serviceProvider.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService, serviceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator)
    {
    }

    public CsvConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService eval, ResourceLocator resourceLocator)
    {
      _eval = eval;
      _resourceLocator = resourceLocator;
      ParseConnectionString(connectionString);
    }

    public ExpressionInfo ConnectionString => BuildConnectionString();

    private void ParseConnectionString(ExpressionInfo connectionString) => _connectionString = connectionString;

    private void OnConnectionPropertyChanged() => ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);

    private ExpressionInfo BuildConnectionString() => _connectionString;

    public override AdvancedPropertyInfo[] GetAdvancedProperties() => Array.Empty<AdvancedPropertyInfo>();

    /// <summary>
    /// The closure reads the field each time it runs, so every run opens a fresh dialog seeded with
    /// the expression current at that moment.
    /// </summary>
    public Action GetWizardAction()
    {
      return () =>
        {
          // If evaluation yields null, the ?. passes null to the form instead of calling ToString.
          CsvConnectionStringEditorForm csvConnectionStringEditorForm = new CsvConnectionStringEditorForm(_eval.Evaluate(_connectionString)?.ToString(), _resourceLocator);
          // Cancel, or any other result except OK, leaves the stored expression unchanged.
          if (csvConnectionStringEditorForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            return;
          _connectionString = ExpressionInfo.Parse(csvConnectionStringEditorForm.ConnectionString);
        };
    }

    protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e) => OnConnectionPropertyChanged();

    public void SetConnectionString(ExpressionInfo connectionString) => ParseConnectionString(connectionString);

    public void Dispose() => _connectionString = (ExpressionInfo) null;
  }
}
