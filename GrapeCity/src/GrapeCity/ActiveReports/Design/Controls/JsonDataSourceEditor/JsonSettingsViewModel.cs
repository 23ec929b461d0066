/*
 * Backs the JSON connection editor by reading and writing its properties straight into a shared
 * JsonConnectionString, keeping the header list serialized as a JSON object in Headers. Every edit
 * sets IsValid to false, which bumps a version counter. Validate checks the method and body
 * locally, then hands a QueryParameters to JsonValidator; a success callback is ignored if an edit
 * arrived after the check began. A successful check on a local file URI disables and clears the
 * method, body and headers. Field errors go to the setError callback, keyed by the form's field
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
  internal class JsonSettingsViewModel : ViewModelBase
  {
    #region Fields

    private readonly JsonConnectionString _connectionString;
    private readonly ResourceLocator? _resourceLocator;
    private readonly Action<string, string> _setError;
    private readonly Action<Exception> _onException;
    /// <summary>
    /// Set while the model changes its own properties; ValidateQuery then returns early and
    /// ValidateHttpMethod leaves the body alone.
    /// </summary>
    private bool _internalChange;
    #endregion

    public event EventHandler Validating;
    public event EventHandler Validated;

    public BindingList<HttpHeaderViewModel> HttpHeaders { get; } = new BindingList<HttpHeaderViewModel>();

    public JsonSettingsViewModel(JsonConnectionString connectionString, ResourceLocator? resourceLocator,
      Action<string, string> setError,
      Action<Exception> onException)
    {
      _connectionString = connectionString;
      _resourceLocator = resourceLocator;
      _setError = setError;
      _onException = onException;
      if (!string.IsNullOrEmpty(_connectionString.Headers))
      {
        // Headers must be a JSON object of string pairs; malformed JSON makes the deserializer
        // throw out of this constructor.
        var headers = JsonSerializer.Deserialize<Dictionary<string, string>>(_connectionString.Headers);
        if (headers != null)
        {
          foreach (var header in headers)
          {
            HttpHeaders.Add(new HttpHeaderViewModel() { Name = header.Key, Value = header.Value });
          }
        }

      }

      // Subscribed only after the initial load, so loading existing headers neither invalidates
      // nor rewrites Headers. Example: rows (A,1), (A,2) and (B,null) serialize to {"A":"2"}, and
      // an empty result stores an empty string.
      HttpHeaders.ListChanged += (s, e) =>
      {
        IsValid = false;
        // Rows with a null name or value are left out; for a duplicate name the last row wins.
        var headers = HttpHeaders
          .Where(f => f.Name != null && f.Value != null)
          .GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.Last().Value);
        if (headers.Count > 0)
        {
          var header = JsonSerializer.Serialize(headers);
          _connectionString.Headers = header;
        }
        else
          _connectionString.Headers = string.Empty;
      };
    }

    public string HttpMethod
    {
      // GET is stored as a null Method, so null reads back as "GET"; other stored values are
      // upper-cased on read.
      get { return _connectionString?.Method?.ToUpper() ?? "GET"; }
      set
      {
        // "get" and null are both stored as null, while "POST" is stored as given.
        _connectionString.Method = string.Equals(value, "GET", StringComparison.OrdinalIgnoreCase) ? null : value;
        ValidateHttpMethod(value);
        IsValid = false;
        OnPropertyChanged();
      }
    }

    public string DataPath
    {
      get => _connectionString.Uri;
      set
      {
        _connectionString.Uri = value.Trim();
        IsValid = false;
        OnPropertyChanged();
      }
    }

    public string RequestBody
    {
      get => _connectionString.Body;
      set
      {
        _connectionString.Body = value;
        // Sets only the error icon; invalid JSON is still stored.
        ValidateRequestBody(_connectionString.Body);
        IsValid = false;
        OnPropertyChanged();
      }
    }

    private bool _isEnabledRequestBody;
    public bool IsEnabledRequestBody
    {
      get { return _isEnabledRequestBody; }
      set
      {
        _isEnabledRequestBody = value;
        OnPropertyChanged();
      }
    }

    private bool _isEnabledRemoteSettings = true;
    public bool IsEnabledRemoteSettings
    {
      get { return _isEnabledRemoteSettings; }
      set
      {
        _isEnabledRemoteSettings = value;
        // Re-derives IsEnabledRequestBody from the current method.
        ValidateHttpMethod(HttpMethod);
        OnPropertyChanged();
      }
    }

    private bool _isValid;
    private int _validationVersion;
    public bool IsValid
    {
      get { return _isValid; }
      private set
      {
        _isValid = value;
        // Increments even when IsValid is already false, so a pending check can tell that any edit
        // happened after it started.
        if (!value)
          _validationVersion++;
        OnPropertyChanged();
      }
    }

    #region Methods

    public void Validate()
    {
      // Repeated calls with no edit in between do nothing.
      if (IsValid)
        return;

      ValidateHttpMethod(HttpMethod);
      ValidateRequestBody(RequestBody);

      // Applies the same filtering and last-wins rule as the ListChanged handler.
      var headers = HttpHeaders
        .Where(a => a.Name != null && a.Value != null)
        .GroupBy(a => a.Name).ToDictionary(g => g.Key, g => g.Last().Value);

      var parameters = new QueryParameters(_connectionString.Uri,
        _connectionString.Method,
        headers,
        _connectionString.Body,
        null);

      ValidateQuery(parameters);
    }

    private void ResetRemoteSettings()
    {
      // The setters and Clear still set IsValid to false, which is why OnValidationSuccess sets
      // IsValid only after calling this; the finally block restores the flag even if a setter
      // throws.
      _internalChange = true;
      try
      {
        RequestBody = null;
        HttpMethod = null;
        HttpHeaders.Clear();
      }
      finally
      {
        _internalChange = false;
      }
    }

    private void ValidateHttpMethod(string? httpMethod)
    {
      // Only POST enables the body; for any other method the body is cleared unless an internal
      // change is already under way.
      IsEnabledRequestBody = string.Equals(httpMethod, "POST", StringComparison.OrdinalIgnoreCase);
      if (!IsEnabledRequestBody && !_internalChange)
      {
        _internalChange = true;
        RequestBody = null;
        _internalChange = false;
      }
    }

    private void ValidateQuery(QueryParameters parameters)
    {
      if (_internalChange)
        return;

      Validating?.Invoke(this, EventArgs.Empty);

      var isFile = CheckIsFile(parameters.Uri);
      // Captured before the call so that the success callback can compare it against later edits.
      var version = _validationVersion;

      try
      {
        JsonValidator.ValidateQuery(parameters, OnValidationFailed, () =>
        {
          // An edit made while a deferred check ran leaves the new settings unchecked.
          if (version == _validationVersion)
            OnValidationSuccess(isFile);
          else
            Validated?.Invoke(this, EventArgs.Empty);
        }, _resourceLocator, true);
      }
      catch (Exception e)
      {
        _onException?.Invoke(e);
      }
    }

    private void OnValidationSuccess(bool isFile)
    {
      Validated?.Invoke(this, EventArgs.Empty);

      // A file URI needs no HTTP settings, so they are disabled and reset.
      if (isFile)
      {
        IsEnabledRemoteSettings = false;
        ResetRemoteSettings();
      }
      else
      {
        IsEnabledRemoteSettings = true;
      }

      _setError("", "textBoxFilePath");
      IsValid = true;
      // Raising this refreshes the bound path box after its error has changed.
      OnPropertyChanged(nameof(DataPath));
    }

    private void OnValidationFailed(string errorMessage)
    {
      Validated?.Invoke(this, EventArgs.Empty);

      // The failure is always shown on the path box, whatever its cause.
      _setError(errorMessage, "textBoxFilePath");
      OnPropertyChanged(nameof(DataPath));
    }

    /// <summary>
    /// Only an absolute file-scheme URI counts; "C:\data.json" returns true, while "data.json" and
    /// http addresses return false.
    /// </summary>
    private static bool CheckIsFile(string uri)
    {
      if (string.IsNullOrEmpty(uri))
        return false;

      if (Uri.TryCreate(uri, UriKind.Absolute, out var source))
      {
        if (source.IsFile)
          return true;
      }

      return false;
    }

    private void ValidateRequestBody(string? requestBody)
    {
      try
      {
        // A null or empty body counts as valid; otherwise it must parse as JSON, so "{a:1}" fails.
        if (!string.IsNullOrEmpty(requestBody))
          JsonDocument.Parse(requestBody);

        _setError("", "textBoxRequestBody");
      }
      catch
      {
        _setError(CommonResources.JsonBodyInvalid, "textBoxRequestBody");
      }
    }

    #endregion
  }
}
