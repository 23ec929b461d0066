/*
 * Reads and writes the DataSetReference element, which names a dataset and the fields that give a
 * value and a label. Reading picks out three known child elements, and writing emits the element
 * only when a value field is set.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    using System.Xml;
    using ActiveReports.PageReportModel;

    /// <summary>
    /// ReadWrite <see cref="DataSetReference"/>
    /// </summary>
    internal sealed class DataSetReferenceSerializer : ElementSerializer<DataSetReference>
    {
        public DataSetReferenceSerializer(SerializationContext manager)
             : base(manager, "DataSetReference")
        {
        }

        #region Overrides of ElementSerializer<DataSetReference>

        /// <summary>
        /// Binding method with report item and report.
        /// </summary>
        /// <param name="reader">The definition reader</param>
        /// <param name="item">The item being bound</param>
        protected override void ReadContent(RdlXmlReader reader, DataSetReference item)
        {
            // No attribute callback is passed, so only child elements are bound.
            this.ParseElement(
                reader, item,
                (dataSetReference, r, _) =>
                {
                    switch (r.LocalName)
                    {
                        case "DataSetName":
                            dataSetReference.DataSetName = r.ReadString();
                            return true;
                        case "ValueField":
                            dataSetReference.ValueField = r.ReadString();
                            return true;
                        case "LabelField":
                            dataSetReference.LabelField = r.ReadString();
                            return true;
                        default:
                            // Any other child returns false, which leaves it to ParseElement.
                            return false;
                    }
                },
                null);
        }

        /// <summary>
        /// Writing method for current report item.
        /// </summary>
        /// <param name="writer"><see cref="XmlWriter"/></param>
        /// <param name="item">The item being written</param>
        protected override void WriteContent(XmlWriter writer, DataSetReference item)
        {
            // A reference with an empty value field is left out entirely, and this holds even when
            // a dataset name or label field is set.
            if (item.ValueField.Length == 0)
            {
                return;
            }

            // Child elements are written in the order DataSetName, LabelField, ValueField. Any
            // empty string is skipped.
            writer.WriteStartElement("DataSetReference");
            if (item.DataSetName.Length > 0)
            {
                writer.WriteElementString("DataSetName", item.DataSetName);
            }

            if (item.LabelField.Length > 0)
            {
                writer.WriteElementString("LabelField", item.LabelField);
            }

            if (item.ValueField.Length > 0)
            {
                writer.WriteElementString("ValueField", item.ValueField);
            }

            writer.WriteEndElement();
        }

        #endregion
    }
}
