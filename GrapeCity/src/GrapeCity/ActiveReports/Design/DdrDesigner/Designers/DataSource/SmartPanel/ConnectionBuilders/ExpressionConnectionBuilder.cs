/*
 * Wraps a CustomExpressionConnectionStringBuilder that the parameterless constructor creates, and
 * passes all connection string storage and building to it. Setting the string, through the
 * property or SetConnectionString, forwards the value to the inner builder and raises
 * ConnectionStringChanged. Reading the string asks the inner builder to build it. After Dispose
 * drops the inner builder, reads return ExpressionInfo.EmptyString and writes are ignored without
 * raising an event.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
  internal sealed class ExpressionConnectionBuilder : BaseCustomTypeDescriptor, IConnectionBuilder, IDisposable
  {
    private ICustomConnectionStringBuilder _customConnectionStringBuilder;

    /// <summary>
    /// Chains to the parameterless constructor first, so the inner builder exists before
    /// SetConnectionString runs; otherwise the null guard would discard the initial value.
    /// </summary>
    public ExpressionConnectionBuilder(ExpressionInfo connectionString)
      : this()
    {
      SetConnectionString(connectionString);
    }

    public ExpressionConnectionBuilder() => _customConnectionStringBuilder = (ICustomConnectionStringBuilder) new CustomExpressionConnectionStringBuilder();

    public ExpressionInfo ConnectionString
    {
      get => _customConnectionStringBuilder == null ? ExpressionInfo.EmptyString : (ExpressionInfo) _customConnectionStringBuilder.BuildConnectionString();
      set => SetConnectionString(value);
    }

    public event EventHandler ConnectionStringChanged;

    public event EventHandler ConnectionPropertyChanged;

    public void Dispose() => _customConnectionStringBuilder = (ICustomConnectionStringBuilder) null;

    public void SetConnectionString(ExpressionInfo connectionString)
    {
      // A disposed builder ignores the call and raises no ConnectionStringChanged.
      if (_customConnectionStringBuilder == null)
        return;
      _customConnectionStringBuilder.SetConnectionString(connectionString);
      OnConnectionStringChanged();
    }

    private void OnConnectionPropertyChanged() => ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);

    private void OnConnectionStringChanged() => ConnectionStringChanged?.Invoke(this, EventArgs.Empty);

    protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e) => OnConnectionPropertyChanged();
  }
}
