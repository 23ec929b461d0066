using System.Xml;
using System.Text.RegularExpressions;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class FilterValuesSerializer : ElementSerializer<ExpressionInfoCollection>
    {
        public FilterValuesSerializer(SerializationContext manager)
        : base(manager, "FilterValues")
        {
        }

        //Regex for FilterValue.Value for e.g. , '=Parameters!ProductName', '=Parameters.Item("ProductName")' to '=Parameters!ProductName.Value', '=Parameters.Item("ProductName").Value'
        static readonly Regex ShortParametersPattern = new Regex(
            @"^(=Parameters\s*!\s*[\w]+\s*){1}$",
            RegexOptions.Compiled
            | RegexOptions.CultureInvariant
            | RegexOptions.ExplicitCapture
            | RegexOptions.IgnoreCase);

        static readonly Regex ParametersCollectionLongPattern = new Regex(
            @"^(=Parameters\s*\.\s*Item\s*\(\s*""\s*[\w ]+\s*""\)\s*){1}$",
            RegexOptions.Compiled
            | RegexOptions.CultureInvariant
            | RegexOptions.ExplicitCapture
            | RegexOptions.IgnoreCase);

        static readonly Regex ParametersCollectionShortPattern = new Regex(
            @"^(=Parameters\s*\(\s*""\s*[\w ]+\s*""\s*\)\s*){1}$",
            RegexOptions.Compiled
            | RegexOptions.CultureInvariant
            | RegexOptions.ExplicitCapture
            | RegexOptions.IgnoreCase);

        static Regex[] ParametersPatterns = new Regex[] { ShortParametersPattern, ParametersCollectionLongPattern, ParametersCollectionShortPattern };
        //End - Regex for FilterValue.Value

        protected override void DeserializeCompleted(RdlXmlReader r, ExpressionInfoCollection obj)
        {
            var startName = r.LocalName;
            while (r.Read())
            {
                switch (r.NodeType)
                {
                    case XmlNodeType.Element:
                        var exp = r.ReadString();
                        foreach (var re in ParametersPatterns)
                        {
                            if (re.IsMatch(exp))
                            {
                                exp = string.Format(CultureInfo.InvariantCulture, "{0}.Value", exp);
                                break;
                            }
                        }

                        obj.Add(ExpressionInfo.FromString(exp));
                        break;
                    case XmlNodeType.EndElement:
                        if (r.LocalName == startName) //FilterValues
                            return;
                        break;
                }
            }
        }

        protected override void SerializeCore(XmlWriter writer, ExpressionInfoCollection obj)
        {
            if (obj == null || obj.Count == 0)
                return;

            writer.WriteStartElement("FilterValues");
            foreach (var expInfo in obj)
            {
                if (expInfo != ExpressionInfo.EmptyString)
                {
                    writer.WriteElementString("FilterValue", (string)expInfo);
                }
                else
                {
                    writer.WriteElementString("FilterValue", "");
                }
            }
            writer.WriteEndElement();
        }
    }
}
