namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Security;
	using System.Security.Policy;
	using System.Data;
	using System.Collections;
	using System.Collections.Specialized;
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Design.Resources;

	/// <summary>
	/// File-storage-based implementation of PreferencesProvider
	/// </summary>
	internal sealed class XmlPreferencesProvider : PreferencesProvider
	{
		/// <summary>
		/// Text of the assembly's full name before its first dot.
		/// </summary>
		private static readonly string Brand = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
		private static readonly string PreferencesFileName;
		private static readonly object syncRoot = new object();

		/// <summary>
		/// The file name is derived from the host executable, so each host process keeps its own
		/// preferences file. For example, an entry assembly at a path ending in devenv.exe gives
		/// devenv.Preferences.xml.
		/// </summary>
		static XmlPreferencesProvider()
		{
			const string DefaultSuffix = ".Preferences.xml";

			// get process-trusted default name
			System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
			// No entry assembly exists when the process was started from unmanaged code, so a
			// fixed file name is used instead.
			if (entryAssembly == null)
			{
				PreferencesFileName = DefaultPreferencesFileName;
			}
			else
			{
				// to the storage we will append ".Preferences.xml" and we don't want to have ".exe.Preferences.xml" at the end
				string entryAssemblyName = System.IO.Path.GetFileNameWithoutExtension(entryAssembly.Location);
				// if impossible to get a name from the path (unrealistic situation, really) use generic name
				if (String.IsNullOrEmpty(entryAssemblyName))
				{
					entryAssemblyName = DefaultAssemblyName;
				}
				PreferencesFileName = entryAssemblyName + DefaultSuffix;
			}
		}

		#region Storage structure
		// DataSet for store preferences
		// ONLY for prefences schema creation
		private static volatile DataSet _preferencesBag;
		/// <summary>
		/// Used as the DataSet name; the table layout itself comes from the embedded schema.
		/// </summary>
		private const string PreferencesTableName = "IPreferenceService";
		internal static readonly string NameColumn = "Name";
		internal static readonly string TypeColumn = "Type";
		internal static readonly string ValueColumn = "Value";
		/// <summary>
		/// Only these four type names are read back; a stored row naming any other type is dropped
		/// on load. Matching ignores case.
		/// </summary>
		private enum CTSTypeName : int
		{
			Boolean,
			Single,
			String,
			Int32
		}

		// default storage file name 
		const string DefaultPreferencesFileName = "GrapeCity.ActiveReports.Designer.Preferences.xml";
		private const string DefaultAssemblyName = "ActiveReports.Designer";

		// create lazy-loading data set based on xml-schema
		internal static DataSet PreferencesBag
		{
			get
			{
				// Double-checked locking: the field is volatile so a second thread sees the fully
				// built DataSet once the reference is set.
				if (_preferencesBag == null)
				{
					lock (syncRoot)
					{
						if (_preferencesBag == null)
						{
							// create preferences DataSet based on schema
							StringReader sr = new StringReader(GrapeCity.ActiveReports.Design.Resources.CommonResources.PreferenceSchema);
							_preferencesBag = new DataSet(PreferencesTableName);
							_preferencesBag.ReadXmlSchema(sr);
						}
					}
				}
				return _preferencesBag;
			}
		}

		#endregion
		#region Private method
		/// <summary>
		/// Create PreferenceStore from dataset
		/// </summary>
		/// <param name="table">Table with preferences</param>
		/// <returns>IPreferences-inherit object</returns>
		internal IPreferences GetPreferencesFromDataSet(DataSet table)
		{
			if (table == null)
			{
				throw new ArgumentException(CommonResources.PreferencesTableToExtractIsNull, "preferencesTable");
			}

			// The schema defines a single table, so any other table count means the file does not
			// match it.
			if (table.Tables.Count != 1)
			{
				throw new InvalidOperationException(CommonResources.PreferencesTableToExtractIsNull);
			}
			DataTable preferencesTable = table.Tables[0];

			// creating IPreferences
			HybridDictionary preferences = new HybridDictionary();
			foreach (DataRow prefRow in preferencesTable.Rows)
			{
				string pref = prefRow[NameColumn].ToString();
				object valueData = prefRow[ValueColumn];
				string prefCTSName = prefRow[TypeColumn].ToString();

				// An unknown or empty type name skips the row instead of failing the whole load.
				Type serializedTypeObject = GetTypeByCTSName(prefCTSName);
				if (serializedTypeObject == null)
				{
					continue; // unsupported type
				}

				// A value that cannot be converted throws here; the caller turns that into "no
				// preferences". A duplicate name also throws, from the dictionary.
				object value = System.Convert.ChangeType(valueData, serializedTypeObject);
				preferences.Add(pref, value);
			}
			return new PreferenceStore(preferences);
		}

		/// <summary>
		/// Get System.Type by it's CTS name
		/// </summary>
		/// <param name="ctsTypeName">CTS name of type.</param>
		/// <returns>Type object; <value>null</value> if CTS type is unsupported</returns>
		internal Type GetTypeByCTSName(string ctsTypeName)
		{
			if (string.IsNullOrEmpty(ctsTypeName))
			{
				return null;
			}

			CTSTypeName ctsType;
			try
			{
				// Enum.Parse also accepts numeric strings, so "2" parses as String.
				ctsType = (CTSTypeName)Enum.Parse(typeof(CTSTypeName), ctsTypeName, true);
			}
			catch (ArgumentException)
			{
				return null;
			}

			switch (ctsType)
			{
				case CTSTypeName.Boolean:
					return typeof(Boolean);
				case CTSTypeName.Single:
					return typeof(Single);
				case CTSTypeName.String:
					return typeof(String);
				case CTSTypeName.Int32:
					return typeof(Int32);
			}
			return null;
		}
		/// <summary>
		/// Create file storage
		/// </summary>
		/// <param name="mode">Open mode</param>
		/// <returns>File stream</returns>
		internal FileStream CreatePreferencesStorage(FileMode mode)
		{
			IsolatedStorageFile preferencesStorage;

			// Create storage file
			try
			{
				// Per-user, per-assembly store: preferences are not shared between users or with
				// other assemblies.
				preferencesStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User
																  | IsolatedStorageScope.Assembly
																  , null, null);
			}
			catch (SecurityException)
			{
				return null;
			}

			IsolatedStorageFileStream targetStorageStream;
			try
			{
				// if we need to open storage, but it is absent - return null
				if (mode != FileMode.Create)
				{
					if (!preferencesStorage.FileExists(PreferencesFileName))
					{
						return null;
					}
				}

				// create preferences file in current assembly
				targetStorageStream = new IsolatedStorageFileStream(PreferencesFileName, mode, FileAccess.ReadWrite, preferencesStorage);
			}
			catch (IOException)
			{
				return null;
			}
			catch (IsolatedStorageException)
			{
				return null;
			}

			return targetStorageStream;
		}
		/// <summary>
		/// Create DataSet containing preferences
		/// </summary>
		/// <param name="preferences">IPreferences object</param>
		/// <returns>DataSet</returns>
		internal DataSet CreatePreferencesTable(IPreferences preferences)
		{
			if (preferences == null)
			{
				throw new ArgumentException(CommonResources.PreferencesToSaveIsNullMessage, nameof(preferences));
			}

			// cloning "empty" preferences table from PreferencesBag
			DataSet preferencesBag = PreferencesBag.Clone();
			DataTable preferencesTable = preferencesBag.Tables[0];

			// enumerating passed preferences object
			IDictionaryEnumerator hashEnumerator = preferences.GetEnumerator();
			hashEnumerator.Reset();
			while (hashEnumerator.MoveNext())
			{
				// append row to table
				DataRow newRow = preferencesTable.NewRow();
				newRow[XmlPreferencesProvider.NameColumn] = hashEnumerator.Key;
				newRow[XmlPreferencesProvider.ValueColumn] = hashEnumerator.Value;
				// The type's short name is stored so GetTypeByCTSName can read it back; values of
				// types outside the four supported ones are written but skipped on load.
				newRow[XmlPreferencesProvider.TypeColumn] = hashEnumerator.Value.GetType().Name;

				preferencesTable.Rows.Add(newRow);
			}
			return preferencesBag;
		}
		#endregion
		#region PreferencesProvider override members

		/// <summary>
		/// Saves current preferences storage into storage.
		/// </summary>
		/// <param name="preferences">Preferences hash table.</param>
		public override void SavePreferences(IPreferences preferences)
		{
			// Every failure is swallowed, so a failed save leaves the previous file, or none,
			// without notice to the caller.
			try
			{
				// create storage data
				DataSet dataTable = CreatePreferencesTable(preferences);
				// create storage stream
				using (FileStream targetStorageStream = CreatePreferencesStorage(FileMode.Create))
				{
					// check, if storage access fine and save document
					if (targetStorageStream != null)
					{
						dataTable.WriteXml(targetStorageStream);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Obtain current preferences storage from storage.
		/// </summary>
		/// <returns>IPreferences</returns>
		public override IPreferences ObtainPreferences()
		{
			try
			{
				// Open mode returns null when no file exists yet, which is the normal first-run
				// case.
				using (FileStream targetStorageStream = CreatePreferencesStorage(FileMode.Open))
				{
					// if no storage, return null
					if (targetStorageStream == null)
					{
						return null;
					}

					DataSet sourceStorageTable = new DataSet();
					// ReadXml infers tables from the file, so a file with extra tables fails the
					// single-table check and yields null.
					sourceStorageTable.ReadXml(targetStorageStream);
					return GetPreferencesFromDataSet(sourceStorageTable);
				}
			}
			catch (Exception)
			{
				// on possible exception
				// return null — no preferences available
				return null;
			} // end catch
		}
		#endregion
	}
}
