/*
 * Adapts a pluggable IXmlItemSerializer to the SerializerBase contract used by ImportManager,
 * forwarding the type, element name, namespace, writing and reading to it.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal class XmlItemSurrogate : SerializerBase
    {
        private IXmlItemSerializer _implementation;


        public XmlItemSurrogate(ImportManager manager, IXmlItemSerializer implementation) : base(manager)
        {
            _implementation = implementation;
        }

        public override Type ObjectType => _implementation.ObjectType;

        public override string ElementName => _implementation.ElementName;

        public override string NamespaceURI => _implementation.Namespace;

        protected override void WriteElement(object item, XmlWriter writer)
        {
            _implementation.Write(writer, item);
        }

        protected override object ReadElement(RdlXmlReader reader)
        {
            // The flag is set on the shared manager before Read runs, so it stays set even if Read
            // throws.
            if (_implementation.IsLegacySerializer)
            {
                Manager.IsConvertedFromLegacyReport = true;
            }

            return _implementation.Read(reader);
        }
    }
}
