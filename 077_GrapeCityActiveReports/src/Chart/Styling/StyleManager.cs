using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Styling
{
    /// <summary>
    /// Static class that provides methods for working with styles dictionaries stored in the "GraphStyles.xml" file.
    /// </summary>
    public sealed class StyleManager
    {
        private const string StorageFileName = "GraphStyles.xml";

        // prevent from creating objects
        private StyleManager() { }

        /// <summary>
        /// Hashtable used for reverse lookup from a style value to its name, matched by property
        /// values rather than by reference.
        /// </summary>
        internal class PHashtable : Hashtable
        {
            public PHashtable()
            {
                // A hash code of zero is always returned, so every key lands in one bucket and
                // each lookup falls back to Compare against every entry; lookups are linear in the
                // number of styles.
                comparer = new PComparer();
                hcp = new PHashCodeProvider();
            }

            internal class PComparer : IComparer
            {
                #region IComparer Members

                /// <summary>
                /// Returns 0 for equal and 1 otherwise; Hashtable only tests for zero, so no
                /// ordering is implied.
                /// </summary>
                public int Compare(object a, object b)
                {
                    IComparableByProperties ca = a as IComparableByProperties;
                    if (ca != null)
                    {
                        // Values that implement IComparableByProperties match when their
                        // properties match, so a fresh copy of a saved style still finds its name.
                        return ca.EqualsByProperties(b) ? 0 : 1;
                    }
                    else
                    {
                        return a.Equals(b) ? 0 : 1;
                    }
                }

                #endregion
            }

            internal class PHashCodeProvider : IHashCodeProvider
            {
                #region IHashCodeProvider Members

                public int GetHashCode(object obj)
                {
                    // Property-equal objects may have different GetHashCode results, so a constant
                    // keeps them in the same bucket for Compare to see.
                    return 0;
                }

                #endregion
            }
        }

        /// <summary>
        /// Returns null when the file is absent or cannot be opened, so the caller can try isolated
        /// storage instead.
        /// </summary>
        private static FileStream SafeOpenFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    return new FileStream(filePath, FileMode.Open, FileAccess.Read);
                }
            }
            catch { }
            return null;
        }

        private static string PredefinedStoragePath
        {
            get
            {
                // The documents-folder file is read first and is the only place Save writes to.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GrapeCity Chart Style\\GraphStyles.xml");
            }
        }

        #region Dictionaries

        // Dictionaries storage.
        #region private static Hashtable dictionaries
        private static Hashtable dictionaries;
        #endregion

        private static Hashtable reverseDictionaries = new Hashtable();

        /// <summary>
        /// Loaded once on first access. If the documents-folder file is missing, isolated storage
        /// is tried. A read or parse failure leaves an empty table, so callers never see null.
        /// </summary>
        private static Hashtable Dictionaries
        {
            get
            {
                if (dictionaries == null)
                {
                    Stream stream = SafeOpenFile(PredefinedStoragePath);
                    if (stream == null)
                    {
                        try
                        {
                            // Fallback location, checked only when the documents-folder file could
                            // not be opened.
                            IsolatedStorageFile storage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Roaming, null, null);
                            if (storage.FileExists(StorageFileName))
                            {
                                stream = new IsolatedStorageFileStream(StorageFileName, FileMode.Open, storage);
                            }
                        }
                        catch { }
                    }

                    if (stream != null)
                    {
                        try
                        {
                            XmlDocument document = new XmlDocument();
                            XmlReaderSettings s = new XmlReaderSettings();
                            // DTDs are prohibited and no resolver is set, so the file cannot pull
                            // in external entities.
                            s.DtdProcessing = DtdProcessing.Prohibit;
                            s.XmlResolver = null;
                            using (var reader = XmlReader.Create(stream, s))
                            {
                                document.Load(reader);
                            }
                            GraphXmlSerializationContext context = new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, document, false, false);

                            // create dictionaries
                            object o = new Hashtable();
                            ChartSerializer.FromXml(ref o, document.ChildNodes[0], typeof(Hashtable), context);
                            dictionaries = (Hashtable)o;

                            // create reversed dictionaries
                            IDictionaryEnumerator dicEnum = dictionaries.GetEnumerator();
                            // Builds the name-by-value table for each type from the name-by-value
                            // dictionaries just read. A value stored under two names keeps the
                            // last name read.
                            while (dicEnum.MoveNext())
                            {
                                PHashtable newHashtable = new PHashtable();
                                reverseDictionaries.Add(dicEnum.Key, newHashtable);

                                IDictionaryEnumerator nameEnum = ((Hashtable)dicEnum.Value).GetEnumerator();
                                while (nameEnum.MoveNext())
                                {
                                    newHashtable[nameEnum.Value] = nameEnum.Key;
                                }
                            }
                        }
                        catch { dictionaries = null; reverseDictionaries.Clear(); }
                        finally { stream.Close(); }
                    }

                    if (dictionaries == null)
                    {
                        dictionaries = new Hashtable();
                    }
                }

                return dictionaries;
            }
        }
        #endregion Dictionaries

        /// <summary>
        /// Requires a public parameterless constructor; if there is none, GetConstructor returns
        /// null and Invoke throws.
        /// </summary>
        private static object GetDefaultValue(Type type)
        {
            ConstructorInfo info = type.GetConstructor(new Type[] { });
            return info.Invoke(new object[] { });
        }

        #region Static methods

        /// <summary>
        /// Returns a value indicating whether a type contains a value for a specified name.
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="name">Name</param>
        /// <returns></returns>
        public static bool ContainsValue(Type type, string name)
        {
            object obj = null;
            // Dictionaries are keyed by the short type name (Type.Name), so two types with the
            // same name share one set of styles.
            Hashtable typeValues = (Hashtable)Dictionaries[type.Name];
            if (typeValues != null)
            {
                obj = typeValues[name];
            }

            return obj != null;
        }

        /// <summary>
        /// Looks a value up by property equality and returns the style name it was saved under.
        /// </summary>
        public static bool ContainsValue(string typeName, object theObj, out string name)
        {
            if (Dictionaries == null)
            {
                name = null;
                return false;
            }

            object styleName = null;
            PHashtable typeValues = (PHashtable)reverseDictionaries[typeName];
            if (typeValues != null)
            {
                styleName = typeValues[theObj];
            }

            name = styleName as string;

            return styleName != null;
        }

        /// <summary>
        /// Gets the value associated with the specified name, related to specified type.
        /// </summary>
        /// <param name="type">A type of the value</param>
        /// <param name="name">The name of the value</param>
        /// <returns>Value associated with the specified name, related to specified type</returns>
        public static object GetValue(Type type, string name)
        {
            // Null, empty and ItemDefault all yield a newly constructed default instance; ItemNull
            // yields null.
            if (string.IsNullOrEmpty(name))
            {
                return GetDefaultValue(type);
            }

            if (name == ItemDefault)
            {
                return GetDefaultValue(type);
            }
            else if (name == ItemNull)
            {
                return null;
            }

            object v = null;
            Hashtable typeValues = (Hashtable)Dictionaries[type.Name];
            if (typeValues != null)
            {
                v = typeValues[name];
            }

            if (v == null)
            {
                throw new InvalidCastException(string.Format(strings.ExceptionInvalidStyleName, name));
            }

            // A fresh object is built from the stored one so callers cannot change the saved
            // style.
            return ConstructorResolver.RecreateObject(v);
        }

        /// <summary>
        /// Saves a style (object) to Storage.
        /// </summary>
        /// <param name="obj">An object to save.</param>
        /// <param name="name">The name of the style.</param>
        public static void SaveValue(object obj, string name)
        {
            // ItemDefault is reserved and never stored.
            if (name == ItemDefault)
            {
                return;
            }

            string typeName = obj.GetType().Name;

            Hashtable ht = (Hashtable)Dictionaries[typeName];
            PHashtable reverseHT = (PHashtable)reverseDictionaries[typeName];
            if (ht == null)
            {
                ht = new Hashtable();
                Dictionaries.Add(typeName, ht);

                reverseHT = new PHashtable();
                reverseDictionaries.Add(typeName, reverseHT);
            }

            //Copy object to storage
            if (obj is ICloneable)
            {
                obj = (obj as ICloneable).Clone();
            }

            // Add to Dictionaries
            ht.Add(name, obj);
            // Add objects into reverse Dictionaries as well
            reverseHT[obj] = name;

            // The whole store is rewritten on every save.
            Save();
        }

        /// <summary>
        /// Removes a value with the specified type and name from Storage.
        /// </summary>
        /// <param name="type">Type of the value to remove.</param>
        /// <param name="name">Name of the value to remove.</param>
        public static void RemoveValue(Type type, string name)
        {
            if (name == ItemDefault)
            {
                return;
            }

            object obj = null;
            string typeName = type.Name;

            // Remove from Dictionaries
            Hashtable ht = (Hashtable)Dictionaries[typeName];
            if (ht != null)
            {
                obj = ht[name];
                ht.Remove(name);
            }

            // Remove objects from reverse Dictionaries as well
            if (obj != null)
            {
                PHashtable reverseHT = (PHashtable)reverseDictionaries[typeName];
                // Removes by value, so a property-equal entry is removed from the reverse table.
                reverseHT.Remove(obj);
            }

            Save();
        }

        /// <summary>
        /// Removes the specified value of the specified type from the loaded dictionaries.
        /// </summary>
        /// <param name="typeName">Name of the value's type.</param>
        /// <param name="theObj">The value to remove.</param>
        public static void RemoveValue(string typeName, object theObj)
        {
            Hashtable typeValues = (Hashtable)Dictionaries[typeName];
            PHashtable typeReverseValues = (PHashtable)reverseDictionaries[typeName];
            typeReverseValues?.Remove(theObj);
            if (typeValues != null && typeValues.ContainsValue(theObj))
            {
                // Finds the first name whose stored value equals theObj, using Equals rather than
                // property comparison.
                var styleName = typeValues.Keys.OfType<string>().FirstOrDefault(s => typeValues[s].Equals(theObj));
                if (styleName != null)
                {
                    typeValues.Remove(styleName);
                }
            }
        }

        internal static void Save()
        {
            // The target folder is created on first save; FileMode.Create overwrites the whole
            // file.
            Directory.CreateDirectory(Path.GetDirectoryName(PredefinedStoragePath));
            using (Stream stream = new FileStream(PredefinedStoragePath,
                FileMode.Create, FileAccess.Write))
            {
                XmlDocument document = new XmlDocument();
                GraphXmlSerializationContext context = new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, document, false, false);
                // The root element "StyleConfig" is what the loader reads back as ChildNodes[0].
                document.AppendChild(ChartSerializer.ToXml(Dictionaries, "StyleConfig", context));
                document.Save(stream);
            }
        }

        /// <summary>
        /// Returns a list of the names of values with pointed type, which are contained in Storage/
        /// </summary>
        /// <param name="typeName">Name of the value's type</param>
        /// <returns>A list of styles names</returns>
        public static ArrayList GetNames(string typeName)
        {
            ArrayList a = new ArrayList();
            a.Add(ItemDefault);
            Hashtable h = (Hashtable)Dictionaries[typeName];
            if (h != null)
            {
                a.AddRange(h.Keys);
            }
            a.Sort();
            return a;
        }

        /// <summary>
        /// Returns ItemDefault when obj equals the default (given or newly constructed), the saved
        /// name when a property-equal value is stored, and otherwise ItemCustom.
        /// </summary>
        public static string GetName(object obj, object defaultValue = null)
        {
            if (Dictionaries == null) return ItemDefault;
            if (ConstructorResolver.graphObjectsEqual(obj, defaultValue != null ? defaultValue : GetDefaultValue(obj.GetType())))
                return ItemDefault;
            string result = ItemCustom;
            string typeName = obj.GetType().Name;

            PHashtable typeReverseNames = (PHashtable)reverseDictionaries[typeName];
            if (typeReverseNames != null)
            {
                object v = typeReverseNames[obj];
                if (v != null)
                {
                    result = (string)v;
                }
            }

            return result;
        }

        /// <summary>
        /// Name of the default style item.
        /// </summary>
        public static readonly string ItemDefault = strings.StyleManagerItemDefault;

        /// <summary>
        /// Name of the custom style item.
        /// </summary>
        public static readonly string ItemCustom = strings.StyleManagerItemCustom;

        /// <summary>
        /// Name of the null style item.
        /// </summary>
        public static readonly string ItemNull = strings.StyleManagerItemNull;
        #endregion
    }
}
