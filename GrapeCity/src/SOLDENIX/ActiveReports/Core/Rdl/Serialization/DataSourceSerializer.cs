/*
 * Reads and writes the RDL XML for report data sources, inline data value lists and parameter
 * default values. The DataSource and DefaultValue serializers pass callbacks to the base
 * ReadItemProperties. The first callback handles one child element and returns true when it
 * recognises the name, false otherwise. The optional second callback reads attributes of the
 * element itself. The writers emit a child only when its value differs from empty or the
 * configured default, so default-valued entries do not appear in the output. DataValuesSerializer
 * walks the XML nodes itself, and DataSourcesSerializer only supplies the collection's element
 * name.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class DataSourceSerializer : ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.DataSource>
	{
		public DataSourceSerializer(RdlSerializationContext manager) : base(manager, "DataSource")
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
		{
			// The three switch statements act as one lookup: each known child name sets one
			// property and returns true, and any other name reaches the default branch and returns
			// false.
			ReadItemProperties(reader, dataSource, (GrapeCity.ActiveReports.PageReportModel.DataSource item, RdlXmlReader itemReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.DataSource> serializer) =>
			{
				string name = itemReader.LocalName;
				switch (name)
				{
					case "ConnectionProperties":
						{
							// The serializer argument is cast back to this class to reach the
							// private ReadConnectionProperties, which builds a new
							// ConnectionProperties object rather than filling the existing one.
							item.ConnectionProperties = ((DataSourceSerializer)serializer).ReadConnectionProperties(itemReader);
							return true;
						}
				}

				switch (name)
				{
					case "DataSourceReference":
						{
							item.DataSourceReference = itemReader.ReadString();
							return true;
						}
				}

				switch (name)
				{
					case "Transaction":
						{
							item.Transaction = ReaderExtensions.Read(itemReader, item.Transaction);
							break;
						}

					default:
						{
							return false;
						}
				}

				return true;
			}, (GrapeCity.ActiveReports.PageReportModel.DataSource item, RdlXmlReader itemReader) =>
			{
				// Name is read from an attribute of the DataSource element, not from a child
				// element, matching the attribute the writer emits.
				item.Name = itemReader.GetAttribute("Name");
			});
		}

		private GrapeCity.ActiveReports.PageReportModel.ConnectionProperties ReadConnectionProperties(RdlXmlReader reader)
		{
			// ReadItemProperties returns the filled object, which becomes the result here. Null is
			// passed because ConnectionProperties has no attributes to read.
			return ReadItemProperties(reader, new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties(), (GrapeCity.ActiveReports.PageReportModel.ConnectionProperties properties, RdlXmlReader itemReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.DataSource> serializer) =>
			{
				string name = itemReader.LocalName;
				switch (name)
				{
					case "ConnectString":
						{
							properties.ConnectString = ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.DataSource>.ReadExpression(itemReader);
							return true;
						}
				}

				switch (name)
				{
					case "ConnectStringType":
						{
							GrapeCity.ActiveReports.PageReportModel.ConnectStringType connectStringType;
							// Parsing ignores case, and text that names no member gives the enum
							// default instead of throwing. For example, "sql" matches a member
							// named Sql, while "xyz" yields the default, which the writer then
							// omits.
							properties.ConnectStringType = System.Enum.TryParse(itemReader.ReadString(), true, out connectStringType)
								? connectStringType
								: default(GrapeCity.ActiveReports.PageReportModel.ConnectStringType);
							return true;
						}
				}

				switch (name)
				{
					case "DataProvider":
						{
							properties.DataProvider = itemReader.ReadString();
							return true;
						}

					case "IntegratedSecurity":
						{
							properties.IntegratedSecurity = ReaderExtensions.Read(itemReader, properties.IntegratedSecurity);
							return true;
						}

					case "Prompt":
						{
							properties.Prompt = itemReader.ReadString();
							return true;
						}

					default:
						{
							return false;
						}
				}
			}, null);
		}

		/// <summary>
		/// The DataSource element wraps everything written here, with its Name as an attribute.
		/// </summary>
		protected override void WriteProperties2(System.Xml.XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
		{
			writer.WriteStartElement("DataSource");
			writer.WriteAttributeString("Name", dataSource.Name);
			// A reference and connection properties are mutually exclusive on output. When
			// DataSourceReference is non-empty, ConnectionProperties are not written even if set.
			// DataSourceReference must not be null because Length is read directly.
			if (dataSource.DataSourceReference.Length > 0)
			{
				writer.WriteElementString("DataSourceReference", dataSource.DataSourceReference);
			}
			else
			{
				WriteConnectionProperties(dataSource.ConnectionProperties, writer);
			}

			// Transaction is written only when it differs from the context default, using
			// XmlConvert's culture-independent text form.
			if (dataSource.Transaction != Manager2.Defaults.TransactionDefault)
			{
				writer.WriteElementString("Transaction", System.Xml.XmlConvert.ToString(dataSource.Transaction));
			}

			writer.WriteEndElement();
		}

		private void WriteConnectionProperties(GrapeCity.ActiveReports.PageReportModel.ConnectionProperties properties, System.Xml.XmlWriter writer)
		{
			// The ConnectionProperties element is always written, even when every child is
			// omitted, which produces an empty element.
			writer.WriteStartElement("ConnectionProperties");
			WriteValue(writer, "ConnectString", properties.ConnectString, IsNotNullOrEmptyExpression);
			WriteValue(writer, "ConnectStringType", properties.ConnectStringType, (GrapeCity.ActiveReports.PageReportModel.ConnectStringType type) =>
			{
				return type != default(GrapeCity.ActiveReports.PageReportModel.ConnectStringType);
			});
			// DataProvider and Prompt must not be null here, since their Length is read without a
			// check.
			if (properties.DataProvider.Length > 0)
			{
				writer.WriteElementString("DataProvider", properties.DataProvider);
			}

			if (properties.IntegratedSecurity != Manager2.Defaults.IntegratedSecurityDefault)
			{
				writer.WriteElementString("IntegratedSecurity", System.Xml.XmlConvert.ToString(properties.IntegratedSecurity));
			}

			if (properties.Prompt.Length > 0)
			{
				writer.WriteElementString("Prompt", properties.Prompt);
			}

			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Only the element name is defined here; reading and writing the individual DataSource items
	/// is left to CollectionSerializer.
	/// </summary>
	internal sealed class DataSourcesSerializer : CollectionSerializer<GrapeCity.ActiveReports.PageReportModel.DataSourceCollection, GrapeCity.ActiveReports.PageReportModel.DataSource>
	{
		public DataSourcesSerializer(RdlSerializationContext manager) : base(manager)
		{
		}

		public override string ElementName
		{
			get
			{
				return "DataSources";
			}
		}
	}

	internal sealed class DataValuesSerializer : ObjectSerializer
	{
		public DataValuesSerializer(RdlSerializationContext manager) : base(manager)
		{
		}

		public override string ElementName
		{
			get
			{
				return "DataValues";
			}
		}

		public override System.Type ObjectType
		{
			get
			{
				return typeof(GrapeCity.ActiveReports.PageReportModel.DataValue);
			}
		}

		protected override object ReadCore(RdlXmlReader reader)
		{
			// The element name is recorded so the outer loop stops at its own end tag. A
			// self-closing element has no end tag, so it returns the empty collection immediately.
			string elementName = reader.LocalName;
			GrapeCity.ActiveReports.PageReportModel.DataValueCollection values = new GrapeCity.ActiveReports.PageReportModel.DataValueCollection();
			if (reader.IsEmptyElement)
			{
				return values;
			}

			while (reader.Read())
			{
				System.Xml.XmlNodeType nodeType = reader.NodeType;
				if (nodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == elementName)
				{
					break;
				}

				if (nodeType != System.Xml.XmlNodeType.Element)
				{
					continue;
				}

				// Every child element of the list starts a new DataValue, whatever its name. The
				// inner loop then reads until an end tag named DataValue.
				GrapeCity.ActiveReports.PageReportModel.DataValue dataValue = new GrapeCity.ActiveReports.PageReportModel.DataValue();
				while (reader.Read())
				{
					nodeType = reader.NodeType;
					if (nodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == "DataValue")
					{
						break;
					}

					if (nodeType != System.Xml.XmlNodeType.Element)
					{
						continue;
					}

					// Only Value and Name children are parsed, as expressions. Other children are
					// skipped.
					switch (reader.LocalName)
					{
						case "Value":
							{
								dataValue.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(reader.ReadString());
								break;
							}

						case "Name":
							{
								dataValue.Name = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(reader.ReadString());
								break;
							}
					}
				}

				values.Add(dataValue);
			}

			return values;
		}

		protected override void WriteCore(object value, System.Xml.XmlWriter writer)
		{
			GrapeCity.ActiveReports.PageReportModel.DataValueCollection values = value as GrapeCity.ActiveReports.PageReportModel.DataValueCollection;
			// Writing nothing at all, not even an empty DataValues element, is the result for a
			// null, non-collection or empty value.
			if (values == null || values.Count == 0)
			{
				return;
			}

			writer.WriteStartElement("DataValues");
			foreach (GrapeCity.ActiveReports.PageReportModel.DataValue dataValue in values)
			{
				writer.WriteStartElement("DataValue");
				if (dataValue.Name != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
				{
					writer.WriteElementString("Name", dataValue.Name);
				}

				// Name is omitted when empty, but Value is always written, as an empty element
				// when empty, so every DataValue carries a Value child.
				if (dataValue.Value != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
				{
					writer.WriteElementString("Value", dataValue.Value);
				}
				else
				{
					writer.WriteElementString("Value", "");
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
	}

	internal sealed class DefaultValueSerializer : ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.DefaultValue>
	{
		public DefaultValueSerializer(RdlSerializationContext manager) : base(manager, "DefaultValue")
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.DefaultValue defaultValue)
		{
			// DataSetReference is read through the surrogate mechanism. Values are appended with
			// AddRange, so a second Values element adds to the list instead of replacing it.
			ReadItemProperties(reader, defaultValue, (GrapeCity.ActiveReports.PageReportModel.DefaultValue item, RdlXmlReader itemReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.DefaultValue> serializer) =>
			{
				string name = itemReader.LocalName;
				switch (name)
				{
					case "DataSetReference":
						{
							item.DataSetReference = serializer.ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.DataSetReference>("DataSetReference", itemReader);
							break;
						}

					case "Values":
						{
							item.Values.AddRange(((DefaultValueSerializer)serializer).ReadValues(itemReader));
							break;
						}

					default:
						{
							return false;
						}
				}

				return true;
			}, null);
		}

		/// <summary>
		/// Every child element, whatever its name, is parsed as a Variant expression, and document
		/// order is kept. A self-closing Values element yields an empty collection.
		/// </summary>
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection ReadValues(RdlXmlReader reader)
		{
			string elementName = reader.LocalName;
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection values = new GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection();
			if (reader.IsEmptyElement)
			{
				return values;
			}

			while (reader.Read())
			{
				System.Xml.XmlNodeType nodeType = reader.NodeType;
				if (nodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == elementName)
				{
					break;
				}

				if (nodeType == System.Xml.XmlNodeType.Element)
				{
					values.Add(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(reader.ReadString(), GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Variant));
				}
			}

			return values;
		}

		protected override void WriteProperties2(System.Xml.XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.DefaultValue defaultValue)
		{
			// The element is skipped when Values is null, or when Values is empty and all three
			// DataSetReference fields are empty. For example, with no values and DataSetName
			// "Ds1", only the DataSetReference is written. When Values is empty, DataSetReference
			// must not be null, since its fields are read here.
			if (defaultValue.Values == null || (defaultValue.Values.Count == 0 && defaultValue.DataSetReference.DataSetName.Length == 0 && defaultValue.DataSetReference.LabelField.Length == 0 && defaultValue.DataSetReference.ValueField.Length == 0))
			{
				return;
			}

			writer.WriteStartElement("DefaultValue");
			if (defaultValue.DataSetReference != null)
			{
				WriteSurrogateNamed(defaultValue.DataSetReference, "DataSetReference", writer);
			}

			if (defaultValue.Values != null && defaultValue.Values.Count > 0)
			{
				WriteValues(defaultValue.Values, writer);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Each expression becomes one Value element in collection order, which ReadValues reads
		/// back in the same order.
		/// </summary>
		private void WriteValues(GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection values, System.Xml.XmlWriter writer)
		{
			if (values == null || values.Count == 0)
			{
				return;
			}

			writer.WriteStartElement("Values");
			foreach (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value in values)
			{
				writer.WriteElementString("Value", value);
			}

			writer.WriteEndElement();
		}
	}
}
