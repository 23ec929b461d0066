/*
 * Holds the JSON data source settings and raises change notifications for bound controls. Setting
 * ConnectionString reparses it to enable the path button and select Embedded or External, while a
 * user's change of source type clears the connection string and path.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
	internal class JsonDataSourceViewModel : ViewModelBase
	{
		private string _connectionString;
		private string _jsonPath;
		private bool _external;
		private bool _embedded;
		private bool _jsonPathButtonEnabled;
		private bool _disableReset;

		public string ConnectionString
		{
			get => _connectionString;
			set
			{
				_connectionString = value;
				ValidateConnectionString();
				OnPropertyChanged("ConnectionString");
			}
		}
		public string JsonPath
		{
			get => _jsonPath;
			set
			{
				_jsonPath = value;
				OnPropertyChanged("JsonPath");
			}
		}
		public bool External
		{
			get => _external;
			set
			{
				// Only a real change resets settings, so re-setting the same value during parsing
				// leaves the string intact.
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
			get => _embedded;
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
			get
			{
				return _jsonPathButtonEnabled;
			}
			set
			{
				_jsonPathButtonEnabled = value;
				OnPropertyChanged("JsonPathButtonEnabled");
			}
		}

		/// <summary>
		/// _disableReset suppresses ResetSettings while the radio flags are synced, so a newly
		/// parsed string is not wiped; parse failure disables the path button and leaves the flags
		/// unchanged.
		/// </summary>
		private void ValidateConnectionString()
		{
			try
			{
				var cs = JsonConnectionString.FromString(ConnectionString);
				JsonPathButtonEnabled = !string.IsNullOrEmpty(cs.Uri) || cs.Data != null;
				_disableReset = true;
				Embedded = cs.Data != null;
				External = cs.Data == null;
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
			{
				return;
			}
			// Set through the field so the empty string is not reparsed to set Embedded and
			// External again, which keeps the choice just made.
			_connectionString = string.Empty;
			OnPropertyChanged("ConnectionString");
			JsonPath = string.Empty;
		}
	}
}
