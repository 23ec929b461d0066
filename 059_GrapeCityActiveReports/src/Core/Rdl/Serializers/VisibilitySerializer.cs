/*
 * Reads and writes the Visibility element of a report item, which holds Hidden as a boolean or an
 * expression, plus an optional ToggleItem name.
 */
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class VisibilitySerializer : ElementSerializer<Visibility>
	{
		public VisibilitySerializer(SerializationContext manager) : base(manager, nameof(Visibility))
		{
		}

		protected override void DeserializeValue(RdlXmlReader reader, Visibility element)
		{
			ReadElements(
				reader,
				element,
				(e, xmlReader, _) =>
				{
					switch (xmlReader.LocalName)
					{
						case nameof(Visibility.Hidden):
							// Hidden is checked by DeserializationValidator, which is given the
							// reader's line and position; ToggleItem is taken as raw text.
							e.Hidden = DeserializationValidator.ValidateBooleanExpression(xmlReader.ReadString(), nameof(Visibility.Hidden), xmlReader.LineNumber, xmlReader.LinePosition);
							return true;
						case nameof(Visibility.ToggleItem):
							e.ToggleItem = xmlReader.ReadString();
							return true;
						default:
							return false;
					}
				},
				null);
		}

		protected override void SerializeValue(XmlWriter writer, Visibility element)
		{
			string hidden = element.Hidden.ToString();
			// The comparison ignores case, so FALSE and false both count as false.
			bool isHiddenFalse = string.Compare(hidden, bool.FalseString, true, CultureInfo.InvariantCulture) == 0;

			// Nothing is written when the item stays visible with no toggle; for example, Hidden
			// false with an empty ToggleItem leaves out the whole element.
			if ((isHiddenFalse || element.Hidden == ExpressionInfo.EmptyString) && element.ToggleItem.Length == 0)
				return;

			writer.WriteStartElement(nameof(PageReportModel.Visibility));

			// Any spelling of true is written as bool.TrueString, so TRUE becomes True; other
			// values are written as their expression text.
			if (isHiddenFalse == false)
			{
				// 'Hidden' is either `true` or an expression
				if (string.Compare(hidden, bool.TrueString, true, CultureInfo.InvariantCulture) == 0)
					writer.WriteElementString(nameof(Visibility.Hidden), bool.TrueString);
				else
					writer.WriteElementString(nameof(Visibility.Hidden), (string)element.Hidden);
			}

			if (element.ToggleItem.Length > 0)
				writer.WriteElementString(nameof(Visibility.ToggleItem), element.ToggleItem);

			writer.WriteEndElement();
		}
	}
}
