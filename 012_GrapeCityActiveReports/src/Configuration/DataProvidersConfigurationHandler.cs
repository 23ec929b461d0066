/*
 * Reads the DataProviders configuration section and returns the resulting list of
 * DataProviderInfo. It seeds a case-insensitive map with the defaults, then applies the section's
 * child elements in document order. clear empties the map, remove deletes one key, and add builds
 * an entry and stores it under its invariant name, replacing any earlier entry. Entries that
 * cannot be built are skipped silently, while an unknown element name stops parsing with a
 * configuration error.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
    internal class DataProvidersConfigurationHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// Element names are lowercased with ToLowerInvariant before being matched against these,
        /// so &lt;Add&gt;, &lt;ADD&gt; and &lt;add&gt; all count as add.
        /// </summary>
        private const string ElementAdd = "add";
        private const string ElementRemove = "remove";
        private const string ElementClear = "clear";
        private const string AttrName = "name";
        private const string AttrType = "type";
        private const string AttrDisplayName = "displayName";
        private const string AttrAdapterType = "adapterType";
        private const string AttrSchemaProviderType = "schemaProviderType";
        private const string AttrCommandTextEditorType = "commandTextEditorType";
        private const string AttrConnectStringEditorType = "connectStringEditorType";
        private const string AttrQueryDesignerSupported = "queryDesignerSupported";

        /// <summary>
        /// Parses XML and creates DataProviders for report.
        /// </summary>
        /// <param name="parent">Configuration settings in a corresponding parent configuration section.</param>
        /// <param name="configContext">Configuration context object.</param>
        /// <param name="section">An <see cref="XmlNode"/> that contains the configuration information from the configuration file.</param>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // Kept apart from the working map so that TryCreateDataProvider can still tell
            // built-in names from custom ones after a clear or remove has taken them out of
            // providers.
            var defaultProviders = DataProviderDefaults.GetDefaultDataProviders();
            // Like the defaults, this map ignores key case, so remove or add with "sql" matches
            // the built-in "SQL" entry.
            var providers = new Dictionary<string, DataProviderInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var defaultProvider in defaultProviders)
            {
                providers.Add(defaultProvider.Key, defaultProvider.Value);
            }

            // Order matters: with <clear/> followed by <add name="CSV" .../>, only CSV is left,
            // while with the add first and the clear after it, the result is empty.
            foreach (XmlNode node in section.ChildNodes)
            {
                // Comments, whitespace and other non-element nodes are ignored, so only elements
                // can change the map or raise the unknown-element error.
                if (node.NodeType != XmlNodeType.Element)
                    continue;

                var key = node.Name.ToLowerInvariant();
                switch (key)
                {
                    // This drops the built-in defaults as well, not only entries added earlier in
                    // the section.
                    case ElementClear:
                        providers.Clear();
                        break;
                    case ElementRemove:
                        // A remove without a name attribute does nothing. Removing a key that is
                        // not present is also a no-op, because Dictionary.Remove just returns
                        // false.
                        var name = ConfigurationHelper.FindAttributeIgnoreCase(node.Attributes, AttrName);
                        if (!string.IsNullOrEmpty(name))
                        {
                            providers.Remove(name);
                        }

                        break;
                    case ElementAdd:
                        // A null result, from a missing name or type or from any exception while
                        // building, leaves the map unchanged without reporting anything.
                        var info = TryCreateDataProvider(node, defaultProviders);
                        if (info.HasValue)
                        {
                            var invariantName = info.Value.InvariantName;
                            // new provider overrides default one
                            providers[invariantName] = info.Value;
                        }

                        break;
                    default:
                        // Any other element name aborts the whole section, and the message quotes
                        // the name as written, before lowercasing.
                        throw new ConfigurationErrorsException($"Unknown element '{node.Name}' in <DataProviders> section.");
                }
            }

            // Copies the surviving values into a new list, so later changes to the map do not
            // affect the caller's result.
            return new List<DataProviderInfo>(providers.Values);
        }

        /// <summary>
        /// Builds one provider from an add element, or returns null. Every exception inside,
        /// including a bad queryDesignerSupported value, becomes a null result.
        /// </summary>
        private DataProviderInfo? TryCreateDataProvider(XmlNode node, Dictionary<string, DataProviderInfo> defaultProviders)
        {
            try
            {
                var attributes = node.Attributes;

                var name = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrName);
                var type = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrType);

                // Both name and type are required. An entry missing either is dropped, and no
                // defaults are filled in for it.
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type))
                {
                    return null;
                }

                // Without a displayName attribute, the caption is the provider name itself.
                var displayName = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrDisplayName) ?? name;
                string? adapter = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrAdapterType);
                string? schema = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrSchemaProviderType);
                var commandTextEditor = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrCommandTextEditorType);
                var connectStringEditor = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrConnectStringEditorType);
                // An explicit attribute is parsed with bool.Parse, which accepts "true" or "false"
                // in any case. A value such as "yes" throws a FormatException, which the catch
                // turns into a skipped entry. With no attribute, the flag comes from the provider
                // name, for example true for "mysql".
                var queryDesignerSupported = ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrQueryDesignerSupported) != null ?
                    bool.Parse(ConfigurationHelper.FindAttributeIgnoreCase(attributes, AttrQueryDesignerSupported)) :
                        DataProviderUtils.IsQueryDesignerSupported(name);

                (Type? CommandEditorType, Type? ConnectEditorType) editors = DataProviderUtils.GetEditorTypes(commandTextEditor, connectStringEditor);
                Type? commandTextEditorType = editors.CommandEditorType;
                Type? connectStringEditorType = editors.ConnectEditorType;
                // Explicit adapterType and schemaProviderType attributes are kept as given.
                // Otherwise the name decides them, the same way as for the defaults.
                adapter = DataProviderUtils.ResolveAdapterAssemblyName(name, adapter);
                schema = DataProviderUtils.ResolveSchemaProviderAssemblyName(name, schema);
                // Case-insensitive check, so "sql" counts as a built-in provider here.
                var isCustomProvider = !defaultProviders.ContainsKey(name);

                // Uses the overload that also takes the resolved editor types. The defaults use a
                // shorter overload without them.
                return new DataProviderInfo(name, type, displayName, commandTextEditorType, connectStringEditorType, queryDesignerSupported,
                    adapter, schema, isCustomProvider);
            }
            catch (Exception)
            {
                // Any failure here, whether in parsing, in resolving defaults or in the
                // constructor, drops only this one add element.
                return null;
            }
        }
    }
}
