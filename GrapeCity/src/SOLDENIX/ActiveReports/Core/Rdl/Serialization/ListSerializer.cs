/*
 * Reads and writes a List data region as XML. On reading, each child element is first offered to
 * TryReadDataRegionElement. Only if that declines does ReadElement's switch handle list-specific
 * names, and any name left over returns false. Writing does nothing for a null list or one with no
 * Name. Otherwise it emits members in a fixed order, skipping most that are empty or equal to
 * defaults, and writes extended members such as NewPage, FixedHeight, GrowDirection and
 * ConsumeWhiteSpace through WriteDDElementString.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class ListSerializer : DataRegionSerializer<global::GrapeCity.ActiveReports.PageReportModel.List>
	{
		public ListSerializer(RdlSerializationContext manager) : base(manager, @"List")
		{
		}

		protected override void ReadProperties2(RdlXmlReader sourceReader, global::GrapeCity.ActiveReports.PageReportModel.List target)
		{
			ReadItemProperties<global::GrapeCity.ActiveReports.PageReportModel.List>(sourceReader, target, ReadElement, (obj, reader) =>
			{
				obj.Name = reader.GetAttribute(@"Name");
			});
		}

		private static bool ReadElement(global::GrapeCity.ActiveReports.PageReportModel.List item, RdlXmlReader reader, ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.List> serializer)
		{
			// Shared data-region elements are tried first, so a name handled there never reaches
			// the switch below.
			if(DataRegionSerializer<global::GrapeCity.ActiveReports.PageReportModel.List>.TryReadDataRegionElement(item, reader, serializer))return true;
			string elementName = reader.LocalName;
			switch (elementName)
			{
				case "Action":
				{
					item.Action = serializer.ReadSurrogate<global::GrapeCity.ActiveReports.PageReportModel.Action>(reader);
					break;
				}
				case "LayerName":
				{
					item.LayerName = reader.ReadString();
					break;
				}
				case "DataInstanceElementOutput":
				{
					item.DataInstanceElementOutput = ReaderExtensions.ReadEnum<global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput>(reader, item.DataInstanceElementOutput, false);
					break;
				}
				case "DataInstanceName":
				{
					item.DataInstanceName = reader.ReadString();
					break;
				}
				case "FixedHeight":
				{
					// FixedHeight and FixedWidth are validated against bounds 0 to 160 along with
					// their element name, so unlike Line's lengths they cannot be negative.
					item.FixedHeight = ValueValidator.ValidateLength(reader.ReadString(), @"FixedHeight", 0f, 160f);
					break;
				}
				case "FixedWidth":
				{
					item.FixedWidth = ValueValidator.ValidateLength(reader.ReadString(), @"FixedWidth", 0f, 160f);
					break;
				}
				// Both "Group" and "Grouping" load into the same Grouping property. The writer
				// always uses "Grouping".
				case "Group":
				case "Grouping":
				{
					item.Grouping = serializer.ReadSurrogate<global::GrapeCity.ActiveReports.PageReportModel.Grouping>(reader);
					break;
				}
				case "KeepTogether":
				{
					item.KeepTogether = ReaderExtensions.Read(reader, item.KeepTogether);
					break;
				}
				case "LinkToChild":
				{
					item.LinkToChild = reader.ReadString();
					break;
				}
				case "NewPage":
				{
					item.NewPage = ReaderExtensions.ReadEnum<global::GrapeCity.ActiveReports.PageReportModel.StartNewPage>(reader, item.NewPage, false);
					break;
				}
				case "OverflowName":
				{
					item.OverflowName = reader.ReadString();
					break;
				}
				case "PageBreakAtEnd":
				{
					item.PageBreakAtEnd = ReaderExtensions.Read(reader, item.PageBreakAtEnd);
					break;
				}
				case "PageBreakAtStart":
				{
					item.PageBreakAtStart = ReaderExtensions.Read(reader, item.PageBreakAtStart);
					break;
				}
				case "ReportItems":
				{
					// Read items are appended to the existing collection. A null result from
					// ReadSurrogateNamed is replaced with an empty sequence, so AddRange adds
					// nothing instead of receiving null.
					item.ReportItems.AddRange(serializer.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.ReportItemCollection>("ReportItems", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>());
					break;
				}
				case "RowsOrColumnsCount":
				{
					// RowsOrColumnsCount is read through ReadZIndex with bounds 1 and 1000. The
					// writer emits it only when it is above 1, so a count of 1 round-trips as an
					// absent element.
					item.RowsOrColumnsCount = ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.List>.ReadZIndex(reader, 1, 1000);
					break;
				}
				case "GrowDirection":
				{
					item.GrowDirection = ReaderExtensions.ReadEnum<global::GrapeCity.ActiveReports.PageReportModel.GrowDirection>(reader, item.GrowDirection, false);
					break;
				}
				case "Sorting":
				{
					item.Sorting.AddRange(serializer.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.SortByCollection>("Sorting", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.SortBy>());
					break;
				}
				case "ConsumeWhiteSpace":
				{
					item.ConsumeWhiteSpace = reader.ReadBool();
					break;
				}
				default:
				{
					return false;
				}
			}

			return true;
		}

		protected override void WriteProperties2(global::System.Xml.XmlWriter destination, global::GrapeCity.ActiveReports.PageReportModel.List source)
		{
			// A list with no Name produces no output at all, not even an empty element. Name is
			// expected to be non-null here, since its Length is read directly.
			if(source == null || source.Name.Length == 0) return;
			destination.WriteStartElement(@"List");
			destination.WriteAttributeString("Name", source.Name);; 
			WriteSurrogateNamed(source.Action, @"Action", destination);
			if(source.Custom.InnerXML.Length > 0)  WriteSurrogateNamed(source.Custom, @"Custom", destination);
			if (source.DataElementName.Length > 0 && source.DataElementName != source.Name)
			{
			destination.WriteElementString(@"DataElementName", source.DataElementName);
			}

			if (source.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
			{
			destination.WriteElementString(@"DataElementOutput", source.DataElementOutput.ToString());
			}

			// DataInstanceElementOutput is compared against the Output member directly rather than
			// against a Manager2 default.
			if (source.DataInstanceElementOutput != global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output)
			{
			destination.WriteElementString(@"DataInstanceElementOutput", source.DataInstanceElementOutput.ToString());
			}

			if (source.DataInstanceName.Length > 0)
			{
			destination.WriteElementString(@"DataInstanceName", source.DataInstanceName);
			}

			// WriteDataRegion sits between DataInstanceName and Filters, so moving this call
			// changes where the shared data-region children land in the output.
			WriteDataRegion(destination, source);
			if(source.Filters != null && source.Filters.Count > 0)  WriteSurrogateNamed(source.Filters, @"Filters", destination);
			// Grouping is written only when it has a non-empty Name and at least one group
			// expression. A grouping that lacks either is dropped on write.
			if(source.Grouping != null && source.Grouping.Name.Length > 0 && source.Grouping.GroupExpressions != null && source.Grouping.GroupExpressions.Count > 0)  WriteSurrogateNamed(source.Grouping, @"Grouping", destination);
			WriteReportItemAttributes(destination, source);
			if (source.KeepTogether != Manager2.Defaults.KeepTogetherDefault)
			{
			destination.WriteElementString(@"KeepTogether", global::System.Xml.XmlConvert.ToString(source.KeepTogether));
			}

			// Label is skipped when it is null or equal to ExpressionInfo.EmptyString. Otherwise
			// it is cast to string to form the element text.
			if (source.Label != null && source.Label != global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
			destination.WriteElementString(@"Label", (global::System.String)source.Label);
			}

			WriteValue<string>(destination, @"LinkToChild", source.LinkToChild, HasText);
			WriteValue<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(destination, @"NoRows", source.NoRows, IsNotNullOrEmptyExpression);
			WriteValue<global::System.Boolean>(destination, @"PageBreakAtEnd", source.PageBreakAtEnd, NotDefault<global::System.Boolean>(Manager2.Defaults.PageBreakAtEndDefault));
			WriteValue<global::System.Boolean>(destination, @"PageBreakAtStart", source.PageBreakAtStart, NotDefault<global::System.Boolean>(Manager2.Defaults.PageBreakAtStartDefault));
			// NewPage and GrowDirection are written only when they differ from their enum's
			// default, meaning the member whose value is zero.
			if (source.NewPage != default(global::GrapeCity.ActiveReports.PageReportModel.StartNewPage))
			{
				WriterExtensions.WriteDDElementString(destination, @"NewPage", source.NewPage.ToString(), Manager2);
			}

			if (source.NewSection != Manager2.Defaults.NewSectionDefault)
			{
				WriterExtensions.WriteDDElementString(destination, @"NewSection", global::System.Xml.XmlConvert.ToString(source.NewSection), Manager2);
			}

			if(!source.FixedHeight.IsUndefined)
			{
				if(source.FixedHeight.IsValid)
				{
					WriterExtensions.WriteDDElementString(destination, @"FixedHeight", (global::System.String)source.FixedHeight, Manager2);
				}
			}

			if(!source.FixedWidth.IsUndefined)
			{
				if(source.FixedWidth.IsValid)
				{
					WriterExtensions.WriteDDElementString(destination, @"FixedWidth", (global::System.String)source.FixedWidth, Manager2);
				}
			}

			if(!string.IsNullOrEmpty(source.OverflowName))
			{
				WriterExtensions.WriteDDElementString(destination, @"OverflowName", source.OverflowName, Manager2);
			}

			// Only counts above 1 are written, which matches the reader's lower bound of 1.
			if (source.RowsOrColumnsCount > 1)
			{
				WriterExtensions.WriteDDElementString(destination, @"RowsOrColumnsCount", source.RowsOrColumnsCount.ToString(), Manager2);
			}

			if (source.GrowDirection != default(global::GrapeCity.ActiveReports.PageReportModel.GrowDirection))
			{
				WriterExtensions.WriteDDElementString(destination, @"GrowDirection", source.GrowDirection.ToString(), Manager2);
			}

			if(source.ReportItems.Count > 0)  WriteSurrogateNamed(source.ReportItems, @"ReportItems", destination);
			// Sorting is written whenever the collection object exists, even when it has no
			// entries, whereas ReportItems needs Count above 0.
			if(source.Sorting != null)  WriteSurrogateNamed(source.Sorting, @"Sorting", destination);
			if(source.ToolTip != global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
			destination.WriteElementString(@"ToolTip", (global::System.String)source.ToolTip);
			}

			// ConsumeWhiteSpace appears only when true. It is written with bool.ToString, which
			// gives "True" rather than XmlConvert's "true".
			if(source.ConsumeWhiteSpace)
			{
				WriterExtensions.WriteDDElementString(destination, @"ConsumeWhiteSpace", source.ConsumeWhiteSpace.ToString(), Manager2);
			}

			destination.WriteEndElement();
		}
	}
}
