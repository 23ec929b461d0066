/*
 * Reads a Matrix report item from its XML element and writes it back out. ReadElement sends each
 * child element first to the shared report-item reader, then dispatches on the element's local
 * name. Nested lambdas and private helpers build rows, cells, columns, row and column groupings,
 * the corner, dynamic and static headers and subtotals. Every container that holds report items
 * accepts at most one item, and that item goes through ResetGeometry. WriteElement emits children
 * in a fixed order, mostly leaving out values equal to their defaults, and its helpers write
 * nothing for null or empty collections.
 */
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment
#pragma warning disable CS1572 // XML comment has a param tag, but there is no parameter by that name
#pragma warning disable CS1710 // Duplicate 'param' tag in XML comment
#pragma warning disable CS8019 // Unnecessary using directive.
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

#nullable disable
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rdl.Tools;
	using GrapeCity.Enterprise.Data.Expressions;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml;
	/// <summary>
	/// Serializer for Matrix; the base class is given "Matrix" as the element name this serializer
	/// handles.
	/// </summary>
	internal sealed class MatrixSerializer
		: ReportItemSerializerBase<Matrix>
	{
		public MatrixSerializer(
			ImportManager manager)
			: base(manager, "Matrix")
		{
		}
		/// <summary>
		/// Fills result from the Matrix element. ReadObject calls the first lambda once per child
		/// element; returning true marks the element as consumed and false leaves it unhandled by
		/// this callback. The second lambda copies the Name attribute onto the matrix.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Code Quality", "IDE0060:Remove Unused Parameter", Justification = "Generated code.")]
		protected override void ReadElement(
			RdlXmlReader reader,
			Matrix result)
		{
			// The lambdas are static and cannot capture this, so their third argument stands in
			// for the serializer; it is cast to MatrixSerializer wherever a private helper is
			// needed.
			this.ReadObject<Matrix>(
				reader,
				result,
				static (
					result,
					element,
					reader) =>
				{
					// Common report-item elements are tried first, so the Matrix-specific cases
					// below only see elements the shared reader did not claim.
					if (ReportItemSerializerBase<Matrix>.ReadReportItemElement(element, result, reader))
					{
						return true;
					}
					else
					{
						switch (element.LocalName)
						{
							case "NewSection":
								result.NewSection = ReaderExtensions.Read(element, result.NewSection);
								return true;
							case "FixedWidth":
								// FixedWidth is validated as a length between 0 and 160; the
								// element name is passed to the validator along with the raw
								// string.
								result.FixedWidth = DeserializationValidator.ValidateLength(element.ReadString(), "FixedWidth", 0, 160);
								return true;
							case "MatrixRows":
								// Each MatrixRow takes only Height and MatrixCells. AddRange
								// appends, so several MatrixRows elements add up in document order
								// instead of replacing each other.
								result.MatrixRows.AddRange(reader.ReadCollection<MatrixRow>(
									element,
									new MatrixRowCollection(),
									"MatrixRow",
									static (
										result,
										element,
										reader) =>
									{
										switch (element.LocalName)
										{
											case "Height":
												result.Height = ElementSerializer<Matrix>.ReadLength(element, 0, 160);
												return true;
											case "MatrixCells":
												result.MatrixCells.AddRange(reader.ReadCollection<MatrixCell>(element, new MatrixCellCollection(), "MatrixCell", static (
													result,
													element,
													reader) =>
												{
													// A cell reads only ReportItems. Because AddRange
													// accumulates, a second ReportItems element in the
													// same cell also pushes the count past one and
													// throws.
													if (element.LocalName == "ReportItems")
													{
														result.ReportItems.AddRange(reader.ReadChild<ReportItemCollection>("ReportItems", element) ?? Enumerable.Empty<ReportItem>());
														if (result.ReportItems.Count > 1)
															throw new ReportDefinitionException("The matrix MatrixCell contains multiple controls.  The matrix MatrixCell must contain only one control.");
														// The single item goes through ResetGeometry.
														// Corner, dynamic header, static header and subtotal
														// items get the same treatment.
														SerializerBase.ResetGeometry(result.ReportItems[0]);
														return true;
													}
													return false;
												}, null, false));
												return true;
											default:
												return false;
										}
									},
									null,
									false));
								return true;
							case "FixedHeight":
								result.FixedHeight = DeserializationValidator.ValidateLength(element.ReadString(), "FixedHeight", 0, 160);
								return true;
							case "DataSetName":
								result.DataSetName = element.ReadString();
								return true;
							case "LinkToChild":
								result.LinkToChild = element.ReadString();
								return true;
							case "OverflowName":
								result.OverflowName = element.ReadString();
								return true;
							case "KeepTogether":
								result.KeepTogether = ReaderExtensions.Read(element, result.KeepTogether);
								return true;
							case "RowGroupings":
								result.RowGroupings.AddRange(reader.ReadCollection<RowGrouping>(
									element,
									new RowGroupingCollection(),
									"RowGrouping",
									static (
										result,
										element,
										reader) =>
									{
										switch (element.LocalName)
										{
											case "FixedHeader":
												result.FixedHeader = ReaderExtensions.Read(element, result.FixedHeader);
												return true;
											case "DynamicRows":
												// ReadDynamicColumnsRows is shared with column
												// groupings; only the target property (DynamicRows
												// here, DynamicColumns there) differs.
												result.DynamicRows = ((MatrixSerializer)reader).ReadDynamicColumnsRows(element);
												return true;
											case "Width":
												result.Width = ElementSerializer<Matrix>.ReadLength(element, 0, 160);
												return true;
											case "StaticRows":
												// Passing "StaticRow" makes the helper read
												// StaticRow children of the StaticRows element.
												result.StaticRows.AddRange(((MatrixSerializer)reader).ReadStaticRowColumns(
													element,
													"StaticRow"));
												return true;
											default:
												return false;
										}
									},
									null,
									false));
								return true;
							case "Action":
								result.Action = reader.ReadChildByType<GrapeCity.ActiveReports.PageReportModel.Action>(element);
								return true;
							case "CellDataElementName":
								result.CellDataElementName = element.ReadString();
								return true;
							case "CellDataElementOutput":
								// CellDataElementOutput is read with the third ReadEnum argument
								// false, while LayoutDirection below passes true; the writer emits
								// LayoutDirection upper-cased.
								result.CellDataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(element, result.CellDataElementOutput, false);
								return true;
							case "Corner":
								result.Corner = ((MatrixSerializer)reader).ReadCorner(element);
								return true;
							case "PageName":
								// PageName keeps the raw text wrapped as an expression through
								// ExpressionInfo.FromString. The writer skips it again when it is
								// an empty expression.
								result.PageName = ExpressionInfo.FromString(element.ReadString());
								return true;
							case "Filters":
								// A null result from ReadChild becomes an empty sequence, so
								// AddRange never receives null and an empty Filters element adds
								// nothing.
								result.Filters.AddRange(reader.ReadChild<IList<Filter>>("Filters", element) ?? Enumerable.Empty<Filter>());
								return true;
							case "GroupsBeforeRowHeaders":
								// Only non-negative counts are accepted. The writer emits this
								// element only when the value is above 0, so 0 round-trips as
								// "absent".
								result.GroupsBeforeRowHeaders = ElementSerializer<Matrix>.ReadInt32(element, 0, int.MaxValue);
								return true;
							case "NoRows":
								result.NoRows = ElementSerializer<Matrix>.ReadExpression(element);
								return true;
							case "MatrixColumns":
								// A MatrixColumn carries only Width, read as a length in the same
								// 0 to 160 range used for row heights.
								result.MatrixColumns.AddRange(reader.ReadCollection<MatrixColumn>(
									element,
									new MatrixColumnCollection(),
									"MatrixColumn",
									static (
										result,
										element,
										reader) =>
									{
										if (element.LocalName == "Width")
										{
											result.Width = ElementSerializer<Matrix>.ReadLength(element, 0, 160);
											return true;
										}
										return false;
									},
									null,
									false));
								return true;
							case "ColumnGroupings":
								// Column groupings are read through a helper, while row groupings
								// are read inline above. Both share the dynamic and static header
								// readers.
								result.ColumnGroupings.AddRange(((MatrixSerializer)reader).ReadColumnGroupings(element));
								return true;
							case "PageBreakAtEnd":
								result.PageBreakAtEnd = ReaderExtensions.Read(element, result.PageBreakAtEnd);
								return true;
							case "PageBreakAtStart":
								result.PageBreakAtStart = ReaderExtensions.Read(element, result.PageBreakAtStart);
								return true;
							case "LayoutDirection":
								result.LayoutDirection = ReaderExtensions.ReadEnum<LayoutDirection>(element, result.LayoutDirection, true);
								return true;
							case "LayerName":
								result.LayerName = element.ReadString();
								return true;
							default:
								return false;
						}
					}
				},
				static (
					result,
					element) => result.Name = element.GetAttribute("Name"));
			return;
		}
		/// <summary>
		/// Reads ColumnGrouping children, each with Height, DynamicColumns, StaticColumns and
		/// FixedHeader. It mirrors the inline RowGroupings reader, with Height in place of Width.
		/// </summary>
		private ICollection<ColumnGrouping> ReadColumnGroupings(
			RdlXmlReader reader)
		{
			return ((ReportItemSerializerBase<Matrix>)this).ReadCollection<ColumnGrouping>(reader, new ColumnGroupingCollection(), "ColumnGrouping", static (
				result,
				element,
				reader) =>
			{
				switch (element.LocalName)
				{
					case "Height":
						result.Height = ElementSerializer<Matrix>.ReadLength(element, 0, 160);
						return true;
					case "DynamicColumns":
						result.DynamicColumns = ((MatrixSerializer)reader).ReadDynamicColumnsRows(element);
						return true;
					case "StaticColumns":
						result.StaticColumns.AddRange(((MatrixSerializer)reader).ReadStaticRowColumns(element, "StaticColumn"));
						return true;
					case "FixedHeader":
						result.FixedHeader = ReaderExtensions.Read(element, result.FixedHeader);
						return true;
					default:
						return false;
				}
			}, null, false);
		}
		/// <summary>
		/// Builds one dynamic header: grouping, sorting, subtotal, visibility and its single report
		/// item. Sorting entries are appended, and the other properties are overwritten when their
		/// element repeats.
		/// </summary>
		private DynamicColumnsRows ReadDynamicColumnsRows(
			RdlXmlReader reader)
		{
			return ((ReportItemSerializerBase<Matrix>)this).ReadObject<DynamicColumnsRows>(reader, new DynamicColumnsRows(), static (
				result,
				element,
				reader) =>
			{
				switch (element.LocalName)
				{
					case "Visibility":
						result.Visibility = reader.ReadChildByType<Visibility>(element);
						return true;
					case "Grouping":
						result.Grouping = reader.ReadChildByType<Grouping>(element);
						return true;
					// "Group" is accepted as another name for Grouping. If both appear, whichever
					// comes later in the document wins.
					case "Group":
						result.Grouping = reader.ReadChildByType<Grouping>(element);
						return true;
					case "Sorting":
						result.Sorting.AddRange(reader.ReadChild<SortByCollection>("Sorting", element) ?? Enumerable.Empty<SortBy>());
						return true;
					case "Subtotal":
						// The subtotal is read by ReadSubtotal, which is stricter than the other
						// containers and demands a TextBox.
						result.Subtotal = ((MatrixSerializer)reader).ReadSubtotal(element);
						return true;
					case "ReportItems":
						{
							result.ReportItems.AddRange(reader.ReadChild<ReportItemCollection>("ReportItems", element) ?? Enumerable.Empty<ReportItem>());
							if (result.ReportItems.Count > 1)
								throw new ReportDefinitionException("The matrix DynamicRow or DynamicColumn contains multiple controls.  The matrix DynamicRow and DynamicColum must contain only one control.");
							SerializerBase.ResetGeometry(result.ReportItems[0]);
							return true;
						}
					default:
						return false;
				}
			}, null);
		}
		/// <summary>
		/// Reads a StaticRows or StaticColumns element. name is the per-item element name
		/// ("StaticRow" or "StaticColumn"), and each item is built by ReadStaticRowColumn.
		/// </summary>
		private ICollection<StaticRowColumn> ReadStaticRowColumns(
			RdlXmlReader reader,
			string name)
		{
			return ((ReportItemSerializerBase<Matrix>)this).ReadItems<StaticRowColumn>(reader, new StaticRowColumnCollection(), name, this.ReadStaticRowColumn, false);
		}
		/// <summary>
		/// Item callback for static headers. It is an instance method rather than a static lambda,
		/// so it calls this.ReadChild directly instead of going through the reader argument.
		/// </summary>
		private bool ReadStaticRowColumnElement(
			StaticRowColumn result,
			RdlXmlReader element,
			ElementSerializer<Matrix> reader)
		{
			if (element.LocalName == "ReportItems")
			{
				result.ReportItems.AddRange(this.ReadChild<ReportItemCollection>("ReportItems", element) ?? Enumerable.Empty<ReportItem>());
				if (result.ReportItems.Count > 1)
					throw new ReportDefinitionException("The matrix StaticRow or StaticColumn contains multiple controls.  The matrix StaticRow or StaticColum must contain only one control.");
				SerializerBase.ResetGeometry(result.ReportItems[0]);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Reads the Corner element. Only ReportItems is recognised, and at most one item is
		/// allowed.
		/// </summary>
		private Corner ReadCorner(
			RdlXmlReader reader)
		{
			return ((ReportItemSerializerBase<Matrix>)this).ReadObject<Corner>(reader, new Corner(), static (
				result,
				element,
				reader) =>
			{
				if (element.LocalName == "ReportItems")
				{
					result.ReportItems.AddRange(reader.ReadChild<ReportItemCollection>("ReportItems", element) ?? Enumerable.Empty<ReportItem>());
					if (result.ReportItems.Count > 1)
						throw new ReportDefinitionException("The matrix Corner contains multiple controls.  The matrix Corner must contain only one control.");
					SerializerBase.ResetGeometry(result.ReportItems[0]);
					return true;
				}
				return false;
			}, null);
		}
		/// <summary>
		/// Reads a Subtotal. Its ReportItems must be one TextBox: for example, one Rectangle
		/// throws, two TextBoxes throw, and one TextBox is accepted. Style, Position and data
		/// element settings are read alongside.
		/// </summary>
		private Subtotal ReadSubtotal(
			RdlXmlReader reader)
		{
			return ((ReportItemSerializerBase<Matrix>)this).ReadObject<Subtotal>(reader, new Subtotal(), static (
				result,
				element,
				reader) =>
			{
				switch (element.LocalName)
				{
					case "ReportItems":
						{
							result.ReportItems.AddRange(reader.ReadChild<ReportItemCollection>("ReportItems", element) ?? Enumerable.Empty<ReportItem>());
							if (result.ReportItems.Count > 1 || result.ReportItems.Count == 1 && !(result.ReportItems[0] is TextBox))
								throw new ReportDefinitionException("The matrix Subtotal contains an invalid report item.  The matrix Subtotal must contain only one textbox.");
							SerializerBase.ResetGeometry(result.ReportItems[0]);
							return true;
						}
					case "Style":
						result.Style = reader.ReadChildByType<Style>(element);
						return true;
					case "Position":
						result.Position = ReaderExtensions.ReadEnum<SubtotalPosition>(element, result.Position, false);
						return true;
					case "DataElementName":
						result.DataElementName = element.ReadString();
						return true;
					case "DataElementOutput":
						result.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(element, result.DataElementOutput, false);
						return true;
					default:
						return false;
				}
			}, null);
		}
		/// <summary>
		/// Writes the Matrix element: the Name attribute, the shared report-item elements, then the
		/// Matrix children in a fixed order. Most optional values are left out when they equal a
		/// default, so reading the output back restores the same defaults.
		/// </summary>
		protected override void WriteElement(
			XmlWriter writer,
			Matrix instance)
		{
			writer.WriteStartElement("Matrix");
			writer.WriteAttributeString("Name", instance.Name);
			WriteReportItemElements(
				writer,
				instance);
			WriteChild(
				instance.Action,
				"Action",
				writer);
			// CellDataElementName is written only when it differs from
			// Matrix.CellDataElementNameDefault.
			ElementSerializer<Matrix>.WriteElementIf<string>(
				writer,
				"CellDataElementName",
				instance.CellDataElementName,
				new Predicate<string>[] { ElementSerializer<Matrix>.NotEqualTo<string>(Matrix.CellDataElementNameDefault) });
			ElementSerializer<Matrix>.WriteElementIf<DataElementOutput>(
				writer,
				"CellDataElementOutput",
				instance.CellDataElementOutput,
				new Predicate<DataElementOutput>[] { ElementSerializer<Matrix>.NotEqualTo<DataElementOutput>(DataElementOutput.Output) });
			this.WriteColumnGroupings(
				instance.ColumnGroupings,
				writer);
			this.WriteCorner(
				instance.Corner,
				writer);
			// Custom is written only when its inner XML is non-empty.
			if (instance.Custom.InnerXML.Length > 0)
				WriteChild(
					instance.Custom,
					"Custom",
					writer);
			// DataElementName is dropped when empty or equal to Name. For example, Name "m1" with
			// DataElementName "m1" writes nothing, while "m1Data" is written.
			if ((instance.DataElementName.Length > 0) && (instance.DataElementName != instance.Name))
				writer.WriteElementString(
					"DataElementName",
					instance.DataElementName.ToString());
			// These defaults come from Manager.Defaults, whereas CellDataElementOutput above
			// compares against the fixed value Output.
			if (instance.DataElementOutput != Manager.Defaults.DataElementOutputDefault)
				writer.WriteElementString(
					"DataElementOutput",
					instance.DataElementOutput.ToString());
			ElementSerializer<Matrix>.WriteElementIf<string>(
				writer,
				"DataSetName",
				instance.DataSetName,
				new Predicate<string>[] { ElementSerializer<Matrix>.IsNotNullOrEmpty });
			ElementSerializer<Matrix>.WriteElementIf<ExpressionInfo>(
				writer,
				"PageName",
				instance.PageName,
				new Predicate<ExpressionInfo>[] { ElementSerializer<Matrix>.IsNotEmptyExpression });
			if ((instance.Filters != null) && (instance.Filters.Count > 0))
				WriteChild(
					instance.Filters,
					"Filters",
					writer);
			if (instance.GroupsBeforeRowHeaders > 0)
				writer.WriteElementString("GroupsBeforeRowHeaders", XmlConvert.ToString(instance.GroupsBeforeRowHeaders));
			if (instance.KeepTogether != Manager.Defaults.KeepTogetherDefault)
				writer.WriteElementString("KeepTogether", XmlConvert.ToString(instance.KeepTogether));
			// Label is skipped when it is null or equals ExpressionInfo.EmptyString.
			if ((instance.Label != (ExpressionInfo)null) && (instance.Label != ExpressionInfo.EmptyString))
				writer.WriteElementString("Label", (string)instance.Label);
			// LayoutDirection is written only when it is not LTR, upper-cased with the invariant
			// culture so the text does not depend on the current culture.
			if (instance.LayoutDirection != LayoutDirection.LTR)
				writer.WriteElementString("LayoutDirection", instance.LayoutDirection.ToString().ToUpper(CultureInfo.InvariantCulture));
			ElementSerializer<Matrix>.WriteElementIf<string>(
				writer,
				"LinkToChild",
				instance.LinkToChild,
				new Predicate<string>[] { ElementSerializer<Matrix>.IsNotNullOrEmpty });
			this.WriteMatrixColumns(
				instance.MatrixColumns,
				writer);
			this.WriteMatrixRows(
				instance.MatrixRows,
				writer);
			ElementSerializer<Matrix>.WriteElementIf<ExpressionInfo>(
				writer,
				"NoRows",
				instance.NoRows,
				new Predicate<ExpressionInfo>[] { ElementSerializer<Matrix>.IsNotEmptyExpression });
			ElementSerializer<Matrix>.WriteElementIf<bool>(
				writer,
				"PageBreakAtEnd",
				instance.PageBreakAtEnd,
				new Predicate<bool>[] { ElementSerializer<Matrix>.NotEqualTo<bool>(Manager.Defaults.PageBreakAtEndDefault) });
			ElementSerializer<Matrix>.WriteElementIf<bool>(
				writer,
				"PageBreakAtStart",
				instance.PageBreakAtStart,
				new Predicate<bool>[] { ElementSerializer<Matrix>.NotEqualTo<bool>(Manager.Defaults.PageBreakAtStartDefault) });
			// NewSection, FixedHeight, FixedWidth and OverflowName go through
			// WriterExtensions.WriteDDElementString with the manager rather than plain
			// WriteElementString.
			if (instance.NewSection != Manager.Defaults.NewSectionDefault)
				WriterExtensions.WriteDDElementString(
					writer,
					"NewSection",
					XmlConvert.ToString(instance.NewSection),
					Manager);
			// A FixedHeight is written only when it is both defined and valid; a defined but
			// invalid length produces no element.
			if (!instance.FixedHeight.IsUndefined)
				if (instance.FixedHeight.IsValid)
					WriterExtensions.WriteDDElementString(
						writer,
						"FixedHeight",
						(string)instance.FixedHeight,
						Manager);
			if (!instance.FixedWidth.IsUndefined)
				if (instance.FixedWidth.IsValid)
					WriterExtensions.WriteDDElementString(
						writer,
						"FixedWidth",
						(string)instance.FixedWidth,
						Manager);
			if (!string.IsNullOrEmpty(instance.OverflowName))
				WriterExtensions.WriteDDElementString(
					writer,
					"OverflowName",
					instance.OverflowName,
					Manager);
			this.WriteRowGroupings(
				instance.RowGroupings,
				writer);
			ElementSerializer<Matrix>.WriteElementIf<ExpressionInfo>(
				writer,
				"ToolTip",
				instance.ToolTip,
				new Predicate<ExpressionInfo>[] { ElementSerializer<Matrix>.IsNotEmptyExpression });
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes Corner only when it exists and holds at least one report item.
		/// </summary>
		private void WriteCorner(
			Corner instance,
			XmlWriter writer)
		{
			if ((instance == null) || (instance.ReportItems.Count == 0))
				return;
			writer.WriteStartElement("Corner");
			WriteChild(
				instance.ReportItems,
				"ReportItems",
				writer);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes each ColumnGrouping. FixedHeader appears only when it is not the manager default,
		/// and Height is always written. Dynamic and static column headers are emitted only when
		/// they have content.
		/// </summary>
		private void WriteColumnGroupings(
			ColumnGroupingCollection instance,
			XmlWriter writer)
		{
			if ((instance == null) || (instance.Count == 0))
				return;
			writer.WriteStartElement("ColumnGroupings");
			foreach (var item in instance)
			{
				writer.WriteStartElement("ColumnGrouping");
				if (item.FixedHeader != Manager.Defaults.FixedHeaderDefault)
					writer.WriteElementString("FixedHeader", XmlConvert.ToString(item.FixedHeader));
				this.WriteDynamicColumnsRows(
					item.DynamicColumns,
					writer,
					"DynamicColumns");
				writer.WriteElementString("Height", (string)item.Height);
				this.WriteStaticRowColumns(
					item.StaticColumns,
					writer,
					"StaticColumns");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes a dynamic header under the element name given. If it has no report items, nothing
		/// is written, even when a Grouping or Sorting is set.
		/// </summary>
		private void WriteDynamicColumnsRows(
			DynamicColumnsRows instance,
			XmlWriter writer,
			string name)
		{
			if ((instance == null) || ((instance.ReportItems == null) || (instance.ReportItems.Count == 0)))
				return;
			writer.WriteStartElement(name);
			WriteChild(
				instance.Grouping,
				"Grouping",
				writer);
			WriteChild(
				instance.Sorting,
				"Sorting",
				writer);
			this.WriteSubtotal(
				instance.Subtotal,
				writer);
			WriteChild(
				instance.ReportItems,
				"ReportItems",
				writer);
			// Visibility is always emitted; a null value is replaced by a new Visibility.
			WriteChild(
				instance.Visibility ?? new Visibility(),
				"Visibility",
				writer);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes the static header container. Items are named "StaticRow" when name is
		/// "StaticRows" and "StaticColumn" for any other name.
		/// </summary>
		private void WriteStaticRowColumns(
			StaticRowColumnCollection instance,
			XmlWriter writer,
			string name)
		{
			if ((instance == null) || (instance.Count == 0))
				return;
			writer.WriteStartElement(name);
			foreach (var item in instance)
			{
				writer.WriteStartElement((name == "StaticRows") ? "StaticRow" : "StaticColumn");
				WriteChild(
					item.ReportItems,
					"ReportItems",
					writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes a Subtotal only when it holds report items. Position After, DataElementName
		/// "Total" and DataElementOutput NoOutput are treated as defaults and left out.
		/// </summary>
		private void WriteSubtotal(
			Subtotal instance,
			XmlWriter writer)
		{
			if ((instance == null) || ((instance.ReportItems == null) || (instance.ReportItems.Count == 0)))
				return;
			writer.WriteStartElement("Subtotal");
			ElementSerializer<Matrix>.WriteElementIf<SubtotalPosition>(
				writer,
				"Position",
				instance.Position,
				new Predicate<SubtotalPosition>[] { ElementSerializer<Matrix>.NotEqualTo<SubtotalPosition>(SubtotalPosition.After) });
			ElementSerializer<Matrix>.WriteElementIf<string>(
				writer,
				"DataElementName",
				instance.DataElementName,
				new Predicate<string>[] { ElementSerializer<Matrix>.NotEqualTo<string>("Total") });
			ElementSerializer<Matrix>.WriteElementIf<DataElementOutput>(
				writer,
				"DataElementOutput",
				instance.DataElementOutput,
				new Predicate<DataElementOutput>[] { ElementSerializer<Matrix>.NotEqualTo<DataElementOutput>(DataElementOutput.NoOutput) });
			WriteChild(
				instance.Style,
				"Style",
				writer);
			WriteChild(
				instance.ReportItems,
				"ReportItems",
				writer);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes every MatrixColumn with its Width, converted through the length's string cast.
		/// </summary>
		private void WriteMatrixColumns(
			MatrixColumnCollection instance,
			XmlWriter writer)
		{
			if ((instance == null) || (instance.Count == 0))
				return;
			writer.WriteStartElement("MatrixColumns");
			foreach (var item in instance)
			{
				writer.WriteStartElement("MatrixColumn");
				writer.WriteElementString("Width", (string)item.Width);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes every MatrixRow with its Height, followed by its cells.
		/// </summary>
		private void WriteMatrixRows(
			MatrixRowCollection instance,
			XmlWriter writer)
		{
			if ((instance == null) || (instance.Count == 0))
				return;
			writer.WriteStartElement("MatrixRows");
			foreach (var item in instance)
			{
				writer.WriteStartElement("MatrixRow");
				writer.WriteElementString("Height", (string)item.Height);
				this.WriteMatrixCells(
					item.MatrixCells,
					writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes MatrixCells for one row.
		/// </summary>
		private void WriteMatrixCells(
			MatrixCellCollection instance,
			XmlWriter writer)
		{
			if ((instance == null) || (instance.Count == 0))
				return;
			// When every cell is empty, the whole MatrixCells element is left out.
			if (instance.Cast<MatrixCell>().All(c => (c.ReportItems == null) || (c.ReportItems.Count == 0)))
				return;
			writer.WriteStartElement("MatrixCells");
			// Otherwise every cell is written, and empty ones become bare MatrixCell elements, so
			// positions are kept. For example, cells [empty, TextBox] give two MatrixCell
			// elements, the first empty.
			foreach (var item in instance)
			{
				writer.WriteStartElement("MatrixCell");
				if ((item.ReportItems != null) && (item.ReportItems.Count > 0))
					WriteChild(
						item.ReportItems,
						"ReportItems",
						writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes RowGroupings the same way as column groupings, with Width in place of Height and
		/// StaticRows/DynamicRows as the child names.
		/// </summary>
		private void WriteRowGroupings(
			RowGroupingCollection instance,
			XmlWriter writer)
		{
			if ((instance == null) || (instance.Count == 0))
				return;
			writer.WriteStartElement("RowGroupings");
			foreach (var item in instance)
			{
				writer.WriteStartElement("RowGrouping");
				if (item.FixedHeader != Manager.Defaults.FixedHeaderDefault)
					writer.WriteElementString("FixedHeader", XmlConvert.ToString(item.FixedHeader));
				this.WriteDynamicColumnsRows(
					item.DynamicRows,
					writer,
					"DynamicRows");
				writer.WriteElementString("Width", (string)item.Width);
				this.WriteStaticRowColumns(
					item.StaticRows,
					writer,
					"StaticRows");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Reads one static header item with ReadStaticRowColumnElement as its per-element
		/// callback. ReadItems calls it once for each StaticRow or StaticColumn element.
		/// </summary>
		private StaticRowColumn ReadStaticRowColumn(
			RdlXmlReader reader,
			ElementSerializer<Matrix> context)
		{
			return context.ReadObject<StaticRowColumn>(
				reader,
				new StaticRowColumn(),
				this.ReadStaticRowColumnElement,
				null);
		}
	}
}
