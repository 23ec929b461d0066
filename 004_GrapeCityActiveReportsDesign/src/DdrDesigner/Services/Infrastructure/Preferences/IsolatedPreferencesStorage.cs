/*
 * Persists designer preferences as an XML-serialized DataSet in the current user's isolated
 * storage for the executing assembly, and reads them back. SavePreferences turns an
 * IPreferenceService into rows of name, value and type name in an empty copy of PreferencesBag's
 * schema, then writes the rows to the file opened in Create mode. ObtainPreferences reads that
 * file into a fresh DataSet and rebuilds a PreferenceService, converting each value to the type
 * named in its row. Saving swallows every error, and loading returns null on any error. The static
 * constructor fixes the file name once per process.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.Preferences
{
    /// <summary>
    /// Represents service to isolated storage of user preferences used internally.
    /// </summary>
    internal sealed class IsolatedPreferencesStorage : PreferencesStorage
    {
        /// <summary>
        /// Keeps the text before the first dot of the executing assembly's full name, so
        /// "Alpha.Beta, Version=..." gives "Alpha".
        /// </summary>
        private static string Brand = Assembly.GetExecutingAssembly().FullName.Split(new char[] {'.'})[0];
        // Files we use to store the preferences
        static readonly string PreferencesFileName;
        /// <summary>
        /// CreatePreferencesTable writes rows under these column names and
        /// GetPreferencesFromDataSet reads them back by the same names, so they must match the
        /// columns of the embedded preference schema.
        /// </summary>
        internal readonly static string NameColumn = "Name";
        internal readonly static string TypeColumn = "Type";
        internal readonly static string ValueColumn = "Value";

        private const string PreferencesTableName = "IPreferenceService";
        private const string DefaultPreferencesFileName = "GrapeCity.ActiveReports.Designer.Preferences.xml";
        private static string DefaultAssemblyName = "ActiveReports.Designer";
        private const string DefaultSuffix = ".Preferences.xml";
        static volatile System.Data.DataSet _preferencesBag;
        static readonly object syncRoot = new object();

        /// <summary>
        /// Without an entry assembly, as under an unmanaged host, the fixed default name is used.
        /// An entry assembly at MyApp.exe gives "MyApp.Preferences.xml". An empty Location, as for
        /// an assembly loaded from bytes, gives "ActiveReports.Designer.Preferences.xml".
        /// </summary>
        static IsolatedPreferencesStorage()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
            {
                PreferencesFileName = DefaultPreferencesFileName;
            }
            else
            {
                var fileName = System.IO.Path.GetFileNameWithoutExtension(entryAssembly.Location);
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = DefaultAssemblyName;
                }

                PreferencesFileName = fileName + DefaultSuffix;
            }
        }

        internal static System.Data.DataSet PreferencesBag
        {
            get
            {
                // Double-checked locking: the volatile outer test skips the lock once the bag is
                // loaded, and the inner test stops a thread that waited on the lock from loading
                // it again. Only the schema is read, so the bag has tables and columns but no
                // rows.
                if (_preferencesBag == null)
                    lock (syncRoot)
                    {
                        if (_preferencesBag == null)
                        {
                            _preferencesBag = new System.Data.DataSet(PreferencesTableName);
                            var settings = new XmlReaderSettings
                            {
                                DtdProcessing = DtdProcessing.Prohibit,
                                XmlResolver = null
                            };
                            using (XmlReader reader =
                                   XmlReader.Create(new StringReader(CommonResources.PreferenceSchema), settings))
                            {
                                _preferencesBag.ReadXmlSchema(reader);
                            }
                        }
                    }

                return _preferencesBag;
            }
        }

        /// <summary>
        /// The set must hold exactly one table, or an exception is thrown. Rows whose type name is
        /// empty or unknown are dropped, so a saved Double never comes back. Two rows with the same
        /// name make HybridDictionary.Add throw, and ObtainPreferences turns that into null.
        /// </summary>
        internal IPreferenceService GetPreferencesFromDataSet(System.Data.DataSet preferencesTable)
        {
            if (preferencesTable == null)
                throw new ArgumentException(CommonResources.PreferencesTableToExtractIsNull, "preferencesTable");
            if (preferencesTable.Tables.Count != 1)
                throw new InvalidOperationException(CommonResources.PreferencesTableToExtractIsNull);
            System.Data.DataTable dataTable = preferencesTable.Tables[0];
            var preferences = new HybridDictionary();

            // *Parse table records and add them to the preferences collection.
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                var name = row[NameColumn].ToString();
                var value = row[ValueColumn];
                var ctsTypeName = row[TypeColumn].ToString();
                Type type = GetTypeByCTSName(ctsTypeName);
                if (type == null)
                    // *Skip this record.
                    continue;
                // Values read without a schema arrive as text, so this parses them: "42" with type
                // "Int32" becomes the int 42. Text that cannot be parsed throws and fails the
                // whole load.
                object tokenValue = Convert.ChangeType(value, type);
                preferences.Add(name, tokenValue);
            }

            return new PreferenceService(preferences);
        }

        /// <summary>
        /// Parsing ignores case, so "int32" gives int. Empty or unknown names give null instead of
        /// throwing. Enum.Parse also accepts numeric text, so "0" maps to bool and "7" falls to the
        /// default case.
        /// </summary>
        internal Type GetTypeByCTSName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            CTSTypeName ctsTypeName;
            try
            {
                ctsTypeName = (CTSTypeName) Enum.Parse(typeof(CTSTypeName), name, true);
            }
            catch (ArgumentException)
            {
                return null;
            }

            switch (ctsTypeName)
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
                    return null;
            }
        }

        /// <summary>
        /// Any mode but Create returns null when the file is absent, so a first run reads nothing
        /// rather than failing. Security, I/O and isolated-storage errors also give null, and the
        /// caller must dispose the returned stream.
        /// </summary>
        internal System.IO.FileStream CreatePreferencesStorage(FileMode mode)
        {
            IsolatedStorageFile isoStorage;
            try
            {
                // Getting isolated store, that is inline with the security context of user and developer assembly.
                isoStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly,
                    null, null);
            }
            catch (System.Security.SecurityException)
            {
                // *We've got some problems with isolated store - return.
                return null;
            }

            IsolatedStorageFileStream isoStream;
            try
            {
                if (mode != FileMode.Create && !isoStorage.FileExists(PreferencesFileName))
                    return null;
                isoStream = new IsolatedStorageFileStream(PreferencesFileName, mode,
                    FileAccess.ReadWrite, isoStorage);
            }
            catch (IOException)
            {
                return null;
            }
            catch (IsolatedStorageException)
            {
                // For example, if access to isolated storage is not allowed or it is not large enough, 
                // this exception class is thrown.

                return null;
            }

            return isoStream;
        }

        internal System.Data.DataSet CreatePreferencesTable(IPreferenceService preferences)
        {
            if (preferences == null)
                throw new ArgumentException(CommonResources.PreferencesToSaveIsNullMessage, "preferences");
            // Clone copies tables and columns but no rows, so each save starts from an empty
            // table.
            var savedTable = PreferencesBag.Clone();
            System.Data.DataTable dataTable = savedTable.Tables[0];
            System.Collections.IDictionaryEnumerator enumerator = preferences.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                System.Data.DataRow dataRow = dataTable.NewRow();
                dataRow[NameColumn] = enumerator.Key;
                dataRow[ValueColumn] = enumerator.Value;
                // The short type name is what GetTypeByCTSName reads back: a bool is stored as
                // "Boolean" and a float as "Single". A null value throws here, and the catch in
                // SavePreferences takes it.
                dataRow[TypeColumn] = enumerator.Value.GetType().Name;
                dataTable.Rows.Add(dataRow);
            }

            return savedTable;
        }


        /// <summary>
        /// The table is built before storage is opened, so a failure while building leaves the old
        /// file intact. Create then replaces the file with the whole set.
        /// </summary>
        public override void SavePreferences(IPreferenceService preferences)
        {
            try
            {
                System.Data.DataSet savedPreferences = CreatePreferencesTable(preferences);

                using (FileStream isoStream = CreatePreferencesStorage(System.IO.FileMode.Create))
                {
                    if (isoStream != null)
                    {
                        savedPreferences.WriteXml(isoStream);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore any errors during the saving
            }
        }

        /// <summary>
        /// Restores user preferences.
        /// </summary>
        public override IPreferenceService ObtainPreferences()
        {
            try
            {
                using (FileStream isoStream = CreatePreferencesStorage(System.IO.FileMode.Open))
                {
                    if (isoStream == null)
                        return null;
                    var savedPreferences = new System.Data.DataSet();
                    var settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        XmlResolver = null,
                        CloseInput = false,
                    };
                    using (var xmlReader = XmlReader.Create(isoStream, settings))
                    {
                        savedPreferences.ReadXml(xmlReader);
                    }

                    return GetPreferencesFromDataSet(savedPreferences);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Members are named after Type.Name of bool, float, string and int, the only types a value
        /// can be restored as.
        /// </summary>
        private enum CTSTypeName
        {
            Boolean,
            Single,
            String,
            Int32,
        }
    }
}
