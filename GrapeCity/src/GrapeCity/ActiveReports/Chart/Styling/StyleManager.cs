/*
 * Keeps a process-wide store of named style values, grouped by the short type name of each value,
 * and saves it as XML. The Dictionaries property loads the store lazily on first access. It reads
 * a file under the user's Personal folder, or else roaming isolated storage, and at the same time
 * fills reverseDictionaries, which maps each stored object back to its name. The public methods
 * read or edit both maps together, and SaveValue and RemoveValue(Type, string) then call Save to
 * rewrite the whole store. GetValue and GetName translate between names and values, treating
 * ItemDefault and ItemNull as reserved names.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Styling
{
    public sealed class StyleManager
    {
        private const string StorageFileName = "GraphStyles.xml";

        /// <summary>
        /// Reserved name for a newly constructed instance of the requested type; SaveValue and
        /// RemoveValue(Type, string) ignore it, and GetNames always lists it.
        /// </summary>
        public static readonly string ItemDefault;

        /// <summary>
        /// Name GetName returns for an object that differs from its default and has no stored
        /// match.
        /// </summary>
        public static readonly string ItemCustom;

        /// <summary>
        /// Reserved name that GetValue turns into null.
        /// </summary>
        public static readonly string ItemNull;

        /// <summary>
        /// Null until the Dictionaries getter first runs; then maps Type.Name to a Hashtable of
        /// style name to stored object, so types with the same short name in different namespaces
        /// share one entry.
        /// </summary>
        private static Hashtable dictionaries;

        /// <summary>
        /// Per type name, a PHashtable from stored object back to its name; the editing methods
        /// update it alongside dictionaries.
        /// </summary>
        private static Hashtable reverseDictionaries;

        /// <summary>
        /// All members are static; the private constructor prevents instances.
        /// </summary>
        private StyleManager()
        {
        }

        /// <summary>
        /// Returns a read-only stream on an existing file, or null when the file is missing or
        /// opening it throws, so the caller can fall back to isolated storage.
        /// </summary>
        private static FileStream SafeOpenFile(string filePath)
        {
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    return new FileStream(filePath, FileMode.Open, FileAccess.Read);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// A fixed relative name from the resource table combined with the Personal folder; loading
        /// tries this file first, and Save writes only here.
        /// </summary>
        private static string PredefinedStoragePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ResourceStringTable.GetResourceString(17698));
            }
        }

        private static Hashtable Dictionaries
        {
            get
            {
                // The load runs once; afterwards dictionaries is non-null, even after a failure,
                // so the file is not read again.
                if (dictionaries == null)
                {
                    Stream stream = SafeOpenFile(PredefinedStoragePath);
                    // If the Personal-folder file can't be opened, a store scoped to user,
                    // assembly and roaming profile is tried, and any isolated-storage error leaves
                    // stream null.
                    if (stream == null)
                    {
                        try
                        {
                            IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Roaming, null, null);
                            if (store.FileExists(ResourceStringTable.GetResourceString(17604)))
                            {
                                stream = new IsolatedStorageFileStream(ResourceStringTable.GetResourceString(17604), FileMode.Open, store);
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (stream != null)
                    {
                        try
                        {
                            XmlDocument document = new XmlDocument();
                            // With no resolver, the parser does not fetch external entities or
                            // DTDs that the file references.
                            document.XmlResolver = null;
                            document.Load(stream);
                            stream.Close();
                            GraphXmlSerializationContext context = new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, document, false, false);
                            object loaded = new Hashtable();
                            // The root element is read as a Hashtable of type name to an inner
                            // Hashtable of style name to value.
                            XmlSerializationHelper.ReadValue(ref loaded, document.ChildNodes[0], typeof(Hashtable), context);
                            dictionaries = (Hashtable)loaded;
                            // A reverse PHashtable is built for each type so an object can be
                            // mapped to its name; if two names hold property-equal objects, the
                            // name enumerated last wins.
                            IDictionaryEnumerator enumerator = dictionaries.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                PHashtable reverse = new PHashtable();
                                reverseDictionaries.Add(enumerator.Key, reverse);
                                IDictionaryEnumerator enumerator2 = ((Hashtable)enumerator.Value).GetEnumerator();
                                while (enumerator2.MoveNext())
                                {
                                    reverse[enumerator2.Value] = enumerator2.Key;
                                }
                            }
                        }
                        catch
                        {
                            // Any parse, cast or duplicate-key failure drops partial results from
                            // both maps, so the store starts empty rather than half loaded.
                            dictionaries = null;
                            reverseDictionaries.Clear();
                        }
                        finally
                        {
                            stream.Close();
                        }
                    }

                    // Reached when no file was found or loading failed; an empty store is used
                    // from then on.
                    if (dictionaries == null)
                    {
                        dictionaries = new Hashtable();
                    }
                }

                return dictionaries;
            }
        }

        /// <summary>
        /// Type must have a public parameterless constructor; otherwise GetConstructor returns null
        /// and the Invoke call throws NullReferenceException.
        /// </summary>
        private static object GetDefaultValue(Type type)
        {
            return type.GetConstructor(new Type[0]).Invoke(new object[0]);
        }

        /// <summary>
        /// True only when type's table holds a non-null value under name; reserved names count only
        /// if they were actually stored.
        /// </summary>
        public static bool ContainsValue(Type type, string name)
        {
            object obj = null;
            Hashtable typeValues = (Hashtable)Dictionaries[type.Name];
            if (typeValues != null)
            {
                obj = typeValues[name];
            }

            return obj != null;
        }

        /// <summary>
        /// Reading Dictionaries forces the lazy load, which also fills reverseDictionaries. The
        /// lookup goes through PComparer, so an IComparableByProperties object finds the name
        /// stored for a different instance with equal properties.
        /// </summary>
        public static bool ContainsValue(string typeName, object theObj, out string name)
        {
            Hashtable allDictionaries = Dictionaries;
            if (allDictionaries == null)
            {
                name = null;
                return false;
            }

            object result = null;
            PHashtable reverse = (PHashtable)reverseDictionaries[typeName];
            if (reverse != null)
            {
                result = reverse[theObj];
            }

            name = (result as string);
            return result != null;
        }

        /// <summary>
        /// Order matters: null, empty and ItemDefault yield a new default instance before any store
        /// lookup, and ItemNull yields null. Only then is the store searched under type.Name, and
        /// an unknown name throws InvalidCastException naming it. A found value is passed to
        /// ChartUtilities.CloneItem, and that result is returned.
        /// </summary>
        public static object GetValue(Type type, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return GetDefaultValue(type);
            }

            if (name == ItemDefault)
            {
                return GetDefaultValue(type);
            }

            if (name == ItemNull)
            {
                return null;
            }

            object value = null;
            Hashtable typeValues = (Hashtable)Dictionaries[type.Name];
            if (typeValues != null)
            {
                value = typeValues[name];
            }

            if (value == null)
            {
                throw new InvalidCastException(string.Format(strings.boed, name));
            }

            return ChartUtilities.CloneItem(value);
        }

        /// <summary>
        /// Stores obj under its runtime type name, creating the forward and reverse tables together
        /// for a new type, then rewrites the file. Hashtable.Add throws ArgumentException when the
        /// name already exists for that type, before anything is saved.
        /// </summary>
        public static void SaveValue(object obj, string name)
        {
            if (name == ItemDefault)
            {
                return;
            }

            string typeName = obj.GetType().Name;
            Hashtable typeValues = (Hashtable)Dictionaries[typeName];
            PHashtable reverse = (PHashtable)reverseDictionaries[typeName];
            if (typeValues == null)
            {
                typeValues = new Hashtable();
                Dictionaries.Add(typeName, typeValues);
                reverse = new PHashtable();
                reverseDictionaries.Add(typeName, reverse);
            }

            // When the object supports ICloneable, both maps hold the Clone() result rather than
            // the caller's instance.
            if (obj is ICloneable)
            {
                obj = (obj as ICloneable).Clone();
            }

            typeValues.Add(name, obj);
            reverse[obj] = name;
            Save();
        }

        /// <summary>
        /// The reverse-table cast relies on both tables having been created together for the type.
        /// An unknown name still triggers a save.
        /// </summary>
        public static void RemoveValue(Type type, string name)
        {
            if (name == ItemDefault)
            {
                return;
            }

            object value = null;
            string typeName = type.Name;
            Hashtable typeValues = (Hashtable)Dictionaries[typeName];
            if (typeValues != null)
            {
                value = typeValues[name];
                typeValues.Remove(name);
            }

            if (value != null)
            {
                ((PHashtable)reverseDictionaries[typeName]).Remove(value);
            }

            Save();
        }

        /// <summary>
        /// Doesn't call Save, so the change stays in memory until a later Save. The reverse entry
        /// is removed first; the forward table loses only the first key whose value Equals theObj.
        /// </summary>
        public static void RemoveValue(string typeName, object theObj)
        {
            Hashtable typeValues = (Hashtable)Dictionaries[typeName];
            PHashtable reverse = (PHashtable)reverseDictionaries[typeName];
            if (reverse != null)
            {
                reverse.Remove(theObj);
            }

            if (typeValues == null || !typeValues.ContainsValue(theObj))
            {
                return;
            }

            string key = typeValues.Keys.OfType<string>().FirstOrDefault(s => typeValues[s].Equals(theObj));
            if (key != null)
            {
                typeValues.Remove(key);
            }
        }

        /// <summary>
        /// Creates the folder if needed, then truncates and rewrites the file with the entire store
        /// as one XML document whose root element name comes from the resource table. I/O
        /// exceptions reach the caller.
        /// </summary>
        internal static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PredefinedStoragePath));
            using (Stream stream = new FileStream(PredefinedStoragePath, FileMode.Create, FileAccess.Write))
            {
                XmlDocument document = new XmlDocument();
                GraphXmlSerializationContext context = new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, document, false, false);
                document.AppendChild(XmlSerializationHelper.SerializeValue(Dictionaries, ResourceStringTable.GetResourceString(17537), context));
                document.Save(stream);
            }
        }

        /// <summary>
        /// ItemDefault is sorted together with the stored names using ArrayList's default comparer,
        /// so it need not come first; an unknown type yields a list holding only ItemDefault.
        /// </summary>
        public static ArrayList GetNames(string typeName)
        {
            ArrayList names = new ArrayList();
            names.Add(ItemDefault);
            Hashtable typeValues = (Hashtable)Dictionaries[typeName];
            if (typeValues != null)
            {
                names.AddRange(typeValues.Keys);
            }

            names.Sort();
            return names;
        }

        /// <summary>
        /// Compares obj by properties with defaultValue, or with a new instance of obj's type when
        /// none is given, and returns ItemDefault on a match. Otherwise the reverse table supplies
        /// the stored name, or ItemCustom if there is none. obj must not be null.
        /// </summary>
        public static string GetName(object obj, object defaultValue = null)
        {
            Hashtable hashtable = Dictionaries;
            if (hashtable == null)
            {
                return ItemDefault;
            }

            bool isDefault = ChartUtilities.EqualsByProperties(obj, defaultValue ?? GetDefaultValue(obj.GetType()));
            if (isDefault)
            {
                return ItemDefault;
            }

            string name = ItemCustom;
            string typeName = obj.GetType().Name;
            PHashtable reverse = (PHashtable)reverseDictionaries[typeName];
            if (reverse == null)
            {
                return name;
            }

            object value = reverse[obj];
            if (value != null)
            {
                name = (string)value;
            }

            return name;
        }

        /// <summary>
        /// reverseDictionaries is created here because the Dictionaries loader adds to it without
        /// checking for null.
        /// </summary>
        static StyleManager()
        {
            ItemDefault = strings.bofs;
            ItemCustom = strings.bofr;
            ItemNull = strings.boft;
            reverseDictionaries = new Hashtable();
        }

        /// <summary>
        /// Hashtable keyed by style objects. PHashCodeProvider gives every key hash 0, which puts
        /// all keys in one bucket, so equality rests only on PComparer. Property-equal objects then
        /// match even when their own GetHashCode values differ.
        /// </summary>
        internal class PHashtable : Hashtable
        {
            public PHashtable()
            {
                comparer = new PComparer();
                hcp = new PHashCodeProvider();
            }

            internal class PComparer : IComparer
            {
                /// <summary>
                /// Hashtable only tests the result against zero, so this returns 0 for equal and 1
                /// otherwise, never an ordering.
                /// </summary>
                public int Compare(object a, object b)
                {
                    IComparableByProperties comparable = a as IComparableByProperties;
                    if (comparable != null)
                    {
                        return (!comparable.EqualsByProperties(b)) ? 1 : 0;
                    }

                    return (!a.Equals(b)) ? 1 : 0;
                }
            }

            internal class PHashCodeProvider : IHashCodeProvider
            {
                public int GetHashCode(object obj)
                {
                    return 0;
                }
            }
        }
    }
}
