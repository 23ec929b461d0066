/*
 * Reads data-region settings from RDL and writes them back, for report item types that hold a data
 * region. TryReadDataRegionProperty is called once per child element and returns true when it has
 * consumed that element. Dataset parameters go through ReadParameter on the way in and
 * WriteParameter on the way out, and both use the same element names from ElementNames.
 * WriteDataRegion writes only the dataset name, page name and dataset parameters, while
 * WriteInteractiveFilters is a separate call for the interactive filters.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Xml;
    using global::System.Xml.Linq;
    using global::GrapeCity.ActiveReports.Rdl;
    using global::GrapeCity.ActiveReports.Rdl.Tools;
    using global::GrapeCity.Enterprise.Data.Expressions;

    /// <summary>
    /// Base class for generating RDL of <see cref="DataRegion"/> and its derived,
    /// and reading from RDL to bind with <see cref="DataRegion"/> and its derived class
    /// </summary>
    internal abstract class DataRegionSerializer<T> : ReportItemSerializerBase<T> where T : ActiveReports.PageReportModel.ReportItem, new()
    {
        /// <summary>
        /// The manager and the element name are passed unchanged to the report item base
        /// serializer.
        /// </summary>
        public DataRegionSerializer(SerializationContext manager, string name)
            : base(manager, name)
        {
        }

        /// <summary>
        /// Bind the <see cref="DataRegion"/> with given information in <see cref="RdlXmlReader"/>
        /// </summary>
        internal static bool TryReadDataRegionProperty(ActiveReports.PageReportModel.DataRegion dataRegion, RdlXmlReader reader, ElementSerializer<T> surrogate)
        {
            // The shared report item binder is tried first, so an element it handles never reaches
            // the data-region switch below.
            if (ReportItemCollectionBinder(reader, dataRegion, surrogate))
            {
                return true;
            }

            // Matching is done on the local name only, so the namespace of an element such as
            // DataSetParameters does not affect which case is taken.
            switch (reader.LocalName)
            {
                case "DataSetParameters":
                    // Each Parameter child is built by ReadParameter, which uses the same
                    // surrogate to parse its content.
                    surrogate.ReadNamedObjectList(reader, dataRegion.DataSetParameters, ElementNames.Parameter, (r, _) => ReadParameter(r, surrogate), false);
                    return true;
                case "NewSection":
                    dataRegion.NewSection = reader.ReadBool();
                    return true;
                case "DataSetName":
                    dataRegion.DataSetName = reader.ReadString();
                    return true;
                case "Filters":
                    // The filters that are read are appended to the existing collection, not put
                    // in its place.
                    dataRegion.Filters.AddRange(surrogate.ReadCollection<IList<ActiveReports.PageReportModel.Filter>>("Filters", reader));
                    return true;
                case "InteractiveFilters":
                    dataRegion.InteractiveFilters.AddRange(surrogate.ReadCollection<IList<ActiveReports.PageReportModel.InteractiveFilter>>("InteractiveFilters", reader));
                    return true;
                case "NoRows":
                    // NoRows and PageName are stored as expressions parsed from their text, not as
                    // plain strings.
                    dataRegion.NoRows = ExpressionInfo.FromString(reader.ReadString());
                    return true;
                case "PageName":
                    dataRegion.PageName = ExpressionInfo.FromString(reader.ReadString());
                    return true;
                default:
                    // Returning false leaves the element to the caller.
                    return false;
            }
        }

        /// <summary>
        /// Read <see cref="Parameter"/> to bind with
        /// <see cref="ActiveReports.PageReportModel.Parameter"/>
        /// </summary>
        /// <param name="reader">Input RDL from <see cref="RdlXmlReader"/></param>
        /// <param name="definition">The defininition instance</param>
        /// <returns></returns>
        private static ActiveReports.PageReportModel.Parameter ReadParameter(RdlXmlReader reader, ElementSerializer<T> definition)
        {
            // The Name attribute is read by the second callback, and the child elements are
            // handled by the first.
            return definition.ParseElement(reader, new ActiveReports.PageReportModel.Parameter(), (p, r, d) =>
            {
                // The local name is cast to a name with no namespace, so it matches only the
                // unqualified Value element.
                if ((XName)r.LocalName == ElementNames.ParameterValue)
                {
                    p.Value = (ExpressionInfo)d.ReadElementValue<string>(r);
                    return true;
                }

                return false;
            }, (p, n) =>
            {
                p.Name = n.GetAttribute("Name");
            });
        }

        /// <summary>
        /// Base method to generate the data region RDL.
        /// </summary>
        /// <param name="writer">Adds RDL</param>
        /// <param name="dataRegion">The defininition instance</param>
        protected void WriteDataRegion(XmlWriter writer, ActiveReports.PageReportModel.DataRegion dataRegion)
        {
            // The dataset name is written only when it has a value, and the page name only when it
            // holds an expression.
            WriteElement(writer, ElementNames.DataSetName, dataRegion.DataSetName, new Predicate<string>[] { HasValue });
            WriteElement(writer, ElementNames.PageName, dataRegion.PageName, new Predicate<ExpressionInfo>[] { HasExpression });
            // Each parameter is written with the same Parameter element name that the reader
            // expects inside DataSetParameters.
            this.WriteWhenAny(writer, ElementNames.DataSetParameters, dataRegion.DataSetParameters, p => WriteParameter(writer, ElementNames.Parameter, p));
        }

        /// <summary>
        /// Write a single parameter
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        /// <param name="element">Parameter element to be written</param>
        /// <param name="parameter">ActiveReports.PageReportModel.Parameter </param>
        private void WriteParameter(XmlWriter writer, XName element, ActiveReports.PageReportModel.Parameter parameter)
        {
            this.WriteElement(writer, element, parameter, (w, p, _) =>
            {
                // Name is written as an attribute and Value as a child element, which is the
                // layout ReadParameter reads back.
                WriteAttribute(w, ElementNames.ParameterName, p.Name, new Predicate<string>[] { HasValue });
                WriteElement(w, ElementNames.ParameterValue, p.Value, new Predicate<ExpressionInfo>[] { HasExpression });
            });
        }

        /// <summary>
        /// Write InteractiveFilters collection
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        /// <param name="dataRegion">ActiveReports.PageReportModel.DataRegion  which has InteractiveFilters</param>
        protected void WriteInteractiveFilters(XmlWriter writer, ActiveReports.PageReportModel.DataRegion dataRegion)
        {
            // With a null collection the null-conditional gives null, null > 0 is false, and
            // nothing is written. An empty collection is skipped as well.
            if (dataRegion.InteractiveFilters?.Count > 0)
            {
                WriteCollection(
                    dataRegion.InteractiveFilters,
                    "InteractiveFilters",
                    writer);
            }
        }

        /// <summary>
        /// Internal class to contain element names
        /// </summary>
        private static class ElementNames
        {
            /// <summary>
            /// DataSetParameters is the only name here placed in the RDL extension namespace. All
            /// the other names have no namespace.
            /// </summary>
            private static readonly XNamespace Ext = XNamespace.Get(NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.RdlExtension));
            public static readonly XName DataSetName = "DataSetName";
            public static readonly XName DataSetParameters = Ext + nameof(DataSetParameters);
            public static readonly XName Parameter = nameof(Parameter);
            public static readonly XName ParameterName = "Name";
            public static readonly XName ParameterValue = "Value";
            public static readonly XName PageName = nameof(PageName);
        }
    }
}
