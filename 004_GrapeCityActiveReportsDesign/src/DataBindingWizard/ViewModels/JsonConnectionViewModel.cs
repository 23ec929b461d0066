/*
 * Holds the path or address of a JSON source and builds its connection string. The path can be
 * typed in or filled from a report parameter through the injected selector.
 */
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
  using GrapeCity.ActiveReports.PageReportModel;

  internal class JsonConnectionViewModel : ActiveModel
  {
    private string _path;
    private Action<Action<ParameterInfo>, string> _selectParameterFn;

    public string Path
    {
      get => _path;
      set
      {
        SetProperty(ref _path, value);
      }
    }

    public string ConnectionString => BuildConnectionString().ToString();
    public JsonConnectionViewModel(Action<Action<ParameterInfo>, string> selectParameter)
    {
      _selectParameterFn = selectParameter;
    }

    public JsonConnectionString BuildConnectionString()
    {
      if (Uri.TryCreate(Path, UriKind.Absolute, out Uri uri))
      {
        return new JsonConnectionString() { Uri = uri.ToString() };
      }
      return new JsonConnectionString() { Uri = Path };
    }

    /// <summary>
    /// The callback writes the chosen parameter's display value into Path.
    /// </summary>
    public void SelectPathParameter()
    {
      _selectParameterFn.Invoke(
        parameter =>
          Path = parameter.DisplayValue,
        "Path");
    }

  }
}
