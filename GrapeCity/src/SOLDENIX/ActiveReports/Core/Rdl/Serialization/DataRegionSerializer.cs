/*
 * Converts report data definitions between RDL XML and the page report model: data region
 * properties, data set references, data sets with their fields, queries and shared data set links,
 * and the list of data sets. Reading is done by callbacks handed to base-class helpers such as
 * ReadItemProperties, ReadNewItemCollection and ReadItemWithHandlers. Each callback switches on
 * the child element's local name and returns true when it consumed the element, or false to leave
 * it to the caller. Writing emits child elements in a fixed order and skips values that are empty
 * or equal to the defaults held in Manager2.Defaults, so a default value read back leaves the
 * property at its default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Abstract generic base for serializers of report items that are data regions; T needs a
    /// parameterless constructor because of the new() constraint.
    /// </summary>
    internal abstract class DataRegionSerializer<T> : ReportItemSerializerBase<T> where T : ReportItem, new()
    {
        public DataRegionSerializer(RdlSerializationContext manager, string name) : base(manager, name) { }

        /// <summary>
        /// Static so it can be called with any ReportElementSerializer&lt;T&gt;. Shared report item
        /// attributes are tried first, then data-region elements, and true means the element was
        /// consumed. Both the return and the break paths end in true.
        /// </summary>
        internal static bool TryReadDataRegionElement(DataRegion/*!*/ obj, RdlXmlReader reader, ReportElementSerializer<T> serializer)
        {
            if (ReportItemSerializerBase<T>.ReadReportItemAttribute(reader, obj, serializer))
                return true;

            switch (reader.LocalName)
            {
                case "DataSetParameters":
                    // Only the local name is matched here, so DataSetParameters is accepted in any
                    // namespace, although the writer puts it in the RDL extension namespace. Each
                    // Parameter child is built by ReadParameter.
                    serializer.ReadCollectionItems<Parameter>(reader, obj.DataSetParameters, DataRegionSerializer<T>.ElementNames.Parameter, (inner, owner) => ReadParameter(inner, serializer), false);
                    return true;
                case "NewSection":
                    obj.NewSection = reader.ReadBool();
                    return true;
                case "DataSetName":
                    obj.DataSetName = reader.ReadString();
                    return true;
                case "Filters":
                    // The Filters surrogate result is appended, so filters already on the region
                    // are kept rather than replaced.
                    obj.Filters.AddRange(serializer.ReadSurrogateNamed<IList<Filter>>("Filters", reader));
                    return true;
                case "NoRows":
                    // NoRows and PageName are stored as parsed expressions, not raw strings.
                    obj.NoRows = ExpressionInfo.Parse(reader.ReadString());
                    return true;
                case "PageName":
                    obj.PageName = ExpressionInfo.Parse(reader.ReadString());
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one Parameter. Name comes from the Name attribute and Value from the Value child.
        /// Returning false for any other child hands it back to the helper.
        /// </summary>
        private static Parameter ReadParameter(RdlXmlReader reader, ReportElementSerializer<T> serializer)
        {
            return serializer.ReadItemProperties<Parameter>(reader, new Parameter(), (val, inner, owner) =>
            {
                // An XName built from a bare local name has no namespace, so this matches only
                // because ParameterValue is also unqualified.
                if ((XName)inner.LocalName == DataRegionSerializer<T>.ElementNames.ParameterValue)
                {
                    // The text is read as a string and then cast to ExpressionInfo to fill Value.
                    val.Value = (ExpressionInfo)owner.ReadValue<string>(inner);
                    return true;
                }
                return false;
            }, (obj, inner) => obj.Name = inner.GetAttribute("Name"));
        }

        /// <summary>
        /// Writes DataSetName, then PageName, then DataSetParameters. Only these three data-region
        /// properties are written here. HasText and IsNotNullOrEmptyExpression suppress empty
        /// values, so an empty DataSetName produces no element.
        /// </summary>
        protected void WriteDataRegion(XmlWriter/*!*/ writer, DataRegion/*!*/ region)
        {
            WriteValue<string>(writer, DataRegionSerializer<T>.ElementNames.DataSetName, region.DataSetName, HasText);
            WriteValue<ExpressionInfo>(writer, DataRegionSerializer<T>.ElementNames.PageName, region.PageName, IsNotNullOrEmptyExpression);
            this.WriteElementCollection<Parameter>(writer, DataRegionSerializer<T>.ElementNames.DataSetParameters, region.DataSetParameters, parameter => this.WriteParameter(writer, DataRegionSerializer<T>.ElementNames.Parameter, parameter));
        }

        /// <summary>
        /// Writes Name as an attribute, mirroring the GetAttribute("Name") read in ReadParameter,
        /// and writes Value as a child element only when the expression is not empty.
        /// </summary>
        private void WriteParameter(XmlWriter/*!*/ writer, XName/*!*/ name, Parameter/*!*/ parameter)
        {
            this.WriteObjectElement<Parameter>(writer, name, parameter, (elementWriter, value, owner) =>
            {
                WriteConditionalAttribute<string>(elementWriter, DataRegionSerializer<T>.ElementNames.ParameterName, value.Name, HasText);
                WriteValue<ExpressionInfo>(elementWriter, DataRegionSerializer<T>.ElementNames.ParameterValue, value.Value, IsNotNullOrEmptyExpression);
            });
        }

        /// <summary>
        /// Element names for data regions. Only DataSetParameters is qualified with the RDL
        /// extension namespace; the others are unqualified.
        /// </summary>
        private static class ElementNames
        {
            static readonly XNamespace Ext = XNamespace.Get(ReportSchemas.GetRdlNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.RdlExtension));
            public static readonly XName DataSetName = "DataSetName";
            public static readonly XName DataSetParameters = Ext + "DataSetParameters";
            public static readonly XName Parameter = "Parameter";
            public static readonly XName ParameterName = "Name";
            public static readonly XName ParameterValue = "Value";
            public static readonly XName PageName = "PageName";
        }
    }

    /// <summary>
    /// Serializes a DataSetReference as DataSetName, ValueField and LabelField child elements, with
    /// no attributes.
    /// </summary>
    internal sealed class DataSetReferenceSerializer : ReportElementSerializer<DataSetReference>
    {
        public DataSetReferenceSerializer(RdlSerializationContext manager) : base(manager, "DataSetReference") { }

        protected override void ReadProperties2(RdlXmlReader reader, DataSetReference reference)
        {
            // Null is passed for the attribute callback, so no attributes of the element are read.
            this.ReadItemProperties<DataSetReference>(reader, reference, (obj, inner, owner) =>
            {
                switch (inner.LocalName)
                {
                    case "DataSetName":
                        obj.DataSetName = inner.ReadString(); return true;
                    case "ValueField":
                        obj.ValueField = inner.ReadString(); return true;
                    case "LabelField":
                        obj.LabelField = inner.ReadString(); break;
                    default:
                        return false;
                }
                return true;
            }, null);
        }

        protected override void WriteProperties2(XmlWriter writer, DataSetReference reference)
        {
            // The whole element is omitted when ValueField is empty, even if the other fields are
            // set. For example, DataSetName "Sales" with ValueField "" writes nothing. All three
            // strings must be non-null because their Length is read.
            if (reference.ValueField.Length == 0)
                return;
            writer.WriteStartElement("DataSetReference");
            // Children are written in the order DataSetName, LabelField, ValueField. Empty strings
            // are skipped.
            if (reference.DataSetName.Length > 0)
                writer.WriteElementString("DataSetName", reference.DataSetName);
            if (reference.LabelField.Length > 0)
                writer.WriteElementString("LabelField", reference.LabelField);
            if (reference.ValueField.Length > 0)
                writer.WriteElementString("ValueField", reference.ValueField);
            writer.WriteEndElement();
        }
    }

    internal sealed class DataSetSerializer : ReportElementSerializer<DataSet>
    {
        public DataSetSerializer(RdlSerializationContext manager) : base(manager, "DataSet") { }

        /// <summary>
        /// The data set's Name comes from the Name attribute; child elements go to
        /// ReadDataSetElement.
        /// </summary>
        protected override void ReadProperties2(RdlXmlReader reader, DataSet dataSet)
        {
            this.ReadItemProperties<DataSet>(reader, dataSet, ReadDataSetElement, (obj, inner) => obj.Name = inner.GetAttribute("Name"));
        }

        private static bool ReadDataSetElement(DataSet dataSet, RdlXmlReader reader, ReportElementSerializer<DataSet> serializer)
        {
            // Only elements whose namespace Manager2 recognises as RDL are handled; anything else
            // returns false and stays with the caller.
            if (serializer.Manager2.IsRdlNamespace(reader.NamespaceURI))
            {
                switch (reader.LocalName)
                {
                    case "Fields":
                        ((DataSetSerializer)serializer).ReadFields(reader, dataSet.Fields);
                        break;
                    case "Query":
                        dataSet.Query = ((DataSetSerializer)serializer).ReadQuery(reader);
                        break;
                    case "SharedDataSet":
                        dataSet.SharedDataSet = ((DataSetSerializer)serializer).ReadSharedDataSet(reader);
                        break;
                    case "CaseSensitivity":
                        dataSet.CaseSensitivity = ReaderExtensions.ReadEnum<CaseSensitivity>(reader, dataSet.CaseSensitivity, false);
                        break;
                    case "Collation":
                        dataSet.Collation = reader.ReadString();
                        break;
                    case "AccentSensitivity":
                        dataSet.AccentSensitivity = ReaderExtensions.ReadEnum<AccentSensitivity>(reader, dataSet.AccentSensitivity, false);
                        break;
                    case "KanatypeSensitivity":
                        dataSet.KanatypeSensitivity = ReaderExtensions.ReadEnum<KanatypeSensitivity>(reader, dataSet.KanatypeSensitivity, false);
                        break;
                    case "WidthSensitivity":
                        dataSet.WidthSensitivity = ReaderExtensions.ReadEnum<WidthSensitivity>(reader, dataSet.WidthSensitivity, false);
                        break;
                    case "Filters":
                        // A null surrogate result is replaced by an empty sequence, so AddRange
                        // appends nothing instead of receiving null.
                        dataSet.Filters.AddRange(serializer.ReadSurrogateNamed<IList<Filter>>("Filters", reader) ?? System.Linq.Enumerable.Empty<Filter>());
                        break;
                    default:
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each Field child gets a new Field. Name comes from the attribute, DataField from a
        /// string, and Value is parsed as an expression through ReadExpression.
        /// </summary>
        private void ReadFields(RdlXmlReader reader, FieldCollection fields)
        {
            this.ReadNewItemCollection<Field>(reader, fields, "Field", (obj, inner, owner) =>
            {
                switch (inner.LocalName)
                {
                    case "DataField":
                        obj.DataField = inner.ReadString();
                        break;
                    case "Value":
                        obj.Value = ReadExpression(inner);
                        break;
                    default:
                        return false;
                }
                return true;
            }, (obj, inner) => obj.Name = inner.GetAttribute("Name"), false);
        }

        /// <summary>
        /// Query children are dispatched through the _readQueryProps table rather than a switch.
        /// The current element's local name is passed as the item name.
        /// </summary>
        private Query/*!*/ ReadQuery(RdlXmlReader reader)
        {
            return this.ReadItemWithHandlers(new Query(), reader, reader.LocalName, _readQueryProps, null);
        }

        /// <summary>
        /// Reads SharedDataSetReference as a plain string. QueryParameters are appended to the new
        /// SharedDataSet's collection.
        /// </summary>
        private SharedDataSet/*!*/ ReadSharedDataSet(RdlXmlReader reader)
        {
            return this.ReadItemProperties(reader, new SharedDataSet(), (obj, inner, owner) =>
            {
                switch (inner.LocalName)
                {
                    case "SharedDataSetReference":
                        obj.SharedDataSetReference = inner.ReadString();
                        break;
                    case "QueryParameters":
                        obj.QueryParameters.AddRange(((DataSetSerializer)owner).ReadQueryParameters(inner));
                        break;
                    default:
                        return false;
                }
                return true;
            }, null);
        }

        /// <summary>
        /// Builds a fresh list of QueryParameter objects; callers copy it into their own
        /// collections with AddRange.
        /// </summary>
        private ICollection<QueryParameter/*!*/>/*!*/ ReadQueryParameters(RdlXmlReader reader)
        {
            return this.ReadNewItemCollection<QueryParameter>(reader, new List<QueryParameter>(), "QueryParameter", (obj, inner, owner) =>
            {
                // Value is the only child taken; it is parsed as an expression, and any other
                // child returns false.
                if (inner.LocalName == "Value") { obj.Value = ExpressionInfo.Parse(inner.ReadString()); return true; }
                return false;
            }, (obj, inner) => obj.Name = inner.GetAttribute("Name"), false);
        }

        /// <summary>
        /// Query child names used as keys of _readQueryProps; all are unqualified.
        /// </summary>
        private static class QueryNames
        {
            static readonly XNamespace Ext = XNamespace.Get(ReportSchemas.GetRdlNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.RdlExtension));
            public static readonly XName QueryCommandText = "CommandText";
            public static readonly XName QueryCommandType = "CommandType";
            public static readonly XName QueryDataSourceName = "DataSourceName";
            public static readonly XName QueryParameters = "QueryParameters";
            public static readonly XName QueryTimeout = "Timeout";
        }

        /// <summary>
        /// Maps each Query child name to the action that sets the matching Query property. Timeout
        /// is validated as an integer in the range 0 to int.MaxValue, so "30" gives 30 while "-5"
        /// is out of range. The reader's line and position are passed along with the value.
        /// </summary>
        private static readonly Dictionary<XName/*!*/, System.Action<Query, RdlXmlReader, ReportElementSerializer<DataSet>>/*!*/>/*!*/ _readQueryProps = new Dictionary<XName, System.Action<Query, RdlXmlReader, ReportElementSerializer<DataSet>>>
        {
            { QueryNames.QueryCommandText, (q, reader, owner) => q.CommandText = ExpressionInfo.Parse(reader.ReadString()) },
            { QueryNames.QueryCommandType, (q, reader, owner) => q.CommandType = ReaderExtensions.ReadEnum<QueryCommandType>(reader, q.CommandType, false) },
            { QueryNames.QueryDataSourceName, (q, reader, owner) => q.DataSourceName = reader.ReadString() },
            { QueryNames.QueryParameters, (q, reader, owner) => q.QueryParameters.AddRange(((DataSetSerializer)owner).ReadQueryParameters(reader)) },
            { QueryNames.QueryTimeout, (q, reader, owner) => q.Timeout = ValueValidator.ValidateInteger(reader.ReadString(), "Timeout", 0, int.MaxValue, reader.LineNumber, reader.LinePosition) },
        };

        /// <summary>
        /// Writes the DataSet in Manager2's RDL namespace, with children in alphabetical order from
        /// AccentSensitivity to WidthSensitivity. Enum properties are written only when they differ
        /// from Manager2.Defaults. Query is written unconditionally, so it must be non-null.
        /// </summary>
        protected override void WriteProperties2(XmlWriter/*!*/ writer, DataSet/*!*/ dataSet)
        {
            writer.WriteStartElement("DataSet", Manager2.NamespaceUri);
            writer.WriteAttributeString("Name", dataSet.Name);
            if (dataSet.AccentSensitivity != Manager2.Defaults.AccentSensitivityDefault)
                writer.WriteElementString("AccentSensitivity", dataSet.AccentSensitivity.ToString());
            if (dataSet.CaseSensitivity != Manager2.Defaults.CaseSensitivityDefault)
                writer.WriteElementString("CaseSensitivity", dataSet.CaseSensitivity.ToString());
            if (dataSet.Collation.Length > 0)
                writer.WriteElementString("Collation", dataSet.Collation);
            if (dataSet.Fields != null && dataSet.Fields.Count > 0)
                WriteFields(dataSet.Fields, writer);
            // Filters go through the same "Filters" surrogate used when reading, whenever the
            // collection is non-null, including when it is empty.
            if (dataSet.Filters != null)
                Manager2.Surrogates.GetSurrogate("Filters", NamespaceURI, true).Write(dataSet.Filters, writer);
            if (dataSet.KanatypeSensitivity != Manager2.Defaults.KanatypeSensitivityDefault)
                writer.WriteElementString("KanatypeSensitivity", dataSet.KanatypeSensitivity.ToString());
            WriteQuery(dataSet.Query, writer);
            if (dataSet.SharedDataSet != null)
                WriteSharedDataSet(dataSet.SharedDataSet, writer);
            if (dataSet.WidthSensitivity != Manager2.Defaults.WidthSensitivityDefault)
                writer.WriteElementString("WidthSensitivity", dataSet.WidthSensitivity.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The element name is the only attribute. DataField is written when non-empty, and Value
        /// when neither null nor EmptyString.
        /// </summary>
        private void WriteFields(FieldCollection/*!*/ fields, XmlWriter/*!*/ writer)
        {
            if (fields.Count == 0)
                return;

            writer.WriteStartElement("Fields");
            foreach (var f in fields)
            {
                writer.WriteStartElement("Field");
                writer.WriteAttributeString("Name", f.Name);
                if (f.DataField.Length > 0)
                    writer.WriteElementString("DataField", f.DataField);
                if (f.Value != ExpressionInfo.EmptyString && f.Value != null)
                    writer.WriteElementString("Value", f.Value.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void WriteQuery(Query/*!*/ query, XmlWriter/*!*/ writer)
        {
            // CommandText and DataSourceName are always written, as empty elements when there is
            // no text. CommandType and Timeout appear only when they differ from their defaults.
            writer.WriteStartElement("Query");
            if (query.CommandText != ExpressionInfo.EmptyString)
                writer.WriteElementString("CommandText", (string)query.CommandText);
            else
                writer.WriteElementString("CommandText", "");

            writer.WriteElementString("DataSourceName", query.DataSourceName);
            if (query.CommandType != Manager2.Defaults.QueryCommandTypeDefault)
                writer.WriteElementString("CommandType", query.CommandType.ToString());
            if (query.QueryParameters != null && query.QueryParameters.Count > 0)
                WriteQueryParameters(query.QueryParameters, writer);
            if (query.Timeout != Manager2.Defaults.TimeoutDefault)
                writer.WriteElementString("Timeout", System.Xml.XmlConvert.ToString(query.Timeout));
            writer.WriteEndElement();
        }

        /// <summary>
        /// SharedDataSetReference is always written, even when empty. QueryParameters are added
        /// only when the collection is non-null and non-empty.
        /// </summary>
        private void WriteSharedDataSet(SharedDataSet/*!*/ sharedDataSet, XmlWriter/*!*/ writer)
        {
            writer.WriteStartElement("SharedDataSet");
            writer.WriteElementString("SharedDataSetReference", sharedDataSet.SharedDataSetReference);
            if (sharedDataSet.QueryParameters != null)
            {
                if (sharedDataSet.QueryParameters.Count > 0)
                    WriteQueryParameters(sharedDataSet.QueryParameters, writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes nothing for a null or empty collection. Each parameter gets a Name attribute and
        /// a Value element, which is written empty when Value is EmptyString, so the element is
        /// always present.
        /// </summary>
        private void WriteQueryParameters(QueryParameterCollection parameters, XmlWriter/*!*/ writer)
        {
            if (parameters == null || parameters.Count == 0)
                return;
            writer.WriteStartElement("QueryParameters");
            foreach (var p in parameters)
            {
                writer.WriteStartElement("QueryParameter");
                writer.WriteAttributeString("Name", p.Name);
                if (p.Value != ExpressionInfo.EmptyString) writer.WriteElementString("Value", (string)p.Value);
                else writer.WriteElementString("Value", "");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Serializes the report's data sets as a list under a DataSets element. The per-item work is
    /// left to CollectionSerializer.
    /// </summary>
    internal sealed class DataSetsSerializer : CollectionSerializer<List<DataSet>/*!*/, DataSet>
    {
        public DataSetsSerializer(RdlSerializationContext/*!*/ manager) : base(manager) { }
        public override string/*!*/ ElementName { get { return "DataSets"; } }
    }
}
