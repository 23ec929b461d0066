/*
 * Backs a JSON data source dialog with a connection string, a JSON path and two source-mode flags,
 * External and Embedded. Setting the connection string parses it, enables the path button when it
 * carries a Uri or inline Data, and sets the mode flags from whether Data is present. Flipping a
 * mode flag directly clears both the connection string and the path. The `_disableReset` guard
 * stops those parse-driven flag changes from wiping the string that was just set.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;

internal class JsonDataSourceViewModel : ViewModelBase
{
    private string _connectionString;
    private string _jsonPath;
    private bool _external;
    private bool _embedded;
    private bool _jsonPathButtonEnabled;
    /// <summary>
    /// True only while ValidateConnectionString sets the mode flags, so ResetSettings does nothing
    /// during that window.
    /// </summary>
    private bool _disableReset;

    public string ConnectionString
    {
        get => _connectionString;
        set
        {
            _connectionString = value;
            ValidateConnectionString();
            OnPropertyChanged(nameof(ConnectionString));
        }
    }

    public string JsonPath
    {
        get => _jsonPath;
        set
        {
            _jsonPath = value;
            OnPropertyChanged(nameof(JsonPath));
        }
    }

    public bool External
    {
        get => _external;
        set
        {
            // An unchanged value returns early, with no reset and no notification.
            if (_external == value) return;
            _external = value;
            ResetSettings();
            OnPropertyChanged(nameof(External));
        }
    }

    public bool Embedded
    {
        get => _embedded;
        set
        {
            if (_embedded == value) return;
            _embedded = value;
            ResetSettings();
            OnPropertyChanged(nameof(Embedded));
        }
    }

    public bool JsonPathButtonEnabled
    {
        get => _jsonPathButtonEnabled;
        set
        {
            _jsonPathButtonEnabled = value;
            OnPropertyChanged(nameof(JsonPathButtonEnabled));
        }
    }

    private void ValidateConnectionString()
    {
        try
        {
            // A parse failure goes to the catch block, which only disables the path button and
            // leaves the flags and the string as they were.
            var jsonConnectionString = JsonConnectionString.FromString(ConnectionString);
            JsonPathButtonEnabled = !string.IsNullOrEmpty(jsonConnectionString.Uri) ||
                                    jsonConnectionString.Data != null;
            _disableReset = true;
            // For example, a string with Data makes Embedded true and External false, and neither
            // setter clears `_connectionString`.
            Embedded = jsonConnectionString.Data != null;
            External = jsonConnectionString.Data == null;
            _disableReset = false;
        }
        catch
        {
            JsonPathButtonEnabled = false;
        }
    }

    private void ResetSettings()
    {
        if (_disableReset)
            return;
        // Writes the field rather than the property, so clearing does not run validation again.
        _connectionString = string.Empty;
        OnPropertyChanged(nameof(ConnectionString));
        JsonPath = string.Empty;
    }
}
