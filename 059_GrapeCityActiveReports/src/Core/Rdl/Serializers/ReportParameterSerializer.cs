/*
 * Reads and writes a report parameter element: its Name attribute, its scalar settings, and the
 * nested ValidValues block with its dataset reference, parameter value list and ordering. Reading
 * walks the child elements in a forward loop that stops at the matching end tag. The ValidValues,
 * ParameterValues and OrderBy helpers each keep the reader until their own end tag, so the outer
 * loop picks up after them. Enum or boolean text that cannot be parsed is reported through
 * DeserializationValidator, and the property keeps its earlier value. Writing leaves out most
 * settings that equal Manager.Defaults and hands DefaultValue and DataSetReference to surrogates
 * looked up through Manager.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class ReportParameterSerializer : SerializerBase
    {
        public ReportParameterSerializer(SerializationContext manager) : base(manager) { }

        public override Type ObjectType => typeof(GrapeCity.ActiveReports.PageReportModel.ReportParameter);

        public override string ElementName => "ReportParameter";

        protected override object ReadElement(RdlXmlReader reader)
        {
            var instance = new GrapeCity.ActiveReports.PageReportModel.ReportParameter();

            // Name is the only attribute read. MoveToElement puts the reader back on the element
            // node before the child loop begins.
            if (reader.AttributeCount > 0)
            {
                instance.Name = reader.GetAttribute(nameof(instance.Name));
                reader.MoveToElement();
            }

            // Each child element is handled by local name. Names with no case are ignored, and the
            // loop keeps reading through their content. Only the ReportParameter end tag stops the
            // loop, so closing tags of nested elements with other names do not end it.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The position is recorded before any value is read, because reading the
                    // content moves the reader past the start tag. Errors reported below therefore
                    // point at the element's start.
                    var l = reader.LineNumber;
                    var p = reader.LinePosition;

                    switch (reader.LocalName)
                    {
                        case nameof(instance.Multiline):
                            instance.Multiline = reader.ReadBool();
                            break;

                        case nameof(instance.EnableEmptyArray):
                            // Enum.Parse throws ArgumentException for text that names no member.
                            // The error is reported with the recorded position and the property
                            // keeps its current value, so reading goes on instead of stopping.
                            try
                            {
                                instance.EnableEmptyArray = (EnableEmptyArray)Enum.Parse(typeof(EnableEmptyArray), reader.ReadString());
                            }
                            catch (ArgumentException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, l, p);
                            }

                            break;

                        case nameof(instance.SelectAllValue):
                            // SelectAllValue is parsed as a Variant expression, while
                            // DisplayFormat and Prompt below are parsed as String-typed
                            // expressions.
                            instance.SelectAllValue = ExpressionInfo.FromString(reader.ReadString(), ExpressionResultType.Variant);
                            break;

                        case nameof(instance.DateOnly):
                            instance.DateOnly = reader.ReadBool();
                            break;

                        case nameof(instance.DisplayFormat):
                            instance.DisplayFormat = ExpressionInfo.FromString(reader.ReadString(), ExpressionResultType.String);
                            break;

                        case nameof(instance.AllowBlank):
                            try
                            {
                                instance.AllowBlank = reader.ReadBool();
                            }
                            catch (FormatException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(nameof(instance.AllowBlank), l, p);
                            }
                            break;
                        case nameof(instance.DataType):
                            try
                            {
                                instance.DataType = (ReportParameterDataType)Enum.Parse(typeof(ReportParameterDataType), reader.ReadString());
                            }
                            catch (ArgumentException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, l, p);
                            }
                            break;
                        case nameof(instance.DefaultValue):
                            // DefaultValue is read by the surrogate registered for its type; the
                            // as cast turns a result of any other type into null.
                            var dvSer = this.Manager.Surrogates.GetSurrogate(typeof(DefaultValue));
                            instance.DefaultValue = dvSer.Read(reader) as DefaultValue;
                            break;
                        case nameof(instance.MultiValue):
                            try
                            {
                                // A multi-value parameter never stays nullable. Reading MultiValue
                                // true clears Nullable, and the Nullable case checks MultiValue
                                // again, so both element orders give the same result. For example,
                                // MultiValue true followed by Nullable true still leaves Nullable
                                // false.
                                instance.MultiValue = reader.ReadBool();
                                if (instance.MultiValue)
                                    instance.Nullable = false;
                            }
                            catch (FormatException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(nameof(instance.MultiValue), l, p);
                            }
                            break;

                        case nameof(instance.Nullable):
                            try
                            {
                                // Nullable is taken from the file first and then cleared if
                                // MultiValue was already read as true.
                                instance.Nullable = reader.ReadBool();
                                if (instance.MultiValue)
                                    instance.Nullable = false;
                            }
                            catch (FormatException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(nameof(instance.Nullable), l, p);
                            }
                            break;
                        case nameof(instance.Hidden):
                            try
                            {
                                instance.Hidden = reader.ReadBool();
                            }
                            catch (FormatException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(nameof(instance.Hidden), l, p);
                            }
                            break;
                        case nameof(instance.Prompt):
                            instance.Prompt = ExpressionInfo.FromString(reader.ReadString(), ExpressionResultType.String);
                            break;
                        case nameof(instance.UsedInQuery):
                            try
                            {
                                instance.UsedInQuery = (ReportParameterUsedInQuery)Enum.Parse(typeof(ReportParameterUsedInQuery), reader.ReadString());
                            }
                            catch (ArgumentException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, l, p);
                            }
                            break;

                        case nameof(instance.ValidValues):
                            // ValidValues receives this element's recorded position, and its
                            // helpers use it for every error they report, including errors inside
                            // OrderBy.
                            instance.ValidValues = ReadValidValues(reader, l, p);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == ElementName)
                {
                    break;
                }
            }

            return instance;
        }

        /// <summary>
        /// Name and DataType are always written. Every other scalar is written only when it differs
        /// from its value in Manager.Defaults, so a parameter left at its defaults yields Name,
        /// DataType, and whatever the ValidValues and DefaultValue writers emit.
        /// </summary>
        protected override void WriteElement(object instance, XmlWriter writer)
        {
            // The as cast gives null for any other type, and the lines below use item without a
            // check, so only ReportParameter instances may be passed.
            var item = instance as GrapeCity.ActiveReports.PageReportModel.ReportParameter;

            writer.WriteStartElement(ElementName);
            writer.WriteAttributeString(nameof(item.Name), item.Name);

            if (item.AllowBlank != Manager.Defaults.AllowBlanksDefault)
                writer.WriteElementString(nameof(item.AllowBlank), XmlConvert.ToString(item.AllowBlank));

            writer.WriteElementString(nameof(item.DataType), item.DataType.ToString());

            if (item.Nullable != Manager.Defaults.ReportParameterNullableDefault)
                writer.WriteElementString(nameof(item.Nullable), XmlConvert.ToString(item.Nullable));

            if (!item.Prompt.IsNullOrEmpty())
                writer.WriteElementString(nameof(item.Prompt), (string)item.Prompt);

            // Multiline, SelectAllValue, DateOnly and DisplayFormat are written through
            // WriteDDElementString with Manager, unlike the plain WriteElementString calls used
            // for the other settings.
            if (item.Multiline != Manager.Defaults.ReportParameterMultilineDefault)
                WriterExtensions.WriteDDElementString(writer, nameof(item.Multiline), XmlConvert.ToString(item.Multiline), Manager);

            // EnableEmptyArray is written only for a multi-value parameter. On a single-value
            // parameter the setting is not saved, so reading the file back leaves it at its
            // default.
            if(item.MultiValue && item.EnableEmptyArray != Manager.Defaults.EnableEmptyArrayDefault)
                writer.WriteElementString(nameof(item.EnableEmptyArray), item.EnableEmptyArray.ToString());

            if (!item.SelectAllValue.IsEmptyString)
                WriterExtensions.WriteDDElementString(writer, nameof(item.SelectAllValue), (string)item.SelectAllValue, Manager);

            if(item.DateOnly != Manager.Defaults.ReportParameterDateOnlyDefault)
                WriterExtensions.WriteDDElementString(writer, nameof(item.DateOnly), XmlConvert.ToString(item.DateOnly), Manager);

            if (!item.DisplayFormat.IsNullOrEmpty())
                WriterExtensions.WriteDDElementString(writer, nameof(item.DisplayFormat), (string)item.DisplayFormat, Manager);

            if (item.UsedInQuery != Manager.Defaults.UsedInQueryDefault)
                writer.WriteElementString(nameof(item.UsedInQuery), item.UsedInQuery.ToString());

            if (item.MultiValue != Manager.Defaults.MultiValueDefault)
                writer.WriteElementString(nameof(item.MultiValue), XmlConvert.ToString(item.MultiValue));

            if (item.Hidden != Manager.Defaults.ReportParameterHiddenDefault)
                writer.WriteElementString(nameof(item.Hidden), XmlConvert.ToString(item.Hidden));

            // ValidValues and DefaultValue come last, after every scalar setting.
            WriteValidValues(item.ValidValues, writer);

            // DefaultValue goes to its surrogate without a null check here, so a missing value is
            // left to that writer to handle.
            var dvSer = this.Manager.Surrogates.GetSurrogate(typeof(DefaultValue));
            dvSer.Write(item.DefaultValue, writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Leaves out the whole ValidValues element when it is null or IsValidValuesEmpty reports
        /// nothing to save. Otherwise it writes the dataset reference, the parameter values and the
        /// ordering in that order, each only when present.
        /// </summary>
        private void WriteValidValues(ValidValues instance, XmlWriter writer)
        {
            if (instance == null || IsValidValuesEmpty(instance))
                return;
            writer.WriteStartElement("ValidValues");
            if (instance.DataSetReference != null)
            {
                // The DataSetReference surrogate is looked up by element name and this
                // serializer's NamespaceURI. When none is found, the ?. call writes nothing.
                var ser = this.Manager.Surrogates.GetSurrogate("DataSetReference", this.NamespaceURI, true);
                ser?.Write(instance.DataSetReference, writer);
            }
            if (instance.ParameterValues != null)
            {
                WriteParameterValues(instance.ParameterValues, writer);
            }
            if (instance.OrderBy != null)
            {
                WriteOrderBy(instance.OrderBy, writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Any parameter value makes ValidValues non-empty. With no values, it counts as non-empty
        /// only when a DataSetReference gives a dataset name, a label field or a value field. For
        /// example, no values and a reference whose three names are all empty returns true, so
        /// WriteValidValues writes nothing.
        /// </summary>
        private static bool IsValidValuesEmpty(ValidValues instance)
        {
            if (instance.ParameterValues.Count > 0)
                return false;
            if (instance.DataSetReference == null)
                return true;
            if (instance.DataSetReference.DataSetName.Length > 0)
                return false;
            if (instance.DataSetReference.LabelField.Length > 0)
                return false;
            if (instance.DataSetReference.ValueField.Length > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Each ParameterValue gets a Label child only when its label is not the empty expression,
        /// but it always gets a Value child, written as an empty string when the value is empty.
        /// ReadParameterValues reads both back by name.
        /// </summary>
        private void WriteParameterValues(ParameterValueCollection instance, XmlWriter writer)
        {
            if (instance == null || instance.Count == 0)
                return;

            writer.WriteStartElement("ParameterValues");

            foreach (var pv in instance)
            {
                writer.WriteStartElement("ParameterValue");
                if (pv.Label != ExpressionInfo.EmptyString)
                    writer.WriteElementString("Label", pv.Label.ToString());
                writer.WriteElementString("Value", pv.Value != ExpressionInfo.EmptyString ? pv.Value.ToString() : "");
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// An ordering with Condition None is not written at all. Otherwise the start tag goes
        /// through WriteDDStartElement with Manager, a plain WriteEndElement closes it, and
        /// Condition and Direction are always written together.
        /// </summary>
        private void WriteOrderBy(OrderBy instance, XmlWriter writer)
        {
            if (instance == null)
                return;
            if (instance.Condition == OrderByCondition.None)
                return;

            WriterExtensions.WriteDDStartElement(writer, "OrderBy", Manager);
            writer.WriteElementString("Condition", instance.Condition.ToString());
            writer.WriteElementString("Direction", instance.Direction.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a ValidValues element into a new instance, and a self-closing element returns that
        /// instance unchanged. Child elements are handled until the end tag whose local name
        /// matches the starting element. Names other than DataSetReference, ParameterValues and
        /// OrderBy are ignored.
        /// </summary>
        private ValidValues ReadValidValues(RdlXmlReader reader, int l, int p)
        {
            var currentName = reader.LocalName;
            var instance = new ValidValues();
            if (reader.IsEmptyElement)
                return instance;

            while (reader.Read())
            { 
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case nameof(instance.DataSetReference):
                            // Reading looks the surrogate up with Manager.NamespaceUri. When no
                            // surrogate is registered, this case reads nothing, and the loop goes
                            // on through the reference's child elements, which match none of the
                            // cases.
                            var ser = this.Manager.Surrogates.GetSurrogate("DataSetReference", Manager.NamespaceUri, true);
                            if (ser == null)
                                break;
                            instance.DataSetReference = ser.Read(reader) as DataSetReference;
                            break;
                        case nameof(instance.ParameterValues):
                            // Values read from the list are appended to the collection that
                            // ValidValues already owns.
                            CollectionExtensions.AddRange<ParameterValueCollection, ParameterValue>(instance.ParameterValues, ReadParameterValues(reader));
                            break;
                        case nameof(instance.OrderBy):
                            // Condition and Direction are copied onto the OrderBy that ValidValues
                            // already holds, rather than replacing that object.
                            var ob = ReadOrderBy(reader, l, p);
                            instance.OrderBy.Condition = ob.Condition;
                            instance.OrderBy.Direction = ob.Direction;
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == currentName)
                {
                    break;
                }
            }

            return instance;
        }

        /// <summary>
        /// Every element directly inside the list is taken as one ParameterValue, whatever its
        /// name. An inner loop fills Label and Value until the ParameterValue end tag, and the
        /// value is added even when neither child appeared.
        /// </summary>
        private ParameterValueCollection ReadParameterValues(RdlXmlReader reader)
        {
            var currentName = reader.LocalName;
            var paramVales = new ParameterValueCollection();
            if (reader.IsEmptyElement)
                return paramVales;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    var pv = new ParameterValue();
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.LocalName)
                            {
                                case "Label":
                                    // Label is parsed with the default expression result type,
                                    // while Value is parsed as Variant.
                                    pv.Label = ExpressionInfo.FromString(reader.ReadString());
                                    break;
                                case "Value":
                                    pv.Value = ExpressionInfo.FromString(reader.ReadString(), ExpressionResultType.Variant);
                                    break;
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "ParameterValue")
                        {
                            break;
                        }
                    }
                    paramVales.Add(pv);
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == currentName)
                {
                    break;
                }
            }

            return paramVales;
        }

        /// <summary>
        /// A self-closing OrderBy returns the default ordering without reading past
        /// it.
        /// </summary>
        private OrderBy ReadOrderBy(RdlXmlReader reader, int l, int p)
        {
            var currentName = reader.LocalName;

            var orderBy = new OrderBy();
            if (reader.IsEmptyElement)
                return orderBy;

            // The l and p position belongs to the enclosing ValidValues element, so an unknown
            // Condition or Direction name is reported there, and that field keeps the value of a
            // new OrderBy.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "Condition":
                            try
                            {
                                orderBy.Condition = (OrderByCondition)Enum.Parse(typeof(OrderByCondition), reader.ReadString());
                            }
                            catch (ArgumentException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, l, p);
                            }
                            break;

                        case "Direction":
                            try
                            {
                                orderBy.Direction = (OrderByDirection)Enum.Parse(typeof(OrderByDirection), reader.ReadString());
                            }
                            catch (ArgumentException)
                            {
                                DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, l, p);
                            }
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == currentName)
                {
                    break;
                }
            }

            return orderBy;
        }
    }
}
