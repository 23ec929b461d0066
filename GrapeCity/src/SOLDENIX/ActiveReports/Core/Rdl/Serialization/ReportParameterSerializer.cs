/*
 * Reads and writes one ReportParameter element, including its nested ValidValues, ParameterValues
 * and OrderBy, by walking the XML reader node by node. ReadCore stores the line and position of
 * each child element in instance fields before reading it. Data-type errors from ReadCore and from
 * ReadOrderBy use those fields when they are passed to ValueValidator instead of propagating.
 * DefaultValue and DataSetReference are delegated to surrogates obtained from Manager2. WriteCore
 * always writes Name and DataType, plus ValidValues and DefaultValue through their own writers,
 * and omits other members that equal Manager2.Defaults or are empty.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class ReportParameterSerializer : ObjectSerializer
	{
		/// <summary>
		/// Line of the last child element ReadCore started to read. ReadOrderBy shares it, so its
		/// errors carry the position recorded for the enclosing ValidValues element.
		/// </summary>
		private int lineNumber;

		private int linePosition;

		public override Type ObjectType => typeof(ReportParameter);

		public override string ElementName => "ReportParameter";

		public ReportParameterSerializer(RdlSerializationContext manager)
			: base(manager)
		{
		}

		protected override object ReadCore(RdlXmlReader reader)
		{
			ReportParameter reportParameter = new ReportParameter();
			// Name is taken from the Name attribute only when the element carries attributes;
			// otherwise it keeps the value the constructor gave it.
			if (reader.AttributeCount > 0)
			{
				reportParameter.Name = reader.GetAttribute("Name");
				reader.MoveToElement();
			}

			// The loop ends at the ReportParameter end tag and skips text, whitespace and the end
			// tags of children. Elements not named in the switch are passed over while their
			// content is walked node by node.
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element)
				{
					if (reader.NodeType != XmlNodeType.EndElement || !(reader.LocalName == "ReportParameter"))
					{
						continue;
					}

					break;
				}

				// Captured before the value is read, because reading moves the reader away from
				// the element's start tag.
				lineNumber = reader.LineNumber;
				linePosition = reader.LinePosition;
				switch (reader.LocalName)
				{
					case "Multiline":
						reportParameter.Multiline = reader.ReadBool();
						break;
					case "SelectAllValue":
						// SelectAllValue is parsed as Variant, while Prompt is parsed as String.
						reportParameter.SelectAllValue = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Variant);
						break;
					case "DateOnly":
						reportParameter.DateOnly = reader.ReadBool();
						break;
					case "DisplayFormat":
						reportParameter.DisplayFormat = reader.ReadString();
						break;
					case "AllowBlank":
						try
						{
							reportParameter.AllowBlank = reader.ReadBool();
						}
						catch (FormatException)
						{
							// When ReadBool cannot parse the value, AllowBlank keeps its earlier
							// value and the error goes to ValueValidator with the recorded
							// position.
							ValueValidator.ProcessInvalidDataTypeError("AllowBlank", lineNumber, linePosition);
						}

						break;
					case "DataType":
						try
						{
							// Enum.Parse is case-sensitive and throws ArgumentException for an
							// unknown name; that exception is caught and passed to ValueValidator,
							// and DataType keeps its earlier value.
							reportParameter.DataType = (ReportParameterDataType)Enum.Parse(typeof(ReportParameterDataType), reader.ReadString());
						}
						catch (ArgumentException)
						{
							ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNumber, linePosition);
						}

						break;
					case "DefaultValue":
						{
							ObjectSerializer surrogate = Manager2.Surrogates.GetSurrogate(typeof(DefaultValue));
							// The as cast leaves DefaultValue null if the surrogate returns an
							// object of another type.
							reportParameter.DefaultValue = surrogate.Read(reader) as DefaultValue;
							break;
						}
					case "MultiValue":
						try
						{
							reportParameter.MultiValue = reader.ReadBool();
							// MultiValue true forces Nullable false, and the Nullable case repeats
							// the check, so element order does not matter. Nullable true then
							// MultiValue true, or the reverse, both end with Nullable false.
							if (reportParameter.MultiValue)
							{
								reportParameter.Nullable = false;
							}
						}
						catch (FormatException)
						{
							ValueValidator.ProcessInvalidDataTypeError("MultiValue", lineNumber, linePosition);
						}

						break;
					case "Nullable":
						try
						{
							reportParameter.Nullable = reader.ReadBool();
							if (reportParameter.MultiValue)
							{
								reportParameter.Nullable = false;
							}
						}
						catch (FormatException)
						{
							ValueValidator.ProcessInvalidDataTypeError("Nullable", lineNumber, linePosition);
						}

						break;
					case "Hidden":
						try
						{
							reportParameter.Hidden = reader.ReadBool();
						}
						catch (FormatException)
						{
							ValueValidator.ProcessInvalidDataTypeError("Hidden", lineNumber, linePosition);
						}

						break;
					case "Prompt":
						reportParameter.Prompt = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.String);
						break;
					case "UsedInQuery":
						try
						{
							reportParameter.UsedInQuery = (ReportParameterUsedInQuery)Enum.Parse(typeof(ReportParameterUsedInQuery), reader.ReadString());
						}
						catch (ArgumentException)
						{
							ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNumber, linePosition);
						}

						break;
					case "ValidValues":
						reportParameter.ValidValues = ReadValidValues(reader);
						break;
				}
			}

			return reportParameter;
		}

		protected override void WriteCore(object value, XmlWriter writer)
		{
			ReportParameter reportParameter = value as ReportParameter;
			writer.WriteStartElement("ReportParameter");
			writer.WriteAttributeString("Name", reportParameter.Name);
			// Members equal to their Manager2.Defaults value are omitted, while DataType is
			// written every time.
			if (reportParameter.AllowBlank != Manager2.Defaults.AllowBlanksDefault)
			{
				writer.WriteElementString("AllowBlank", XmlConvert.ToString(reportParameter.AllowBlank));
			}

			writer.WriteElementString("DataType", reportParameter.DataType.ToString());
			if (reportParameter.Nullable != Manager2.Defaults.ReportParameterNullableDefault)
			{
				writer.WriteElementString("Nullable", XmlConvert.ToString(reportParameter.Nullable));
			}

			if (!reportParameter.Prompt.IsNullOrEmpty())
			{
				writer.WriteElementString("Prompt", reportParameter.Prompt);
			}

			if (reportParameter.Multiline != Manager2.Defaults.ReportParameterMultilineDefault)
			{
				// Multiline, SelectAllValue, DateOnly and DisplayFormat go through
				// WriteDDElementString with Manager2 rather than the plain WriteElementString.
				WriterExtensions.WriteDDElementString(writer, "Multiline", XmlConvert.ToString(reportParameter.Multiline), Manager2);
			}

			if (!reportParameter.SelectAllValue.IsEmptyString)
			{
				WriterExtensions.WriteDDElementString(writer, "SelectAllValue", reportParameter.SelectAllValue, Manager2);
			}

			if (reportParameter.DateOnly != Manager2.Defaults.ReportParameterDateOnlyDefault)
			{
				WriterExtensions.WriteDDElementString(writer, "DateOnly", XmlConvert.ToString(reportParameter.DateOnly), Manager2);
			}

			if (!string.IsNullOrWhiteSpace(reportParameter.DisplayFormat))
			{
				WriterExtensions.WriteDDElementString(writer, "DisplayFormat", reportParameter.DisplayFormat, Manager2);
			}

			if (reportParameter.UsedInQuery != Manager2.Defaults.UsedInQueryDefault)
			{
				writer.WriteElementString("UsedInQuery", reportParameter.UsedInQuery.ToString());
			}

			if (reportParameter.MultiValue != Manager2.Defaults.MultiValueDefault)
			{
				writer.WriteElementString("MultiValue", XmlConvert.ToString(reportParameter.MultiValue));
			}

			if (reportParameter.Hidden != Manager2.Defaults.ReportParameterHiddenDefault)
			{
				writer.WriteElementString("Hidden", XmlConvert.ToString(reportParameter.Hidden));
			}

			// ValidValues follows the scalar elements, and DefaultValue is passed to its surrogate
			// last, as it is, even when null.
			WriteValidValues(reportParameter.ValidValues, writer);
			Manager2.Surrogates.GetSurrogate(typeof(DefaultValue)).Write(reportParameter.DefaultValue, writer);
			writer.WriteEndElement();
		}

		private void WriteValidValues(ValidValues validValues, XmlWriter writer)
		{
			// Nothing is written for null or empty ValidValues, so a parameter without choices
			// gets no ValidValues element.
			if (validValues != null && !IsValidValuesEmpty(validValues))
			{
				writer.WriteStartElement("ValidValues");
				if (validValues.DataSetReference != null)
				{
					ObjectSerializer surrogate = Manager2.Surrogates.GetSurrogate("DataSetReference", NamespaceURI, true);
					// If no DataSetReference surrogate is found, the reference is not written.
					surrogate?.Write(validValues.DataSetReference, writer);
				}

				if (validValues.ParameterValues != null)
				{
					WriteParameterValues(validValues.ParameterValues, writer);
				}

				if (validValues.OrderBy != null)
				{
					WriteOrderBy(validValues.OrderBy, writer);
				}

				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Empty means no parameter values and either no DataSetReference or one whose DataSetName,
		/// LabelField and ValueField are all empty. For example, a reference with only ValueField
		/// "Id" makes the ValidValues non-empty.
		/// </summary>
		private static bool IsValidValuesEmpty(ValidValues validValues)
		{
			if (validValues.ParameterValues.Count > 0)
			{
				return false;
			}

			if (validValues.DataSetReference == null)
			{
				return true;
			}

			if (validValues.DataSetReference.DataSetName.Length > 0)
			{
				return false;
			}

			if (validValues.DataSetReference.LabelField.Length > 0)
			{
				return false;
			}

			if (validValues.DataSetReference.ValueField.Length > 0)
			{
				return false;
			}

			return true;
		}

		private void WriteParameterValues(ParameterValueCollection parameterValues, XmlWriter writer)
		{
			// Each ParameterValue gets a Label only when it is non-empty, but it always gets a
			// Value, written as an empty string when Value equals ExpressionInfo.EmptyString.
			if (parameterValues != null && parameterValues.Count != 0)
			{
				writer.WriteStartElement("ParameterValues");
				foreach (ParameterValue item in parameterValues)
				{
					writer.WriteStartElement("ParameterValue");
					if (item.Label != ExpressionInfo.EmptyString)
					{
						writer.WriteElementString("Label", item.Label.ToString());
					}

					writer.WriteElementString("Value", (item.Value != ExpressionInfo.EmptyString) ? item.Value.ToString() : "");
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

		private void WriteOrderBy(OrderBy orderBy, XmlWriter writer)
		{
			// OrderBy is written only when Condition is not the enum's zero value, and Direction
			// is then always written with it.
			if (orderBy != null && orderBy.Condition != default(OrderByCondition))
			{
				WriterExtensions.WriteDDStartElement(writer, "OrderBy", Manager2);
				writer.WriteElementString("Condition", orderBy.Condition.ToString());
				writer.WriteElementString("Direction", orderBy.Direction.ToString());
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads children until the end tag whose local name matches the element it started on; an
		/// empty element returns a fresh ValidValues.
		/// </summary>
		private ValidValues ReadValidValues(RdlXmlReader reader)
		{
			string localName = reader.LocalName;
			ValidValues validValues = new ValidValues();
			if (reader.IsEmptyElement)
			{
				return validValues;
			}

			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element)
				{
					if (reader.NodeType != XmlNodeType.EndElement || !(reader.LocalName == localName))
					{
						continue;
					}

					break;
				}

				switch (reader.LocalName)
				{
					case "DataSetReference":
						{
							ObjectSerializer surrogate = Manager2.Surrogates.GetSurrogate("DataSetReference", Manager2.NamespaceUri, true);
							if (surrogate != null)
							{
								validValues.DataSetReference = surrogate.Read(reader) as DataSetReference;
							}

							break;
						}
					case "ParameterValues":
						validValues.ParameterValues.AddRange(ReadParameterValues(reader));
						break;
					case "OrderBy":
						{
							OrderBy orderBy = ReadOrderBy(reader);
							// Condition and Direction are copied into the OrderBy that ValidValues
							// already holds rather than replacing that object.
							validValues.OrderBy.Condition = orderBy.Condition;
							validValues.OrderBy.Direction = orderBy.Direction;
							break;
						}
				}
			}

			return validValues;
		}

		private ParameterValueCollection ReadParameterValues(RdlXmlReader reader)
		{
			string localName = reader.LocalName;
			ParameterValueCollection parameterValueCollection = new ParameterValueCollection();
			if (reader.IsEmptyElement)
			{
				return parameterValueCollection;
			}

			// Every child element of ParameterValues is treated as the start of a ParameterValue.
			// The inner loop collects its Label and Value until the ParameterValue end tag, and
			// the value is then added to the collection.
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element)
				{
					if (reader.NodeType != XmlNodeType.EndElement || !(reader.LocalName == localName))
					{
						continue;
					}

					break;
				}

				ParameterValue parameterValue = new ParameterValue();
				while (reader.Read())
				{
					if (reader.NodeType != XmlNodeType.Element)
					{
						if (reader.NodeType != XmlNodeType.EndElement || !(reader.LocalName == "ParameterValue"))
						{
							continue;
						}

						break;
					}

					switch (reader.LocalName)
					{
						case "Label":
							// Label is parsed with the default result type, while Value is parsed
							// as Variant.
							parameterValue.Label = ExpressionInfo.Parse(reader.ReadString());
							break;
						case "Value":
							parameterValue.Value = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Variant);
							break;
					}
				}

				parameterValueCollection.Add(parameterValue);
			}

			return parameterValueCollection;
		}

		private OrderBy ReadOrderBy(RdlXmlReader reader)
		{
			string localName = reader.LocalName;
			OrderBy orderBy = new OrderBy();
			// A self-closing OrderBy has no end tag and keeps the default ordering.
			if (reader.IsEmptyElement)
				return orderBy;
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element)
				{
					if (reader.NodeType != XmlNodeType.EndElement || !(reader.LocalName == localName))
					{
						continue;
					}

					break;
				}

				switch (reader.LocalName)
				{
					case "Condition":
						try
						{
							orderBy.Condition = (OrderByCondition)Enum.Parse(typeof(OrderByCondition), reader.ReadString());
						}
						catch (ArgumentException)
						{
							// lineNumber and linePosition here hold what ReadCore recorded for the
							// ValidValues element, not the position of this element.
							ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNumber, linePosition);
						}

						break;
					case "Direction":
						try
						{
							orderBy.Direction = (OrderByDirection)Enum.Parse(typeof(OrderByDirection), reader.ReadString());
						}
						catch (ArgumentException)
						{
							ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNumber, linePosition);
						}

						break;
				}
			}

			return orderBy;
		}
	}
}
