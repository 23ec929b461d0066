/*
 * Reads and writes a filter's value list as one child element per value, and collects the values
 * into an ExpressionInfoCollection as parsed ExpressionInfo objects. On reading, a value that is
 * only a reference to a report parameter gets ".Value" appended before parsing. Writing emits the
 * stored expressions unchanged and writes nothing when the list is null or empty.
 */
using System.Xml;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// FilterValues serializer
    /// </summary>
    internal sealed class FilterValuesSerializer : ReportElementSerializer<ExpressionInfoCollection>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object</param>
        public FilterValuesSerializer(RdlSerializationContext manager)
            : base(manager, "FilterValues")
        {
        }

        /// <summary>
        /// Loads the object from reader.
        /// </summary>
        /// <param name="reader">The reader object.</param>
        /// <param name="obj">FilterValues object.</param>
        protected override void ReadProperties2(RdlXmlReader reader, ExpressionInfoCollection obj)
        {
            // Remembered so the loop stops at the end tag of the element it started on, not at the
            // end tag of a child value.
            string startName = reader.LocalName;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Every child element is taken as one value, whatever its name, and its
                        // text is read here.
                        var exp = reader.ReadString();
                        // Patterns are tried in array order and the first match wins, so the
                        // suffix is added at most once. For example "=Parameters!Region" becomes
                        // "=Parameters!Region.Value". "=Parameters!Region.Value" stays as it is,
                        // because the anchored patterns allow no dot after the name.
                        foreach (var regExp in ParametersPatterns)
                        {
                            if (regExp.IsMatch(exp))
                            {
                                exp = string.Format(CultureInfo.InvariantCulture, "{0}.Value", exp);
                                break;
                            }
                        }
                        obj.Add(ExpressionInfo.Parse(exp));
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.LocalName == startName)
                            return;
                        break;
                }
            }
        }

        /// <summary>
        /// Saves the object to the writer.
        /// </summary>
        /// <param name="writer">The writer object.</param>
        /// <param name="filterValues">FilterValues object.</param>
        protected override void WriteProperties2(XmlWriter writer, ExpressionInfoCollection filterValues)
        {
            if (filterValues == null || filterValues.Count == 0)
                return;

            writer.WriteStartElement("FilterValues");
            foreach (ExpressionInfo val in filterValues)
            {
                // The empty-string expression is written as an empty element on its own branch.
                // Other values go through ExpressionInfo's conversion to string.
                if (val != ExpressionInfo.EmptyString)
                    writer.WriteElementString("FilterValue", val);
                else
                    writer.WriteElementString("FilterValue", "");
            }
            writer.WriteEndElement();
        }
        static private readonly Regex ShortParametersPattern = new Regex(@"^(=Parameters\s*!\s*[\w]+\s*){1}$", RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
        static private readonly Regex ParametersCollectionLongPattern = new Regex(@"^(=Parameters\s*\.\s*Item\s*\(\s*""\s*[\w ]+\s*""\)\s*){1}$", RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
        static private readonly Regex ParametersCollectionShortPattern = new Regex(@"^(=Parameters\s*\(\s*""\s*[\w ]+\s*""\s*\)\s*){1}$", RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
        /// <summary>
        /// Static initializers run in textual order, so this array must stay below the three
        /// patterns it lists, or it would hold nulls.
        /// </summary>
        static private Regex[] ParametersPatterns = new Regex[] { ShortParametersPattern, ParametersCollectionLongPattern, ParametersCollectionShortPattern };
    }
}
