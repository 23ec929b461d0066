/*
 * Reads and writes the data parts of a report definition: data sets with their query, fields,
 * filters and shared data set link, data sources with their connection properties, and lists of
 * data values. Most readers give a base-class helper a delegate that fills an object from one
 * child element chosen by its local name, returning false for names it does not handle. Many also
 * pass a second delegate that copies the Name attribute. Private read helpers are reached back
 * through the cast serializer argument, so query parameters share one routine for queries and
 * shared data sets. Writers emit elements directly to an XmlWriter and omit most values that are
 * empty or equal to the manager's defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	/// Executes the serialization and deserialization for a <see cref="DataSet"/>.
	/// </summary>
	internal sealed class DataSetSerializer : ElementSerializer<DataSet>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSetSerializer"/> class.
		/// </summary>
		/// <param name="manager">The manager.</param>
		public DataSetSerializer(ImportManager manager)
			: base(manager, "DataSet")
		{
		}

		/// <exclude/>
		protected override void ReadElement(RdlXmlReader xmlReader, DataSet dataSet)
		{
			// The first delegate returns false at once for a child outside the RDL namespace, so
			// only RDL-namespaced children set properties; the second delegate copies the Name
			// attribute into the data set.
			this.blu<DataSet>(xmlReader, dataSet, delegate (DataSet settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer)
			{
				if (!serializer.Manager.IsRdlNamespace(reader.NamespaceURI))
				{
					return false;
				}
				switch (reader.LocalName)
				{
					case "Label":
						settingNode.Label = reader.ReadString();
						break;
					case "Query":
						// ReadQuery builds a fresh Query object, so an existing query on the data
						// set is replaced rather than merged.
						settingNode.Query = ((DataSetSerializer)serializer).ReadQuery(reader);
						break;
					case "Fields":
						((DataSetSerializer)serializer).ReadFields(reader, settingNode.Fields);
						break;
					case "Filters":
						IList<Filter> filters = settingNode.Filters;
						// ReadChild's result may be null here; it is swapped for an empty sequence
						// so that AddRange receives no null.
						IEnumerable<Filter> readFilters = serializer.ReadChild<IList<Filter>>("Filters", reader);
						filters.AddRange(readFilters ?? Enumerable.Empty<Filter>());
						break;
					case "InteractiveFilters":
						settingNode.InteractiveFilters.AddRange(serializer.ReadChild<IList<InteractiveFilter>>("InteractiveFilters", reader));
						break;
					case "Collation":
						settingNode.Collation = reader.ReadString();
						break;
					case "SharedDataSet":
						settingNode.SharedDataSet = ((DataSetSerializer)serializer).ReadSharedDataSet(reader);
						break;
					case "CaseSensitivity":
						// Each sensitivity enum reader gets the property's current value as its
						// second argument.
						settingNode.CaseSensitivity = ReaderExtensions.ReadEnum<CaseSensitivity>(reader, settingNode.CaseSensitivity, false);
						break;
					case "WidthSensitivity":
						settingNode.WidthSensitivity = ReaderExtensions.ReadEnum<WidthSensitivity>(reader, settingNode.WidthSensitivity, false);
						break;
					case "AccentSensitivity":
						settingNode.AccentSensitivity = ReaderExtensions.ReadEnum<AccentSensitivity>(reader, settingNode.AccentSensitivity, false);
						break;
					case "KanatypeSensitivity":
						settingNode.KanatypeSensitivity = ReaderExtensions.ReadEnum<KanatypeSensitivity>(reader, settingNode.KanatypeSensitivity, false);
						break;
					default:
						return false;
				}
				return true;
			}, delegate (DataSet setting, RdlXmlReader reader)
			{
				setting.Name = reader.GetAttribute("Name");
			});
		}

		/// <summary>
		/// Each Field child becomes a Field: DataField is kept as a plain string, Value goes
		/// through blr, and any other child name returns false. The Name attribute becomes the
		/// field name.
		/// </summary>
		private void ReadFields(RdlXmlReader xmlReader, FieldCollection fields)
		{
			this.bmd<Field>(xmlReader, fields, "Field", delegate (Field settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer)
			{
				string localName = reader.LocalName;
				switch (localName)
				{
					case "DataField":
						settingNode.DataField = reader.ReadString();
						break;
					default:
						if (localName == "Value")
						{
							settingNode.Value = blr(reader);
						}
						else
						{
							return false;
						}
						break;
				}
				return true;
			}, delegate (Field setting, RdlXmlReader reader)
			{
				setting.Name = reader.GetAttribute("Name");
			}, false);
		}

		/// <summary>
		/// Unlike the other readers, this uses the static _readQueryProps table keyed by element
		/// name instead of a switch, with the reader's current local name as the element name and
		/// no attribute delegate.
		/// </summary>
		private Query ReadQuery(RdlXmlReader xmlReader)
		{
			return this.blw<Query>(new Query(), xmlReader, xmlReader.LocalName, _readQueryProps, null);
		}

		/// <summary>
		/// Builds a new SharedDataSet, taking the reference as text and appending parameters
		/// through the same ReadQueryParameters routine that queries use.
		/// </summary>
		private SharedDataSet ReadSharedDataSet(RdlXmlReader xmlReader)
		{
			return this.blu<SharedDataSet>(xmlReader, new SharedDataSet(), delegate (SharedDataSet settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer)
			{
				string localName = reader.LocalName;
				switch (localName)
				{
					case "SharedDataSetReference":
						settingNode.SharedDataSetReference = reader.ReadString();
						break;
					default:
						if (localName == "QueryParameters")
						{
							settingNode.QueryParameters.AddRange(((DataSetSerializer)serializer).ReadQueryParameters(reader));
						}
						else
						{
							return false;
						}
						break;
				}
				return true;
			}, null);
		}

		/// <summary>
		/// The new list is filled by the bmd call and its result is returned; only a Value child is
		/// recognised, parsed with ExpressionInfo.FromString, while Name comes from the attribute.
		/// </summary>
		private ICollection<QueryParameter> ReadQueryParameters(RdlXmlReader xmlReader)
		{
			List<QueryParameter> queryParameters = new List<QueryParameter>();
			return this.bmd<QueryParameter>(xmlReader, queryParameters, "QueryParameter", delegate (QueryParameter settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer)
			{
				if (reader.LocalName == "Value")
				{
					settingNode.Value = ExpressionInfo.FromString(reader.ReadString());
					return true;
				}
				return false;
			}, delegate (QueryParameter setting, RdlXmlReader reader)
			{
				setting.Name = reader.GetAttribute("Name");
			}, false);
		}

		/// <exclude/>
		protected override void WriteElement(XmlWriter writer, DataSet dataSet)
		{
			// Children are written in alphabetical order of their element names, from
			// AccentSensitivity to WidthSensitivity; keep that order when adding elements.
			// Example: a data set with default sensitivities, no label and no fields produces only
			// the Name attribute, Query, and Filters if its list exists.
			writer.WriteStartElement("DataSet", Manager.NamespaceUri);
			writer.WriteAttributeString("Name", dataSet.Name);
			if (dataSet.AccentSensitivity != Manager.Defaults.AccentSensitivityDefault)
			{
				writer.WriteElementString("AccentSensitivity", dataSet.AccentSensitivity.ToString());
			}
			if (dataSet.CaseSensitivity != Manager.Defaults.CaseSensitivityDefault)
			{
				writer.WriteElementString("CaseSensitivity", dataSet.CaseSensitivity.ToString());
			}
			if (dataSet.Collation.Length > 0)
			{
				writer.WriteElementString("Collation", dataSet.Collation);
			}
			if ((dataSet.Fields != null) && (dataSet.Fields.Count > 0))
			{
				this.WriteFields(dataSet.Fields, writer);
			}
			// Filters are written whenever the list exists, even when it is empty, through the
			// surrogate found by name and this serializer's namespace.
			if (dataSet.Filters != null)
			{
				Manager.Surrogates.GetSurrogate("Filters", this.NamespaceURI, true).Write(dataSet.Filters, writer);
			}
			if ((dataSet.InteractiveFilters != null) && (dataSet.InteractiveFilters.Count > 0))
			{
				this.WriteChild(dataSet.InteractiveFilters, "InteractiveFilters", writer);
			}
			if (dataSet.KanatypeSensitivity != Manager.Defaults.KanatypeSensitivityDefault)
			{
				writer.WriteElementString("KanatypeSensitivity", dataSet.KanatypeSensitivity.ToString());
			}
			if (!string.IsNullOrEmpty(dataSet.Label))
			{
				writer.WriteElementString("Label", dataSet.Label);
			}
			// Query has no condition and is always written, so a DataSet element always contains
			// one.
			this.WriteQuery(dataSet.Query, writer);
			if (dataSet.SharedDataSet != null)
			{
				this.WriteSharedDataSet(dataSet.SharedDataSet, writer);
			}
			if (dataSet.WidthSensitivity != Manager.Defaults.WidthSensitivityDefault)
			{
				writer.WriteElementString("WidthSensitivity", dataSet.WidthSensitivity.ToString());
			}
			writer.WriteEndElement();
		}

		private void WriteFields(FieldCollection fields, XmlWriter writer)
		{
			if (fields.Count == 0)
			{
				return;
			}
			writer.WriteStartElement("Fields");
			foreach (Field field in fields)
			{
				writer.WriteStartElement("Field");
				writer.WriteAttributeString("Name", field.Name);
				// An empty DataField is left out; a later read then leaves the field's DataField
				// untouched.
				if (field.DataField.Length > 0)
				{
					writer.WriteElementString("DataField", field.DataField);
				}
				// Value is omitted both when it equals ExpressionInfo.EmptyString and when it is
				// null.
				if ((field.Value != ExpressionInfo.EmptyString) && (field.Value != null))
				{
					writer.WriteElementString("Value", field.Value.ToString());
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private void WriteQuery(Query query, XmlWriter writer)
		{
			writer.WriteStartElement("Query");
			// CommandText is always present: EmptyString is written as empty text and any other
			// value is cast to string.
			if (query.CommandText != ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("CommandText", (string)query.CommandText);
			}
			else
			{
				writer.WriteElementString("CommandText", "");
			}
			// DataSourceName is written unconditionally, with no default comparison.
			writer.WriteElementString("DataSourceName", query.DataSourceName);
			if (query.CommandType != Manager.Defaults.QueryCommandTypeDefault)
			{
				writer.WriteElementString("CommandType", query.CommandType.ToString());
			}
			if ((query.QueryParameters != null) && (query.QueryParameters.Count > 0))
			{
				this.WriteQueryParameters(query.QueryParameters, writer);
			}
			if (query.Timeout != Manager.Defaults.TimeoutDefault)
			{
				// XmlConvert produces culture-invariant digits, matching the integer check applied
				// to Timeout when it is read back.
				writer.WriteElementString("Timeout", XmlConvert.ToString(query.Timeout));
			}
			writer.WriteEndElement();
		}

		private void WriteSharedDataSet(SharedDataSet sharedDataSet, XmlWriter writer)
		{
			writer.WriteStartElement("SharedDataSet");
			// The reference is always written; parameters follow only when at least one exists.
			writer.WriteElementString("SharedDataSetReference", sharedDataSet.SharedDataSetReference);
			if ((sharedDataSet.QueryParameters != null) && (sharedDataSet.QueryParameters.Count > 0))
			{
				this.WriteQueryParameters(sharedDataSet.QueryParameters, writer);
			}
			writer.WriteEndElement();
		}

		private void WriteQueryParameters(QueryParameterCollection queryParameters, XmlWriter writer)
		{
			if ((queryParameters == null) || (queryParameters.Count == 0))
			{
				return;
			}
			writer.WriteStartElement("QueryParameters");
			foreach (QueryParameter queryParameter in queryParameters)
			{
				writer.WriteStartElement("QueryParameter");
				writer.WriteAttributeString("Name", queryParameter.Name);
				// Every parameter gets a Value element, written as empty text for EmptyString, so
				// the element is present even when the value is blank.
				if (queryParameter.Value != ExpressionInfo.EmptyString)
				{
					writer.WriteElementString("Value", (string)queryParameter.Value);
				}
				else
				{
					writer.WriteElementString("Value", "");
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// These names are the keys of _readQueryProps; the implicit string conversion gives XNames
		/// that have no namespace.
		/// </summary>
		private static class DataSetElementNames
		{
			private static readonly XNamespace Ext = XNamespace.Get(NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.RdlExtension));
			public static readonly XName QueryCommandText = "CommandText";
			public static readonly XName QueryCommandType = "CommandType";
			public static readonly XName QueryDataSourceName = "DataSourceName";
			public static readonly XName QueryParameters = "QueryParameters";
			public static readonly XName QueryTimeout = "Timeout";
		}

		/// <summary>
		/// This static table is shared by all instances. Each delegate casts the serializer
		/// argument to reach the private ReadQueryParameters. Timeout text is validated against the
		/// range 0 to int.MaxValue, with the reader's line and position passed for reporting.
		/// </summary>
		private static readonly Dictionary<XName, Action<Query, RdlXmlReader, ElementSerializer<DataSet>>> _readQueryProps = new Dictionary<XName, Action<Query, RdlXmlReader, ElementSerializer<DataSet>>>
			{
				{ DataSetElementNames.QueryCommandText, delegate (Query settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer) { settingNode.CommandText = ExpressionInfo.FromString(reader.ReadString()); } },
				{ DataSetElementNames.QueryCommandType, delegate (Query settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer) { settingNode.CommandType = ReaderExtensions.ReadEnum<QueryCommandType>(reader, settingNode.CommandType, false); } },
				{ DataSetElementNames.QueryDataSourceName, delegate (Query settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer) { settingNode.DataSourceName = reader.ReadString(); } },
				{ DataSetElementNames.QueryParameters, delegate (Query settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer) { settingNode.QueryParameters.AddRange(((DataSetSerializer)serializer).ReadQueryParameters(reader)); } },
				{ DataSetElementNames.QueryTimeout, delegate (Query settingNode, RdlXmlReader reader, ElementSerializer<DataSet> serializer) { settingNode.Timeout = DeserializationValidator.ValidateInteger(reader.ReadString(), "Timeout", 0, int.MaxValue, reader.LineNumber, reader.LinePosition); } }
			};
	}

	/// <summary>
	/// Provides serialization and deserialization for a collection of data sets.
	/// </summary>
	internal sealed class DataSetCollectionSerializer : CollectionSerializer<List<DataSet>, DataSet>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSetCollectionSerializer"/> class.
		/// </summary>
		/// <param name="manager">The manager.</param>
		public DataSetCollectionSerializer(ImportManager manager)
			: base(manager)
		{
		}

		public override string ElementName
		{
			get
			{
				return "DataSets";
			}
		}
	}

	/// <summary>
	/// Provides serialization and deserialization for a data source.
	/// </summary>
	internal sealed class DataSourceSerializer : ElementSerializer<DataSource>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceSerializer"/> class.
		/// </summary>
		/// <param name="manager">The manager.</param>
		public DataSourceSerializer(ImportManager manager)
			: base(manager, "DataSource")
		{
		}

		/// <exclude/>
		protected override void ReadElement(RdlXmlReader xmlReader, DataSource dataSource)
		{
			// This delegate does no namespace check and matches on local name alone, returning
			// true directly from each handled case; the second delegate copies the Name attribute.
			this.blu<DataSource>(xmlReader, dataSource, delegate (DataSource settingNode, RdlXmlReader reader, ElementSerializer<DataSource> serializer)
			{
				switch (reader.LocalName)
				{
					case "ConnectionProperties":
						settingNode.ConnectionProperties = ((DataSourceSerializer)serializer).ReadConnectionProperties(reader);
						return true;
					case "DataSourceReference":
						settingNode.DataSourceReference = reader.ReadString();
						return true;
					case "Transaction":
						settingNode.Transaction = ReaderExtensions.Read(reader, settingNode.Transaction);
						return true;
					default:
						return false;
				}
			}, delegate (DataSource setting, RdlXmlReader reader)
			{
				setting.Name = reader.GetAttribute("Name");
			});
		}

		private ConnectionProperties ReadConnectionProperties(RdlXmlReader xmlReader)
		{
			return this.blu<ConnectionProperties>(xmlReader, new ConnectionProperties(), delegate (ConnectionProperties settingNode, RdlXmlReader reader, ElementSerializer<DataSource> serializer)
			{
				switch (reader.LocalName)
				{
					case "ConnectString":
						settingNode.ConnectString = blr(reader);
						return true;
					case "ConnectStringType":
						ConnectStringType connectStringType;
						// The parse ignores case, and text that does not parse becomes the enum's
						// default value instead of throwing.
						settingNode.ConnectStringType = Enum.TryParse(reader.ReadString(), true, out connectStringType) ? connectStringType : default(ConnectStringType);
						return true;
					case "DataProvider":
						settingNode.DataProvider = reader.ReadString();
						return true;
					case "IntegratedSecurity":
						settingNode.IntegratedSecurity = ReaderExtensions.Read(reader, settingNode.IntegratedSecurity);
						return true;
					case "Prompt":
						settingNode.Prompt = reader.ReadString();
						return true;
					default:
						return false;
				}
			}, null);
		}

		/// <exclude/>
		protected override void WriteElement(XmlWriter writer, DataSource dataSource)
		{
			writer.WriteStartElement("DataSource");
			writer.WriteAttributeString("Name", dataSource.Name);
			// A non-empty DataSourceReference takes precedence: ConnectionProperties is then not
			// written at all, even when it holds values.
			if (dataSource.DataSourceReference.Length > 0)
			{
				writer.WriteElementString("DataSourceReference", dataSource.DataSourceReference);
			}
			else
			{
				this.WriteConnectionProperties(dataSource.ConnectionProperties, writer);
			}
			if (dataSource.Transaction != Manager.Defaults.TransactionDefault)
			{
				// XmlConvert writes the boolean as lowercase "true" or "false".
				writer.WriteElementString("Transaction", XmlConvert.ToString(dataSource.Transaction));
			}
			writer.WriteEndElement();
		}

		private void WriteConnectionProperties(ConnectionProperties connectionProperties, XmlWriter writer)
		{
			writer.WriteStartElement("ConnectionProperties");
			// ConnectString goes through bmp with bmm as the fourth argument.
			bmp<ExpressionInfo>(writer, "ConnectString", connectionProperties.ConnectString, bmm);
			// The lambda given to bmp is true only for non-default types; an unparseable type read
			// back is also stored as the default.
			bmp<ConnectStringType>(writer, "ConnectStringType", connectionProperties.ConnectStringType, type => type != default(ConnectStringType));
			if (connectionProperties.DataProvider.Length > 0)
			{
				writer.WriteElementString("DataProvider", connectionProperties.DataProvider);
			}
			if (connectionProperties.IntegratedSecurity != Manager.Defaults.IntegratedSecurityDefault)
			{
				writer.WriteElementString("IntegratedSecurity", XmlConvert.ToString(connectionProperties.IntegratedSecurity));
			}
			if (connectionProperties.Prompt.Length > 0)
			{
				writer.WriteElementString("Prompt", connectionProperties.Prompt);
			}
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Provides serialization and deserialization for a collection of data sources.
	/// </summary>
	internal sealed class DataSourceCollectionSerializer : CollectionSerializer<DataSourceCollection, DataSource>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceCollectionSerializer"/> class.
		/// </summary>
		/// <param name="manager">The manager.</param>
		public DataSourceCollectionSerializer(ImportManager manager)
			: base(manager)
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

	/// <summary>
	/// Provides serialization and deserialization for a data value collection.
	/// </summary>
	internal sealed class DataValuesSerializer : SerializerBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataValuesSerializer"/> class.
		/// </summary>
		/// <param name="manager">The manager.</param>
		public DataValuesSerializer(ImportManager manager)
			: base(manager)
		{
		}

		public override string ElementName
		{
			get
			{
				return "DataValues";
			}
		}

		public override Type ObjectType
		{
			get
			{
				return typeof(DataValue);
			}
		}

		/// <exclude/>
		protected override object ReadElement(RdlXmlReader reader)
		{
			// The outer element's name is kept so that its closing tag can end the outer loop.
			string elementName = reader.LocalName;
			DataValueCollection dataValues = new DataValueCollection();
			// A self-closing element has no children and no end tag, so the empty collection is
			// returned without reading further.
			if (reader.IsEmptyElement)
			{
				return dataValues;
			}
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				// Any child element starts a new DataValue, whatever its name.
				if (nodeType == XmlNodeType.Element)
				{
					DataValue dataValue = new DataValue();
					while (reader.Read())
					{
						nodeType = reader.NodeType;
						if (nodeType == XmlNodeType.Element)
						{
							// Unknown child names are ignored here rather than rejected.
							switch (reader.LocalName)
							{
								case "Value":
									dataValue.Value = ExpressionInfo.FromString(reader.ReadString());
									break;
								case "Name":
									dataValue.Name = ExpressionInfo.FromString(reader.ReadString());
									break;
							}
						}
						else if (nodeType == XmlNodeType.EndElement && reader.LocalName == "DataValue")
						{
							// Only an end tag named DataValue ends the inner loop; the value is
							// then added and the outer loop continues. Example: one DataValue with
							// Name and Value children yields a one-item collection.
							break;
						}
					}
					dataValues.Add(dataValue);
				}
				else if (nodeType == XmlNodeType.EndElement && reader.LocalName == elementName)
				{
					break;
				}
			}
			return dataValues;
		}

		/// <exclude/>
		protected override void __n7251274eafa01bbf49e54d46(object value, XmlWriter writer)
		{
			// For null or an empty collection nothing is written, so the DataValues element is
			// absent and a later read leaves no values.
			DataValueCollection dataValues = value as DataValueCollection;
			if ((dataValues == null) || (dataValues.Count == 0))
			{
				return;
			}
			writer.WriteStartElement("DataValues");
			foreach (DataValue dataValue in dataValues)
			{
				writer.WriteStartElement("DataValue");
				// Name is omitted when empty, but Value is always written, as empty text for
				// EmptyString.
				if (dataValue.Name != ExpressionInfo.EmptyString)
				{
					writer.WriteElementString("Name", (string)dataValue.Name);
				}
				if (dataValue.Value != ExpressionInfo.EmptyString)
				{
					writer.WriteElementString("Value", (string)dataValue.Value);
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
}
