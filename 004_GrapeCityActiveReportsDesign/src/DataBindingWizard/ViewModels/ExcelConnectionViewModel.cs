/*
 * Holds the file path for an Excel connection and turns it into a connection string through the
 * injected provider factory. The path can be typed in or filled from a report parameter through
 * the injected selector callback.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using System;
  using System.Data.Common;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Viewer.Common;
  using GrapeCity.Viewer.Common;
  using GrapeCity.Viewer.Common.Model;

  internal class ExcelConnectionViewModel : ActiveModel
  {
    private string _path;
    private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
    private readonly DbProviderFactory _dbFactory;
    public string Path
    {
      get => _path;
      set => SetProperty(ref _path, value);
    }

    public string ConnectionString => BuildConnectionString();

    public ExcelConnectionViewModel(Action<Action<ParameterInfo>, string> selectParameter, DbProviderFactory dbFactory)
    {
      _selectParameterFn = selectParameter;
      _dbFactory = dbFactory;
    }

    /// <summary>
    /// Returns an empty string when no factory was supplied. Otherwise the factory's builder gets
    /// the current Path under the DataSource key, and its text form is the result; ConnectionString
    /// recomputes it on each read.
    /// </summary>
    private string BuildConnectionString()
    {
      if (_dbFactory == null)
        return string.Empty;
      var connectionStringBuilder = _dbFactory.CreateConnectionStringBuilder();
      connectionStringBuilder["DataSource"] = Path;
      return connectionStringBuilder.ConnectionString;
    }

    /// <summary>
    /// Asks the selector for a parameter under the name Path; the callback it receives writes that
    /// parameter's display value into Path.
    /// </summary>
    public void SelectPathParameter()
    {
      _selectParameterFn(
        parameter =>
          Path = parameter.DisplayValue,
        "Path");
    }
  }
}
