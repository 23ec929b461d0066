/*
 * Supplies the designer with XML serializers that copy report objects to and from streams.
 * GetSerializer returns a flat CustomTypeSerializer for six data and resource types. For any other
 * type it returns a DesignerSerialization bound to the requested type and, when a factory was
 * given, the current report. DesignerSerialization writes report items and page headers or footers
 * inside a Snippet wrapper and appends the item's localized property values. On reading it unwraps
 * the snippet and merges those values back into the report. Every serializer owns its own
 * ImportManager, whose surrogate table decides how each object is written and read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class DesignerSerializationProvider : IComponentSerializationProvider
    {
        /// <summary>
        /// Null when the parameterless constructor is used; deserialization then skips any
        /// localized block.
        /// </summary>
        private readonly Func<Report> _report;

        public DesignerSerializationProvider()
        {
        }

        public DesignerSerializationProvider(Func<Report> report)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));
            _report = report;
        }
        object IComponentSerializationProvider.GetSerializer(Type objectType)
        {
            if (objectType == null)
                throw new ArgumentNullException(nameof(objectType));

            // These are exact type comparisons, so a subclass of one of the six types falls
            // through to DesignerSerialization.
            if (objectType == typeof(DataSet))
                return new CustomTypeSerializer<DataSet>();
            if (objectType == typeof(DataSource))
                return new CustomTypeSerializer<DataSource>();
            if (objectType == typeof(EmbeddedImage))
                return new CustomTypeSerializer<EmbeddedImage>();
            if (objectType == typeof(EmbeddedStyleSheet))
                return new CustomTypeSerializer<EmbeddedStyleSheet>();
            if (objectType == typeof(ReportParameter))
                return new CustomTypeSerializer<ReportParameter>();
            if (objectType == typeof(ReportSection))
                return new CustomTypeSerializer<ReportSection>();
            // The report factory is called here; a provider built without one passes no report.
            return new DesignerSerialization(_report != null ? _report() : null, objectType);
        }
        private sealed class DesignerSerialization : IComponentSerializationService
        {
            private readonly ImportManager _manager;
            private readonly Type _type;
            private readonly Report _report;

            public DesignerSerialization(Report report, Type type)
            {
                _type = type;
                // Each serializer instance gets its own manager, whose surrogate table resolves
                // the writer and reader for every object it handles.
                _manager = new ImportManager();
                _report = report;
            }

            void IComponentSerializationService.Serialize(object sourceObject, Stream toStream)
            {
                // Turns cell processing off process-wide during writing; the reset below runs in a
                // finally block.
                SerializerBase.SkipCellProcessing = true;
                try
                {
                if (sourceObject == null)
                    throw new ArgumentNullException(nameof(sourceObject));
                if (toStream == null)
                    throw new ArgumentNullException(nameof(toStream));

                var reportItem = sourceObject as ReportItem;
                var pageHeaderFooter = sourceObject as PageHeaderFooter;
                if (reportItem != null)
                {
                    SerializeReportItem(reportItem, toStream);
                }
                else if (pageHeaderFooter != null)
                {
                    SerializePageHeaderFooter(pageHeaderFooter, toStream);
                }
                else
                {
                    throw new ArgumentException("Can serialize only ReportItems and PageHeaders/Footer", nameof(sourceObject));
                }
                }
                finally
                {
                SerializerBase.SkipCellProcessing = false;
                }
            }

            /// <summary>
            /// Writes Snippet, then ReportItems, then the item, followed by an optional
            /// LocalizedProperties element, all in the snippet namespace. The report namespace is
            /// declared as the default on ReportItems, so the item's own elements fall into it.
            /// </summary>
            private void SerializeReportItem(ReportItem reportItem, Stream toStream)
            {

                // The surrogate is found from the instance rather than from _type, so the item's
                // actual class decides how it is written.
                SerializerBase surrogate = _manager.Surrogates.GetSurrogate(reportItem);
                if (surrogate == null)
                    throw new InvalidOperationException("Failed to obtain surrogate");

                // Indented with one tab per level.
                var xmlWriter = new XmlTextWriter(toStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 1,
                    IndentChar = (char)9
                };
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("snp", "Snippet", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
                xmlWriter.WriteStartElement("snp", "ReportItems", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
                xmlWriter.WriteAttributeString("xmlns", _manager.NamespaceUri);

                surrogate.Write(reportItem, xmlWriter);

                xmlWriter.WriteEndElement();

                // Localized values for this item are gathered from _report, which is null for a
                // provider built without a factory. Only a non-empty result adds the
                // LocalizedProperties element.
                var resources = RomUtils.FindLocalizedProperties(reportItem, _report);
                if (resources != null && resources.Count > 0)
                {
                    xmlWriter.WriteStartElement("snp", "LocalizedProperties",
                        _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
                    _manager.Surrogates.GetSurrogate(typeof(LocalizationResourceCollection)).Write(resources, xmlWriter);
                    xmlWriter.WriteEndElement();
                }

                // Closes Snippet. ReportItems was closed before the localized block, so the two
                // are siblings.
                xmlWriter.WriteEndElement();
                xmlWriter.Close();

            }
            /// <summary>
            /// Same Snippet layout with a PageHeaderFooter wrapper; no localized properties are
            /// written for headers and footers.
            /// </summary>
            private void SerializePageHeaderFooter(PageHeaderFooter pageHeaderFooter, Stream toStream)
            {
                SerializerBase surrogate = _manager.Surrogates.GetSurrogate(typeof(PageHeaderFooter));
                if (surrogate == null)
                    throw new InvalidOperationException("Failed to obtain surrogate");

                var xmlWriter = new XmlTextWriter(toStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 1,
                    IndentChar = (char)9
                };
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("snp", "Snippet", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
                xmlWriter.WriteStartElement("snp", "PageHeaderFooter", _manager.GetNamespaceUri(NamespaceUriIdentifier.Snippet));
                xmlWriter.WriteAttributeString("xmlns", _manager.NamespaceUri);

                surrogate.Write(pageHeaderFooter, xmlWriter);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.Close();
            }

            /// <summary>
            /// Expects the snippet layout written above. The two wrapper start tags are skipped,
            /// the surrogate for the type given to GetSerializer reads the object, and any trailing
            /// localized block is merged into the report.
            /// </summary>
            object IComponentSerializationService.Deserialize(Stream fromStream)
            {
                if (fromStream == null)
                    throw new ArgumentException("Invalid stream to deserialize", nameof(fromStream));

                SerializerBase surrogate = _manager.Surrogates.GetSurrogate(_type);
                if (surrogate == null)
                    throw new InvalidOperationException("Failed to obtain surrogate");

                // DTDs are refused and no external resources are resolved. CloseInput false leaves
                // the caller's stream open after the readers are disposed.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                    CloseInput = false
                };
                using (XmlReader baseReader = XmlReader.Create(fromStream, settings))
                {
                    using (var reader = new RdlXmlReader(baseReader, _manager))
                    {
                        // Steps past the Snippet start tag, then past whichever of ReportItems or
                        // PageHeaderFooter was written.
                        reader.MoveToContent();
                        reader.ReadStartElement();
                        reader.MoveToContent();
                        reader.ReadStartElement();

                        reader.MoveToContent();
                        var item = surrogate.Read(reader);

                        // Only when input remains does it consume two end tags and look for a
                        // following element; otherwise the item is returned as read.
                        if (reader.EOF == false)
                        {
                            reader.ReadEndElement();
                            reader.MoveToContent();
                            reader.ReadEndElement();

                            reader.MoveToContent();
                            // A start element here is treated as the LocalizedProperties wrapper,
                            // and it is read only when a report is available to receive the
                            // values.
                            if (reader.IsStartElement() && _report != null)
                            {
                                reader.ReadStartElement();
                                reader.MoveToContent();
                                var locals = _manager.Surrogates.GetSurrogate(typeof(LocalizationResourceCollection))
                                    .Read(reader) as LocalizationResourceCollection;

                                if (locals != null)
                                {
                                    // The culture indexer creates a missing culture, and
                                    // AddResourceValue overwrites an existing key. Pasted values
                                    // therefore replace the report's current ones for the same
                                    // culture and key.
                                    foreach (KeyValuePair<string, LocalizationResource> details in locals)
                                        foreach (var singleResource in details.Value.Data)
                                            _report.LocalizationResources[details.Key].AddResourceValue(
                                                singleResource.Key, singleResource.Value);
                                }
                            }
                        }

                        reader.Close();
                        return item;
                    }
                }
            }
        }

        /// <summary>
        /// Writes and reads the object with its type's surrogate directly, with no snippet wrapper,
        /// indentation or localized properties.
        /// </summary>
        private class CustomTypeSerializer<T> : IComponentSerializationService
        {
            private readonly ImportManager _manager = new ImportManager();

            public void Serialize(object sourceObject, Stream toStream)
            {
                var surrogate = _manager.Surrogates.GetSurrogate(typeof(T));
                var xmlWriter = new XmlTextWriter(toStream, Encoding.UTF8);
                using (xmlWriter)
                {
                    surrogate.Write(sourceObject, xmlWriter);
                    xmlWriter.Close();
                }
            }

            public object Deserialize(Stream fromStream)
            {
                var surrogate = _manager.Surrogates.GetSurrogate(typeof(T));
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                    CloseInput = false
                };
                using (XmlReader baseReader = XmlReader.Create(fromStream, settings))
                {
                    using (var reader = new RdlXmlReader(baseReader, _manager))
                    {
                        // One Read moves onto the first node, the root element the surrogate then
                        // reads.
                        reader.Read();

                        return surrogate.Read(reader);
                    }
                }
            }
        }
    }
}
