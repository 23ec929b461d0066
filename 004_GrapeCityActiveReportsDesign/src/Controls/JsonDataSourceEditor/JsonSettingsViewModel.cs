/*
 * Edits the settings of a JSON data source, writing each property straight through to the shared
 * JsonConnectionString. Each edit clears IsValid, which bumps a version counter. Validate builds
 * QueryParameters from the current settings and passes them to JsonValidator with failure and
 * success callbacks. A success callback is applied only if no edit happened after the check began,
 * judged by comparing versions. On success, a file URI turns remote settings off and clears the
 * method, body and headers. The _internalChange flag suppresses query validation and the body
 * reset while the view model changes its own values.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.BI.Data.DataProviders.Json;

internal class JsonSettingsViewModel : ViewModelBase
{
	public event System.EventHandler? Validating;

	public event System.EventHandler? Validated;

	private readonly GrapeCity.BI.Data.DataProviders.Json.JsonConnectionString _connectionString;
	private readonly GrapeCity.ActiveReports.ResourceLocator _resourceLocator;
	private readonly Action<string, string> _setError;
	private readonly Action<Exception> _onException;
	private bool _internalChange;
	private bool _isEnabledRequestBody;
	private bool _isValid;
	private int _validationVersion;

	public BindingList<HttpHeaderViewModel> HttpHeaders { get; } = new();

	private bool _isEnabledRemoteSettings = true;

	public JsonSettingsViewModel(JsonConnectionString connectionString, GrapeCity.ActiveReports.ResourceLocator resourceLocator, Action<string, string> setError, Action<Exception> onException)
	{
		_connectionString = connectionString;
		_resourceLocator = resourceLocator;
		_setError = setError;
		_onException = onException;

		if (!string.IsNullOrEmpty(_connectionString.Headers))
		{
			// Stored headers are read as a JSON object mapping each header name to its value.
			var dictionary = JsonSerializer.Deserialize<Dictionary<string, string>>(_connectionString.Headers);

			if (dictionary != null)
			{
				foreach (var item in dictionary)
				{
					HttpHeaders.Add(new HttpHeaderViewModel { Name = item.Key, Value = item.Value });
				}
			}
		}

		// The handler is attached after the initial load, so loading saved headers neither clears
		// IsValid nor rewrites Headers.
		HttpHeaders.ListChanged += (sender, args) =>
		{
			IsValid = false;
			// Rows with a null name or value are left out, and for a duplicate name the last row
			// wins.
			var dictionary = HttpHeaders
				.Where(v => v.Name != null && v.Value != null)
				.GroupBy(v => v.Name)
				.ToDictionary(g => g.Key, g => g.Last().Value);

			// With no usable rows, Headers becomes an empty string rather than "{}", which matches
			// the IsNullOrEmpty check on load.
			if (dictionary.Count > 0)
			{
				var jsonHeaders = JsonSerializer.Serialize(dictionary);
				_connectionString.Headers = jsonHeaders;
			}
			else
			{
				_connectionString.Headers = string.Empty;
			}
		};
	}

	public string HttpMethod
	{
		get
		{
			// A null method reads as GET, and a stored method is upper-cased, so "post" reads as
			// "POST".
			return _connectionString?.Method?.ToUpper() ?? "GET";
		}
		set
		{
			// GET in any case is stored as null. For example, "get" is stored as null and reads
			// back as "GET".
			_connectionString.Method = string.Equals(value, "GET", StringComparison.OrdinalIgnoreCase) ? null : value;

			ValidateHttpMethod(value);

			IsValid = false;

			this.OnPropertyChanged(nameof(HttpMethod));
		}
	}

	public string DataPath
	{
		get
		{
			return _connectionString.Uri;
		}
		set
		{
			_connectionString.Uri = value.Trim();
			IsValid = false;
			this.OnPropertyChanged(nameof(DataPath));
		}
	}

	public string RequestBody
	{
		get
		{
			return _connectionString.Body;
		}
		set
		{
			_connectionString.Body = value;
			ValidateRequestBody(_connectionString.Body);
			IsValid = false;
			OnPropertyChanged(nameof(RequestBody));
		}
	}

	public bool IsEnabledRequestBody
	{
		get
		{
			return _isEnabledRequestBody;
		}
		set
		{
			_isEnabledRequestBody = value;
			OnPropertyChanged(nameof(IsEnabledRequestBody));
		}
	}

	public bool IsEnabledRemoteSettings
	{
		get
		{
			return _isEnabledRemoteSettings;
		}
		set
		{
			_isEnabledRemoteSettings = value;
			// Re-running the method check keeps the body enablement and clearing in step with the
			// current method.
			ValidateHttpMethod(HttpMethod);
			OnPropertyChanged(nameof(IsEnabledRemoteSettings));
		}
	}

	public bool IsValid
	{
		get => _isValid;
		private set
		{
			_isValid = value;
			// Only invalidation bumps the version, so a callback that captured the version before
			// an edit sees a mismatch.
			if (!value)
				_validationVersion++;
			OnPropertyChanged(nameof(IsValid));
		}
	}

	public void Validate()
	{
		// Nothing has changed since the last successful check, so no new request is made.
		if (IsValid)
			return;

		ValidateHttpMethod(HttpMethod);
		ValidateRequestBody(RequestBody);

		var dictionary = HttpHeaders.Where(v => v.Name != null && v.Value != null).GroupBy(v => v.Name).ToDictionary(g => g.Key, g => g.Last().Value);

		// The raw Method is passed on, which is null for GET, not the GET that HttpMethod
		// displays.
		var query = new QueryParameters(_connectionString.Uri, _connectionString.Method, dictionary, _connectionString.Body);
		ValidateQuery(query);
	}


	private void ResetRemoteSettings()
	{
		// Under the flag, ValidateHttpMethod skips its own body reset and ValidateQuery returns
		// early. The finally block clears the flag even if a setter throws.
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

	private void ValidateHttpMethod(string? value)
	{
		IsEnabledRequestBody = string.Equals(value, "POST",StringComparison.OrdinalIgnoreCase);
		if (!IsEnabledRequestBody)
		{
			// Outside an internal reset, the body is cleared under the flag, because only POST
			// takes a body.
			if (!_internalChange)
			{
				_internalChange = true;
				RequestBody = null;
				_internalChange = false;
			}
		}
	}

	private void ValidateQuery(QueryParameters parameters)
	{
		if (_internalChange)
			return;
		Validating?.Invoke(this, System.EventArgs.Empty);
		try
		{
			var isFile = CheckIsFile(parameters.Uri);
			// The captured version lets the success callback detect edits made while validation
			// ran.
			var version = _validationVersion;
			
			JsonValidator.ValidateQuery(parameters, OnValidationFailed,
				() =>
				{
					if (version == _validationVersion)
						OnValidationSuccess(isFile);
					else
						Validated?.Invoke(this, System.EventArgs.Empty);
				}, _resourceLocator, true, true);
		}
		catch (Exception ex)
		{
			_onException?.Invoke(ex);
		}
	}

	private void OnValidationSuccess(bool isFile)
	{
		Validated?.Invoke(this, System.EventArgs.Empty);
		if (isFile)
		{
			// File sources take no method, body or headers.
			IsEnabledRemoteSettings = false;
			ResetRemoteSettings();
		}
		else
		{
			IsEnabledRemoteSettings = true;
		}
		_setError(string.Empty, "textBoxFilePath");
		// IsValid is set after ResetRemoteSettings, whose setters and header clearing mark the
		// state invalid again.
		IsValid = true;
		OnPropertyChanged(nameof(DataPath));
	}

	private void OnValidationFailed(string errorMessage)
	{
		Validated?.Invoke(this, System.EventArgs.Empty);
		_setError(errorMessage, "textBoxFilePath");
		OnPropertyChanged(nameof(DataPath));
	}

	private static bool CheckIsFile(string path)
	{
		if (string.IsNullOrEmpty(path)) return false;
		
		// Relative paths fail the absolute parse and so count as not files. For example, an http
		// URL parses but is not a file.
		if (Uri.TryCreate(path, UriKind.Absolute, out var uri))
		{
			if (uri.IsFile)
			{
				return true;
			}
		}

		return false;
	}

	private void ValidateRequestBody(string value)
	{
		try
		{
			// An empty body counts as valid, and a body that fails to parse raises the
			// invalid-body error.
			if (!string.IsNullOrEmpty(value))
			{
				JsonDocument.Parse(value);
			}
			_setError(string.Empty, "textBoxRequestBody");
		}
		catch
		{
			_setError(CommonResources.JsonBodyInvalid, "textBoxRequestBody");
		}
	}
}
