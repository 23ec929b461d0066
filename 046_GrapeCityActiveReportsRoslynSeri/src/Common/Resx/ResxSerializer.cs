/*
 * Converts between .resx text and the descriptor tree that the serializer builds for a report.
 * When serializing, WriteProperties walks the root descriptor and its base. It moves constant
 * Resource and Metadata values into a resource dictionary and a metadata list keyed
 * "prefix.Property", and GetResxData then writes both out as resx text. When deserializing, the
 * main and localized resx are read and merged, with local values winning, and their values are
 * pushed back into properties as Resource constants. The metadata read into
 * manager.State.ResourcesMetaData is shared between ReadMetadata, Serialize and Deserialize.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Resources;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Text;
using System;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Resx
{
    static class ResxSerializer
    {
        /// <summary>
        /// Keeps every resource entry of currentResxData but none of its metadata, because
        /// GetResources only enumerates resource entries; the written metadata is exactly the given
        /// list.
        /// </summary>
        public static string UpdateMetadata(string currentResxData, List<DictionaryEntry> metadata)
        {

            var resources = GetResources(currentResxData);
            var result = new List<DictionaryEntry>(metadata);
            return GetResxData(resources, result);
        }

        /// <summary>
        /// Null or empty text gives an empty dictionary; otherwise the text is encoded as UTF-8 and
        /// read from memory.
        /// </summary>
        static Dictionary<string, object> GetResources(string currentResxData)
        {
            if (string.IsNullOrEmpty(currentResxData))
            {
                return new Dictionary<string, object>();
            }
            using (var resxReader =
                new ResXResourceReader(new MemoryStream(Encoding.UTF8.GetBytes(currentResxData))))
            {
                return GetResources(resxReader);
            }
        }
      
        /// <summary>
        /// With null or empty resxData, GetMetaData gets a null reader and returns an empty list,
        /// so ResourcesMetaData is set to a list, not null.
        /// </summary>
        public static void ReadMetadata(ICodeDomSerializationManager manager, string resxData)
        {
            var resxDataReader = !string.IsNullOrEmpty(resxData)
                ? new ResXResourceReader(new MemoryStream(Encoding.UTF8.GetBytes(resxData)))
                : null;
            manager.State.ResourcesMetaData = GetMetaData(resxDataReader);
        }


        /// <summary>
        /// Root and base are both written under "$this", so a base value for the same key
        /// overwrites the root's resource entry and replaces its metadata entry.
        /// </summary>
        public static void Serialize(ICodeDomSerializationManager mgr, RootObjectDescriptor descriptor, string currentResxData, out string resxResult)
        {
            var metaData = new List<DictionaryEntry>();
            var resources = new Dictionary<string, object>();
            WriteProperties(resources, descriptor, "$this", metaData);
            WriteProperties(resources, descriptor.Base, "$this", metaData);
            // With a language set, a key is dropped when currentResxData already holds an Equals
            // value, so only new or changed values are written; e.g. "$this.Text" = "A" in both is
            // left out.
            if (!string.IsNullOrEmpty(mgr.Language))
            {
                var actualResources = GetResources(currentResxData);
                foreach (string key in resources.Keys.ToList())
                {
                    if (actualResources.TryGetValue(key, out var value) &&
                        Equals(resources[key], value))
                    {
                        resources.Remove(key);
                    }
                }
            }
            else if (mgr.State.ResourcesMetaData != null)  //leave all resources
            {
                var metaCollection = mgr.State.ResourcesMetaData.Where(
                    metadataEntry =>
                        metaData.All(
                            x =>
                                x.Key.ToString() != metadataEntry.Key.ToString()));
                foreach (DictionaryEntry metaRes in metaCollection)
                {
                    metaData.Add(metaRes);
                }
            }
            resxResult = GetResxData(resources, metaData);
        }
        
        /// <summary>
        /// Recurses through nested objects and collection items. Each nested object uses its own
        /// Name as the prefix, not the parent's, so keys stay two-part, e.g. "label1.Text". Only
        /// ConstDescriptor values are moved; other values are left untouched.
        /// </summary>
        static void WriteProperties(Dictionary<string, object> resources, ObjectDescriptor obj, string prefix, List<DictionaryEntry> metaData)
        {
            var localProps = new List<String>();
            foreach (var property in obj.Properties)
            {
                switch (property.Type)
                {
                    case PropertyType.Metadata:
                    case PropertyType.Resource:
                        if (property.Value is ConstDescriptor constDescriptor)
                        {
                            var resourceName = prefix + "." + property.Name;
                            if (property.Type == PropertyType.Resource)
                            {
                                resources[resourceName] = constDescriptor.Value;
                            }
                            else
                            {
                                // Removing any earlier entry with this key keeps each metadata key
                                // once, with the last value written winning.
                                metaData.RemoveAll(entry => entry.Key.ToString() == resourceName);
                                metaData.Add(new DictionaryEntry(resourceName, constDescriptor.Value));
                            }

                            // A localized object's property is removed from the tree, leaving the
                            // value only in the resx. A non-localized one is rewritten as a
                            // resources.GetString call on the same key, which
                            // DecodeComponentResources resolves when reading back.
                            if (obj.Localized)
                            {
                                localProps.Add(property.Name);
                            }
                            else
                            {
                                property.Type = PropertyType.Property;
                                property.Value = new MemberDescriptor
                                {
                                    MemberType = MemberTypes.Method,
                                    Owner = "resources",
                                    Name = "GetString",
                                    Arguments = new[]
                                    {
                                        new ConstDescriptor {TypeName = "System.String", Value = resourceName},
                                    },
                                };
                            }
                        }
                        break;

                    case PropertyType.Property when property.Value is ObjectDescriptor objectDescriptor:
                        WriteProperties(resources, objectDescriptor, objectDescriptor.Name, metaData);
                        break;

                    case PropertyType.Property when property.Value is CollectionDescriptor collectionDescriptor:
                        foreach (var item in collectionDescriptor.Values.OfType<ObjectDescriptor>())
                        {
                            WriteProperties(resources, item, item.Name, metaData);
                        }
                        break;
                }
            }

            // Removal is deferred until after the loop so obj.Properties is not changed while it
            // is being enumerated.
            foreach (var prop in localProps)
            {
                obj.RemoveProperty(prop);
            }
        }
        
        /// <summary>
        /// Metadata is applied first, then prefix-keyed values for localized components, then
        /// GetString/GetObject calls anywhere in the tree. Later steps overwrite earlier ones on
        /// the same property.
        /// </summary>
        public static void Deserialize(
            RootObjectDescriptor rootComponent,
            ICodeDomSerializationManager manager,
            string resxData,
            string resxDataLocal)
        {

            var resxDataReader = !string.IsNullOrEmpty(resxData)
                ? new ResXResourceReader(new MemoryStream(Encoding.UTF8.GetBytes(resxData)))
                : null;

            var resxDataLocalReader = !string.IsNullOrEmpty(resxDataLocal)
                ? new ResXResourceReader(new MemoryStream(Encoding.UTF8.GetBytes(resxDataLocal)))
                : null;

            ReadMetadata(manager, resxData);
            // Local values override main ones for the same key; see Merge.
            var resources = Merge(GetResources(resxDataReader), GetResources(resxDataLocalReader));

            const string componentPrefix = "$this";
            foreach (DictionaryEntry metaEntry in manager.State.ResourcesMetaData)
            {
                if (metaEntry.Key is string key && key.StartsWith("$this."))
                {
                    var propName = key.Substring("$this.".Length);
                    // these properties are already decoded during component creation
                    if (propName != "Localizable" && propName != "Language")
                    {
                        var property = rootComponent.GetProperty(propName);
                        // Metadata keys that name no existing root property are ignored.
                        if (property != null)
                        {
                            property.Value = new ConstDescriptor { Value = metaEntry.Value };
                            property.Type = PropertyType.Resource;
                        }
                    }
                }
            }

            // Only the root and its direct localized child objects are decoded by prefix; a child
            // is skipped when its Name is not a non-empty constant.
            DecodeLocalizedComponent(resources, rootComponent, componentPrefix);
            foreach (var o in rootComponent.Properties.Select(p => p.Value).OfType<ObjectDescriptor>().Where(o => o.Localized))
            {
                var name = (o["Name"] as ConstDescriptor)?.Value?.ToString();
                if (!string.IsNullOrEmpty(name))
                {
                    var prefix = name;
                    DecodeLocalizedComponent(resources, o, prefix);
                }
            }
            DecodeComponentResources(resources, rootComponent);

        }

        /// <summary>
        /// Matches only properties whose value is a one-argument resources.GetString or
        /// resources.GetObject call with a constant argument. A found key turns the property into a
        /// Resource constant. A missing key or a non-string or empty argument removes the property.
        /// </summary>
        private static void DecodeComponentResources(Dictionary<string, object> actualResxData, ObjectDescriptor component)
        {
            var toRemove = new List<Property>();
            // Читаем ресурс для компонента если собственность локализуется
            foreach (var property in component.Properties)
            {
                if (property.Value is MemberDescriptor memberDesc && memberDesc.Owner == "resources" &&
                    memberDesc.Name is "GetString" or "GetObject" && memberDesc.Arguments.Length == 1 &&
                    memberDesc.Arguments[0] is ConstDescriptor argument)
                {
                    var resourceName = argument.Value as string;
                    if (!string.IsNullOrEmpty(resourceName) && actualResxData.TryGetValue(resourceName, out var value))
                    {
                        property.Value = new ConstDescriptor {Value = value};
                        property.Type = PropertyType.Resource;
                    }
                    else
                    {
                        toRemove.Add(property);
                    }
                }
            }
            // Removal waits until the scan is finished so the property collection is not changed
            // mid-enumeration.
            foreach(var property in toRemove)
                component.RemoveProperty(property.Name);

            // Для каждого суб-компонента повторяем
            foreach (var property in component.Properties.Select(p => p.Value))
            {
                // Localized objects are skipped here because their values came from prefix
                // decoding. Collection items are visited whether localized or not.
                if (property is ObjectDescriptor objectDescriptor && !objectDescriptor.Localized)
                {
                    DecodeComponentResources(actualResxData, objectDescriptor);
                }
                else if (property is CollectionDescriptor collectionDescriptor)
                {
                    foreach (var obj in collectionDescriptor.Values.OfType<ObjectDescriptor>())
                    {
                        DecodeComponentResources(actualResxData, obj);
                    }
                }

            }
        }

        /// <summary>
        /// Splits each key on '.' and compares the first part with the prefix, using the second
        /// part as the property name. "$this.Text" sets Text on the component; "label1.Font.Size"
        /// sets Font, with further parts ignored. Keys without a dot are skipped.
        /// </summary>
        static void DecodeLocalizedComponent(
            Dictionary<string, object> resources,
            ObjectDescriptor rootComponent,
            string componentPrefix)
        {
            foreach (var resKey in resources.Keys)
            {
                var nameParts = resKey.Split('.');
                if (nameParts.Length >= 2)
                {
                    var propName = nameParts[0];
                    var propShortName = nameParts[1];
                    if (propName == componentPrefix)
                    {
                        var property = rootComponent.GetProperty(propShortName);
                        property.Value = new ConstDescriptor { Value = resources[resKey] };
                        property.Type = PropertyType.Resource;
                    }
                }
            }
        }


        static string GetResxData(Dictionary<string, object> data, List<DictionaryEntry> metaData)
        {
            // Mono's ResXResourceWriter starts its document only with the first entry (Generate fails on none):
            // no entries give no resource text.
            if (data.Count == 0 && metaData.Count == 0)
                return string.Empty;
            // Resources are added before metadata, and metadata keys are converted with ToString.
            using (var resxWriter = new StringWriter())
            {
                using (var writer = new ResXResourceWriter(resxWriter))
                {
                    foreach (var kv in data)
                        writer.AddResource(kv.Key, kv.Value);
                    foreach (var md in metaData)
                        writer.AddMetadata(md.Key.ToString(), md.Value);
                    
                    // Generate writes the document into the StringWriter before its text is read;
                    // Close follows so the returned string holds the finished document.
                    writer.Generate();
                    writer.Close();
                    return resxWriter.ToString();
                }
            }
        }
        
        static List<DictionaryEntry> GetMetaData(ResXResourceReader resxData)
        {
            var metaData = new List<DictionaryEntry>();

            if (resxData == null)
            {
                return metaData;
            }

            // With UseResXDataNodes off, metadata values come back as their deserialized objects
            // rather than ResXDataNode wrappers.
            resxData.UseResXDataNodes = false;
            var enumerator = resxData.GetMetadataEnumerator();
            while (enumerator.MoveNext())
            {
                var current = (DictionaryEntry)enumerator.Current;
                metaData.Add(current);
            }
            return metaData;
        }

        /// <summary>
        /// A null reader gives an empty dictionary. A repeated key keeps the value that is read
        /// last.
        /// </summary>
        static Dictionary<string, object> GetResources(ResXResourceReader resxData)
        {

            var resources = new Dictionary<string, object>();

            if (resxData == null)
            {
                return resources;
            }

            foreach (DictionaryEntry resEntry in resxData)
            {
                resources[resEntry.Key.ToString()] = resEntry.Value;
            }
            return resources;
        }

        /// <summary>
        /// Starts from a copy of the local dictionary and adds only those main keys it lacks. For
        /// example, main {"$this.Text":"A","$this.Tag":"T"} and local {"$this.Text":"B"} give
        /// {"$this.Text":"B","$this.Tag":"T"}.
        /// </summary>
        static Dictionary<string, object> Merge(
            Dictionary<string, object> resxData,
            Dictionary<string, object> resxDataLocal)
        {

            var result = new Dictionary<string, object>(resxDataLocal);
            foreach (var entry in resxData.Where(entry => !result.ContainsKey(entry.Key)))
            {
                result.Add(entry.Key, entry.Value);
            }
            return result;
        }
    }

}
