/*
 * Reads and writes the Visibility element of a report item, which holds a Hidden condition and an
 * optional ToggleItem name. On read, Hidden is checked as a boolean expression, and any other
 * child is handed back by returning false. On write, the element is skipped entirely when it would
 * carry nothing.
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class VisibilitySerializer : ReportElementSerializer<Visibility>
	{
		public VisibilitySerializer(RdlSerializationContext manager) : base(manager, "Visibility")
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, Visibility element)
		{
			ReadItemProperties(reader, element, (e, r, h) =>
			{
				switch (r.LocalName)
				{
					case "Hidden":
						e.Hidden = ValueValidator.ValidateBooleanExpression(r.ReadString(), "Hidden", r.LineNumber, r.LinePosition);
						break;
					case "ToggleItem":
						e.ToggleItem = r.ReadString();
						break;
					default:
						return false;
				}
				return true;
			}, null);
		}

		protected override void WriteProperties2(XmlWriter writer, Visibility element)
		{
			string str = element.Hidden.ToString();
			// Nothing is written when Hidden is false in any casing, or is the empty expression,
			// and ToggleItem is also empty.
			if (string.Compare(str, bool.FalseString, true,
					System.Globalization.CultureInfo.InvariantCulture) == 0
				|| ExpressionInfo.EmptyString == element.Hidden)
			{
				if (element.ToggleItem.Length == 0) return;
			}
			writer.WriteStartElement("Visibility");
			if (string.Compare(str, bool.FalseString, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
			{
				// A literal true in any casing, e.g. "True", is written as "true"; any other
				// expression is written unchanged, and false writes no Hidden element.
				if (string.Compare(str, bool.TrueString, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					writer.WriteElementString("Hidden", "true");
				}
				else
				{
					writer.WriteElementString("Hidden", (string)element.Hidden);
				}
			}
			if (element.ToggleItem.Length > 0)
			{
				writer.WriteElementString("ToggleItem", element.ToggleItem);
			}
			writer.WriteEndElement();
		}
	}
}
