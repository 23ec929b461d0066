/*
 * Stores the connection string expression of an Excel data source unchanged. The constructor and
 * SetConnectionString both store the given expression, and ConnectionString returns it as-is. The
 * builder offers no advanced properties. Value changes reported by the base descriptor are passed
 * on as ConnectionPropertyChanged.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
  internal sealed class ExcelConnectionBuilder : BaseCustomTypeDescriptor, IConnectionBuilder, IDisposable
  {
    private ExpressionInfo _connectionString;

    public ExcelConnectionBuilder(ExpressionInfo connectionString)
    {
      _connectionString = connectionString;
      ParseConnectionString(_connectionString);
    }

    public event EventHandler ConnectionStringChanged;

    public event EventHandler ConnectionPropertyChanged;

    public ExpressionInfo ConnectionString => BuildConnectionString();

    private void ParseConnectionString(ExpressionInfo connectionString) => _connectionString = connectionString;

    private void OnConnectionPropertyChanged() => ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);

    private ExpressionInfo BuildConnectionString() => _connectionString;

    public override AdvancedPropertyInfo[] GetAdvancedProperties() => Array.Empty<AdvancedPropertyInfo>();

    protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e) => OnConnectionPropertyChanged();

    public void SetConnectionString(ExpressionInfo connectionString) => ParseConnectionString(connectionString);

    /// <summary>
    /// After this call ConnectionString returns null, and a later SetConnectionString stores a new
    /// value again.
    /// </summary>
    public void Dispose() => _connectionString = (ExpressionInfo) null;
  }
}
