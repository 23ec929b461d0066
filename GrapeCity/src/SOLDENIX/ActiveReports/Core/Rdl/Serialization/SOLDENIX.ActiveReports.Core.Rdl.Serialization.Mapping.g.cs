namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using System.Collections.Generic;
    using System.Xml;
    using GrapeCity.ActiveReports.Rdl;

    internal static class MappingBuilders
    {
        public static ElementMapBuilder<T> Class<T>(NamespaceUriIdentifier namespaceUriIdentifier)
                where T : new() => new ElementMapBuilder<T>(typeof(T).Name, namespaceUriIdentifier);

        public static ElementMapBuilder<T> Class<T>(string itemName, NamespaceUriIdentifier namespaceUriIdentifier)
                where T : new() => new ElementMapBuilder<T>(itemName, namespaceUriIdentifier);

        public static ObjectSerializer Collection<T, TI>(RdlSerializationContext manager, string elementName,
                                                         NamespaceUriIdentifier namespaceUriIdentifier)
                where T :
                        class, IList<TI>, new() where TI : class =>
                new CollectionMappingBuilder<T, TI>(manager, elementName, namespaceUriIdentifier);

        private class CollectionMappingBuilder<T, TI> : CollectionSerializer<T, TI> where T :
                class, IList<TI>, new() where TI : class
        {
            private readonly string _elementName;
            private readonly string _ns;

            public CollectionMappingBuilder(RdlSerializationContext manager, string elementName,
                                            NamespaceUriIdentifier namespaceUriIdentifier) :
                    base(manager)
            {
                _elementName = elementName;
                _ns = manager.GetNamespaceUri(namespaceUriIdentifier);
            }

            public override string ElementName => _elementName;
            protected override void WriteCore(object value, XmlWriter writer)
            {
                T collection = (T)value;
                if (collection.Count == 0)
                {
                    return;
                }

                writer.WriteStartElement(
                        writer.LookupPrefix(_ns) ?? "dd",
                        ElementName, _ns);
                foreach (var item in collection)
                {
                    object temp = item;
                    WriteObjectSurrogate(temp, writer);
                }

                writer.WriteEndElement();
            }
        }
    }
}
