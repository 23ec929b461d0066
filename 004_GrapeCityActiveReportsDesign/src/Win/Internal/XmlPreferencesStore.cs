namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections;
    using System.Collections.Specialized;
	using System.Data;
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Xml;
	using System.Reflection;
	
    /// <summary>
    /// Provides storage for user preferences.
    /// </summary>
    internal sealed class XmlPreferencesStore : PreferencesProvider
    {
        /// <summary>
        /// Only these four names are understood when reading the Type column back; a row whose type
        /// name is not listed here is skipped on load.
        /// </summary>
        private enum CTSTypeName
        {
            Boolean,
            Single,
            String,
            Int32
        }
        /// <summary>
        /// First dot-separated segment of the assembly's full name; for a name such as "A.B.C,
        /// Version=..." this yields "A".
        /// </summary>
        private static string Brand = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

        /// <summary>
        /// Name of the storage file to use to store user preferences.
        /// </summary>
        private static readonly string PreferencesFileName;

        /// <summary>
        /// Name of the Name column in the XML preferences file.
        /// </summary>
        internal static readonly string NameColumn = "Name";
        /// <summary>
        /// Name of the Type column in the XML preferences file.
        /// </summary>
        internal static readonly string TypeColumn = "Type";
        /// <summary>
        /// Name of the Value column in the XML preferences file.
        /// </summary>
        internal static readonly string ValueColumn = "Value";
        /// <summary>
        /// Name of the preference table in the XML preferences file.
        /// </summary>
        private const string PreferencesTableName = "IPreferenceService";
        /// <summary>
        /// Name of the default file, where the preferences are sotred, if the host does not specify the file name.
        /// </summary>
        private const string DefaultPreferencesFileName = "GrapeCity.ActiveReports.Designer.Preferences.xml";

        /// <summary>
        /// Name of the default AssemblyName.
        /// </summary>
        private static string DefaultAssemblyName = "ActiveReports.Designer";

        /// <summary>
        /// Suffix to use to construct a preferences file name based on the main assembly name.
        /// </summary>
        private const string DefaultSuffix = ".Preferences.xml";

        /// <summary>
        /// The file name is fixed once per process; an entry assembly named "MyApp.exe" gives
        /// "MyApp.Preferences.xml".
        /// </summary>
        static XmlPreferencesStore()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            // There is no entry assembly when the designer is hosted from unmanaged code, so the
            // fixed default name is used.
            if (entryAssembly == null)
            {
                PreferencesFileName = DefaultPreferencesFileName;
                return;
            }
            string file = System.IO.Path.GetFileNameWithoutExtension(entryAssembly.Location);
            // Location is empty for single-file or in-memory assemblies, which would otherwise
            // give a bare ".Preferences.xml".
            if (string.IsNullOrEmpty(file))
            {
                file = DefaultAssemblyName;
            }
            PreferencesFileName = file + DefaultSuffix;
        }

        /// <summary>
        /// A DataSet that contains the schema for the rows used to store user preferences.
        /// </summary>
        private static volatile DataSet _preferencesBag = null;
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Lazily built template holding only the schema; callers clone it rather than add rows to
        /// this shared instance.
        /// </summary>
        internal static DataSet PreferencesBag
        {
            get
            {
                // Double-checked locking; the field is volatile so another thread never sees a
                // half-built DataSet.
                if (_preferencesBag == null)
                {
                    lock (syncRoot)
                    {
                        if (_preferencesBag == null)
                        {
                            _preferencesBag = new DataSet(PreferencesTableName);
                            // E2274
                            XmlReaderSettings prohibitDtdSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                            // The schema comes from an embedded resource and is read with DTDs
                            // prohibited and no resolver, so no external entity is fetched.
                            using (XmlReader schemaStreamReader = XmlReader.Create(new StringReader(GrapeCity.ActiveReports.Design.Resources.CommonResources.PreferenceSchema), prohibitDtdSettings))
                                _preferencesBag.ReadXmlSchema(schemaStreamReader);
                        }
                    }
                }
                return _preferencesBag;
            }
        }

        /// <summary>
        /// Extracts a set of Preferences from the data found in a <see cref="System.Data.DataSet"/>
        /// </summary>
        /// <param name="preferencesTable">DataSet object containing the data corresponding to the preferences to extract.</param>
        /// <returns>A <see cref="IPreferences"/> instance with the extracted user preferences.</returns>
        internal IPreferences GetPreferencesFromDataSet(DataSet preferencesTable)
        {
            // A null set and a set without exactly one table are both rejected before any row is
            // read.
            if (preferencesTable == null)
                throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.PreferencesTableToExtractIsNull, "preferencesTable");

            if (preferencesTable.Tables.Count != 1)
                throw new InvalidOperationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.PreferencesTableToExtractIsNull);

            DataTable preferencesData = preferencesTable.Tables[0];
            HybridDictionary preferences = new HybridDictionary();

            // Rows are converted in file order; a duplicate Name makes HybridDictionary.Add throw,
            // which ObtainPreferences turns into a null result.
            foreach (DataRow dataEntry in preferencesData.Rows)
            {
                string name = dataEntry[NameColumn].ToString();
                object value = dataEntry[ValueColumn];
                string ctsTypeName = dataEntry[TypeColumn].ToString();
                // The stored name comes from Type.Name at save time, so "Boolean", "Single",
                // "String" and "Int32" round-trip and anything else is dropped.
                Type type = GetTypeByCTSName(ctsTypeName);
                if (type == null)
                {
                    continue;
                }
                // The value is read back as text, so it must be converted to the recorded type;
                // "True" with type Boolean becomes true.
                object convertedValue = Convert.ChangeType(value, type);
                preferences.Add(name, convertedValue);
            }
            return new PreferenceService(preferences);
        }

        /// <summary>
        /// Maps a stored type name, case-insensitively, to one of the four supported types, or
        /// returns null for empty or unknown names.
        /// </summary>
        internal Type GetTypeByCTSName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            CTSTypeName typeName;

            try
            {
                // Enum.Parse also accepts numeric strings such as "2", which map to the member
                // with that value.
                typeName = (CTSTypeName)Enum.Parse(typeof(CTSTypeName), name, true);
            }
            catch (ArgumentException)
            {
                return null;
            }
            switch (typeName)
            {
                case CTSTypeName.Boolean:
                    return typeof(bool);
                case CTSTypeName.Single:
                    return typeof(float);
                case CTSTypeName.String:
                    return typeof(string);
                case CTSTypeName.Int32:
                    return typeof(int);
                default:
                    {
                        return null;
                    }
            }
        }
		
        /// <summary>
        /// Creates a ready to use IsolatedStorageStream that points to the file we will use store user preferences.
        /// </summary>
        /// <returns>an open IsolatedStorageStream or null if one could not be produced.</returns>
        internal FileStream CreatePreferencesStorage(FileMode mode)
        {
            // The store is per user and per assembly, so each user gets a separate preferences
            // file.
            IsolatedStorageFile store;
            try
            {
                store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }

            try
            {
                // For reading, a missing file yields null rather than letting the open throw.
                if (mode != FileMode.Create)
                {
                    if (!store.FileExists(PreferencesFileName))
                        return null;
                }
                // Returns null on storage or I/O failure, so every caller must check for null
                // before use.
                return new IsolatedStorageFileStream(PreferencesFileName, mode, FileAccess.ReadWrite, store);
            }
            catch (IOException) { return null; }
            catch (IsolatedStorageException) { return null; }
        }

        /// <summary>
        /// This method creates a <see cref="System.Data.DataSet"/>
        /// table using the schema described in the <paramref name="preferences"/> instance (XML format) and 
        /// fills it with the contents of the <paramref name="preferences"/> instance.
        /// </summary>
        /// <param name="preferences">Preferences instance holding the current value for all the preferences.</param>
        /// <returns>A DataSet with all the preferences.</returns>
        internal DataSet CreatePreferencesTable(IPreferences preferences)
        {
            if (preferences == null)
                throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.PreferencesToSaveIsNullMessage, "preferences");

            // A clone copies the schema only, leaving the shared template empty.
            DataSet preferencesHolder = PreferencesBag.Clone();
            DataTable preferencesRows = preferencesHolder.Tables[0];
            IDictionaryEnumerator enumerator = preferences.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                DataRow preferenceDataRow = preferencesRows.NewRow();
                preferenceDataRow[NameColumn] = enumerator.Key;
                preferenceDataRow[ValueColumn] = enumerator.Value;
                // Type.Name is written so it can be matched against CTSTypeName on load; a null
                // value would throw here.
                preferenceDataRow[TypeColumn] = enumerator.Value.GetType().Name;
                preferencesRows.Rows.Add(preferenceDataRow);
            }
            return preferencesHolder;
        }

        /// <summary>
        /// Saving is best effort: every failure, including a null argument, is swallowed and the
        /// existing file may already be truncated.
        /// </summary>
        public override void SavePreferences(IPreferences preferences)
        {
            try
            {
                DataSet preferencesTable = CreatePreferencesTable(preferences);
                // FileMode.Create truncates any existing file before the new content is written.
                using (FileStream preferencesStorage = CreatePreferencesStorage(FileMode.Create))
                {
                    if (preferencesStorage != null)
                    {
                        preferencesTable.WriteXml(preferencesStorage);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when there is no file, the storage is unavailable, or the content cannot be
        /// parsed or converted.
        /// </summary>
        public override IPreferences ObtainPreferences()
        {
            try
            {
                using (FileStream preferencesStorage = CreatePreferencesStorage(FileMode.Open))
                {
                    if (preferencesStorage == null)
                    {
                        return null;
                    }
                    {
                        DataSet preferencesTable = new DataSet();
                        // E2274
                        XmlReaderSettings prohibitDtdSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CloseInput = false };
                        using (XmlReader preferencesReader = XmlReader.Create(preferencesStorage, prohibitDtdSettings))
                        {
                            preferencesTable.ReadXml(preferencesReader);
                            return GetPreferencesFromDataSet(preferencesTable);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
