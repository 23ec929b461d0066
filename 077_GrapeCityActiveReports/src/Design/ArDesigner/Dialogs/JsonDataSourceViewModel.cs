/*
 * Holds the state behind the JSON data source control and raises change notifications for its
 * bindings. Setting ConnectionString parses it, enables the path button when a URI or Data is
 * present, and sets Embedded or External from whether Data exists. A user-driven change of either
 * flag clears the connection string and path, while _disableReset keeps parse-driven flag changes
 * from wiping the value just set.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal class JsonDataSourceViewModel : NotifyPropertyChangedBase
	{
		private string _connectionString;
		private string _jsonPath;
		private bool _external;
		private bool _embedded;

		private bool _jsonPathButtonEnabled;
		private bool _disableReset;

		public string ConnectionString
		{
			get { return _connectionString; }
			set
			{
				_connectionString = value;
				// Validation runs before the notification, so listeners see the updated flags
				// along with the new string.
				ValidateConnectionString();
				OnPropertyChanged("ConnectionString");
			}
		}

		public string JsonPath
		{
			get { return _jsonPath; }
			set
			{
				_jsonPath = value;
				OnPropertyChanged("JsonPath");
			}
		}

		public bool External
		{
			get { return _external; }
			set
			{
				// Assigning the current value does nothing, so re-checking the selected option
				// never clears the settings.
				if (_external != value)
				{
					_external = value;
					ResetSettings();
					OnPropertyChanged("External");
				}
			}
		}

		public bool Embedded
		{
			get { return _embedded; }
			set
			{
				if (_embedded != value)
				{
					_embedded = value;
					ResetSettings();
					OnPropertyChanged("Embedded");
				}
			}
		}

		public bool JsonPathButtonEnabled
		{
			get { return _jsonPathButtonEnabled; }
			set
			{
				_jsonPathButtonEnabled = value;
				OnPropertyChanged("JsonPathButtonEnabled");
			}
		}

		private void ValidateConnectionString()
		{
			try
			{
				var connectionString = JsonConnectionString.FromString(ConnectionString);
				// For example, a string with Data and no URI enables the button and gives Embedded
				// true and External false.
				JsonPathButtonEnabled = !string.IsNullOrEmpty(connectionString.Uri) || connectionString.Data != null;

				_disableReset = true;
				Embedded = connectionString.Data != null;
				External = connectionString.Data == null;

				_disableReset = false;
			}
			catch
			{
				// An unparseable string only disables the path button and leaves the radio flags
				// as they were.
				JsonPathButtonEnabled = false;
			}
		}

		private void ResetSettings()
		{
			if (_disableReset)
				return;
			// The field is written directly so the empty string is not re-parsed, and the change
			// notification is raised by hand instead.
			_connectionString = string.Empty;
			OnPropertyChanged("ConnectionString");
			JsonPath = string.Empty;
		}
	}
}
