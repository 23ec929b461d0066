/*
 * Saves and loads designer preferences as an XML DataSet in user- and assembly-scoped isolated
 * storage. Saving copies the schema-only PreferencesBag, adds one row per entry with its name,
 * value and CLR type name, and writes the file named after the entry assembly. Loading reads that
 * file, maps each row's type name to Boolean, Single, String or Int32, converts the value and
 * wraps the result in a DictionaryPreferences. Rows of any other type are dropped. On storage or
 * format errors both directions return quietly: a save writes nothing and a load returns null.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class PreferencesStore : PreferencesService
    {
        /// <summary>
        /// Type names accepted on load, matched ignoring case. A value saved as any other type,
        /// such as Double, is skipped when read back.
        /// </summary>
        private enum CTSTypeName
        {
            Boolean,
            Single,
            String,
            Int32,
        }
        /// <summary>
        /// Holds the text before the first dot of the executing assembly's full name.
        /// </summary>
        private static readonly string Brand;
        private static readonly string PreferencesFileName;

        internal static readonly string NameColumn;
        internal static readonly string TypeColumn;
        internal static readonly string ValueColumn;
        private const string PreferencesTableName = "IPreferenceService";
        private const string DefaultPreferencesFileName = "GrapeCity.ActiveReports.Designer.Preferences.xml";

        static PreferencesStore()
        {
            // Determine Brand
            Brand = Assembly.GetExecutingAssembly().FullName.Split(new char[] { '.' })[0];

            #region PreferencesFileName

            // Determine name of calling assembly
            Assembly a = Assembly.GetEntryAssembly();
            // When there is no entry assembly, as when the host is unmanaged code, the fixed
            // default file name is used.
            if (a == null)
                PreferencesFileName = DefaultPreferencesFileName;
            else
            {
                // Example: an entry assembly Designer.exe gives Designer.Preferences.xml. An empty
                // Location falls back to DefaultAssemblyName plus the suffix. That field is
                // already set here, because static field initializers run before the static
                // constructor body.
                string appName = Path.GetFileNameWithoutExtension(a.Location);
                if (string.IsNullOrEmpty(appName)) appName = DefaultAssemblyName;
                PreferencesFileName = $"{appName}{DefaultSuffix}";
            }

            #endregion

            NameColumn = "Name";
            TypeColumn = "Type";
            ValueColumn = "Value";
        }

        private static string DefaultAssemblyName = "ActiveReports.Designer";
        private const string DefaultSuffix = ".Preferences.xml";
        /// <summary>
        /// Schema-only DataSet built once. volatile works with the double-checked lock so that
        /// other threads see the DataSet only after its schema has been read.
        /// </summary>
        private static volatile DataSet _preferencesBag;
        private static readonly object syncRoot = new Object();

        internal static System.Data.DataSet PreferencesBag
        {
            get
            {
                if (_preferencesBag == null)
                {
                    lock (syncRoot)
                    {
                        if (_preferencesBag == null)
                        {
                            // The dataset is loaded from the schema once when requested.
                            StringReader reader = new StringReader(CommonResources.PreferenceSchema);
                            _preferencesBag = new DataSet(PreferencesTableName);
                            _preferencesBag.ReadXmlSchema(reader);
                        }
                    }
                }
                return _preferencesBag;
            }
        }

        /// <summary>
        /// Expects exactly one table. Example: a row with Name=Width, Type=Int32 and Value "12"
        /// becomes the int 12 under the key Width. A repeated name makes HybridDictionary.Add
        /// throw, which ObtainPreferences turns into null.
        /// </summary>
        internal IPreferencesStore GetPreferencesFromDataSet(DataSet preferencesTable)
        {
            if (preferencesTable == null) throw new ArgumentException(CommonResources.PreferencesTableToExtractIsNull, "preferencesTable");
            if (preferencesTable.Tables.Count != 1) throw new InvalidOperationException(CommonResources.PreferencesTableToExtractIsNull);

            DataTable table = preferencesTable.Tables[0];
            HybridDictionary preferences = new HybridDictionary();

            foreach (DataRow row in table.Rows)
            {
                string name = row[NameColumn].ToString();
                object value = row[ValueColumn];
                string typeName = row[TypeColumn].ToString();
                Type type = GetTypeByCTSName(typeName);
                // An unknown or empty type name gives null, and that row is dropped.
                if (type == null) continue;

                object convertedValue = Convert.ChangeType(value, type);
                preferences.Add(name, convertedValue);
            }

            return new DictionaryPreferences(preferences);
        }

        internal Type GetTypeByCTSName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return null;

            CTSTypeName ctsType;
            try
            {
                // Enum.Parse also accepts numeric strings, so "1" maps to Single, and any integer
                // string parses without error.
                ctsType = (CTSTypeName)Enum.Parse(typeof(CTSTypeName), typeName, true);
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

            // Reached only for a numeric string outside the declared members, such as "7".
            return null;
        }

        /// <summary>
        /// Returns null instead of throwing when isolated storage is unavailable, when the file is
        /// absent for a non-Create mode, or on IO errors. The caller owns and disposes the returned
        /// stream.
        /// </summary>
        internal FileStream CreatePreferencesStorage(FileMode mode)
        {
            IsolatedStorageFile store;
            try
            {
                // The store is per user and per assembly identity, so a different assembly reading
                // the same file name sees a separate file.
                store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }

            IsolatedStorageFileStream stream;
            try
            {
                // Create mode skips the existence check so that it can create a new file or
                // overwrite an existing one.
                if (mode != FileMode.Create) { if (!store.FileExists(PreferencesFileName)) return null; }

                stream = new IsolatedStorageFileStream(PreferencesFileName, mode, FileAccess.ReadWrite, store);
            }
            catch (IOException)
            {
                return null;
            }
            catch (IsolatedStorageException)
            {
                return null;
            }

            return stream;
        }

        internal DataSet CreatePreferencesTable(IPreferencesStore preferences)
        {
            if (preferences == null) throw new ArgumentException(CommonResources.PreferencesToSaveIsNullMessage, "preferences");

            // Clone copies the structure but no rows, so each save starts from an empty table.
            DataSet table = PreferencesBag.Clone();

            DataTable dataTable = table.Tables[0];
            IDictionaryEnumerator entries = preferences.GetEnumerator();
            entries.Reset();

            // Add rows to DataSet based on key/value, data type information is inferred
            while (entries.MoveNext())
            {
                DataRow row = dataTable.NewRow();
                row[NameColumn] = entries.Key;
                row[ValueColumn] = entries.Value;
                // The Type column gets the CLR short name, for example Int32 or Boolean, which
                // GetTypeByCTSName reads back. A null value throws here, and SavePreferences'
                // catch then drops the whole save.
                row[TypeColumn] = entries.Value.GetType().Name;

                dataTable.Rows.Add(row);
            }

            return table;
        }

        public override void SavePreferences(IPreferencesStore preferences)
        {
            try
            {
                DataSet preferencesTable = CreatePreferencesTable(preferences);

                // A null stream means storage could not be opened. The using statement accepts
                // null, and nothing is written.
                using (FileStream stream = CreatePreferencesStorage(FileMode.Create))
                    if (stream != null) preferencesTable.WriteXml(stream);
            }
            catch (Exception)
            {
                // This prevent entire product to be halted if some concurrent process 
                // (tests for example) try to create preferences file
            }
        }

        public override IPreferencesStore ObtainPreferences()
        {
            try
            {
                using (FileStream stream = CreatePreferencesStorage(FileMode.Open))
                {
                    // A null stream means no saved file exists yet, so callers start from an empty
                    // store.
                    if (stream == null) return null;
                    DataSet preferencesTable = new DataSet();
                    preferencesTable.ReadXml(stream);
                    return GetPreferencesFromDataSet(preferencesTable);
                }
            }
            catch (Exception)
            {
                // Any read or conversion failure, including a repeated name, is reported as null.
                return null;
            }
        }
    }
}
