/*
 * Converts a Matrix report item between its RDL XML form and the page report model, in both
 * directions. Reading starts in ReadProperties2, which hands ReadMatrixElement to the base
 * ReadItemProperties; that callback and its nested callbacks each switch on the current element's
 * local name. Static callbacks reach the private instance readers by casting the serializer
 * argument back to MatrixSerializer. Each report-item container that is read (corner, cell,
 * dynamic or static section, subtotal) is limited to one item and has that item's geometry reset.
 * WriteProperties2 emits a single Matrix element through Write helpers that mirror the read
 * structure, leaving out values equal to their defaults and empty collections.
 */
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Declares no fields. Read and write state lives in the base class, and the defaults used for
    /// writing come from Manager2.Defaults.
    /// </summary>
    internal sealed class MatrixSerializer : GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportItemSerializerBase<global::GrapeCity.ActiveReports.PageReportModel.Matrix>
    {
        /// <summary>
        /// Passes the context and the name "Matrix" to the base. WriteProperties2 also writes
        /// "Matrix" as its start element.
        /// </summary>
        public MatrixSerializer(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlSerializationContext manager)
            : base(manager, "Matrix")
        {
        }
        /// <summary>
        /// Passes ReadMatrixElement as the per-element callback. The lambda copies the "Name"
        /// attribute onto the matrix, which is the same attribute WriteProperties2 writes first.
        /// </summary>
        protected override void ReadProperties2(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader xtr, global::GrapeCity.ActiveReports.PageReportModel.Matrix owner)
        {
            this.ReadItemProperties(xtr, owner, ReadMatrixElement, (matrix, reader) => matrix.Name = reader.GetAttribute("Name"));
        }
        /// <summary>
        /// Consumes one child element of Matrix. It returns true when the local name is handled and
        /// false for any other name. Nested parts are delegated to their own callbacks, so the
        /// order of sibling elements in the XML does not matter to this switch.
        /// </summary>
        private static bool ReadMatrixElement(global::GrapeCity.ActiveReports.PageReportModel.Matrix matrix, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            // Report-item elements shared with other item types are tried first, so a name handled
            // there never reaches the Matrix-specific cases below.
            if (ReadReportItemAttribute(reader, matrix, serializer))
            {
                return true;
            }
            switch (reader.LocalName)
            {
                case "KeepTogether":
                    // The current KeepTogether value is passed along with the reader. The same
                    // pattern is used for NewSection and the two PageBreak flags.
                    matrix.KeepTogether = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.Read(reader, matrix.KeepTogether);
                    return true;
                case "DataSetName":
                    matrix.DataSetName = reader.ReadString();
                    return true;
                case "Filters":
                    // ReadSurrogateNamed may yield null, and the ?? swaps in an empty sequence so
                    // AddRange always receives something to enumerate. Because AddRange appends, a
                    // second Filters element adds its filters to those already read.
                    matrix.Filters.AddRange(serializer.ReadSurrogateNamed<global::System.Collections.Generic.IList<global::GrapeCity.ActiveReports.PageReportModel.Filter>>("Filters", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.Filter>());
                    return true;
                case "PageName":
                    matrix.PageName = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(reader.ReadString());
                    return true;
                case "GroupsBeforeRowHeaders":
                    // Bounded from 0 to int.MaxValue. The writer omits the element when the value
                    // is 0, so a missing element and an explicit 0 round-trip the same way; a
                    // value of 3 is written as "3" and read back as 3.
                    matrix.GroupsBeforeRowHeaders = ReadZIndex(reader, 0, int.MaxValue);
                    return true;
                case "NoRows":
                    matrix.NoRows = ReadExpression(reader);
                    return true;
                case "LinkToChild":
                    matrix.LinkToChild = reader.ReadString();
                    return true;
                case "Corner":
                    // This static callback can only reach the private ReadCorner by casting. The
                    // cast requires that the serializer argument is a MatrixSerializer, otherwise
                    // it throws InvalidCastException. The same cast appears for column groupings,
                    // dynamic sections, static sections and subtotals.
                    matrix.Corner = ((GrapeCity.ActiveReports.Core.Rdl.Serialization.MatrixSerializer)(serializer)).ReadCorner(reader);
                    return true;
                case "ColumnGroupings":
                    matrix.ColumnGroupings.AddRange(((GrapeCity.ActiveReports.Core.Rdl.Serialization.MatrixSerializer)(serializer)).ReadColumnGroupings(reader));
                    return true;
                case "MatrixColumns":
                    // Each MatrixColumn child is read into a fresh MatrixColumnCollection using
                    // ReadMatrixColumnElement, then appended to the matrix. MatrixRows and
                    // RowGroupings below follow the same pattern with their own item names and
                    // callbacks.
                    matrix.MatrixColumns.AddRange(serializer.ReadNewItemCollection(reader, new GrapeCity.ActiveReports.PageReportModel.MatrixColumnCollection(), "MatrixColumn", ReadMatrixColumnElement, null, false));
                    return true;
                case "MatrixRows":
                    matrix.MatrixRows.AddRange(serializer.ReadNewItemCollection(reader, new GrapeCity.ActiveReports.PageReportModel.MatrixRowCollection(), "MatrixRow", ReadMatrixRowElement, null, false));
                    return true;
                case "RowGroupings":
                    matrix.RowGroupings.AddRange(serializer.ReadNewItemCollection(reader, new GrapeCity.ActiveReports.PageReportModel.RowGroupingCollection(), "RowGrouping", ReadRowGroupingElement, null, false));
                    return true;
                case "LayoutDirection":
                    // The last argument to ReadEnum is true here, while CellDataElementOutput and
                    // the Subtotal enums pass false. The writer emits this value upper-cased.
                    matrix.LayoutDirection = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.ReadEnum<global::GrapeCity.ActiveReports.PageReportModel.LayoutDirection>(reader, matrix.LayoutDirection, true);
                    return true;
                case "FixedWidth":
                    // The text is checked by ValueValidator.ValidateLength with bounds 0 and 160.
                    // Those are the same bounds the Height and Width readers in this file pass to
                    // ReadLength.
                    matrix.FixedWidth = GrapeCity.ActiveReports.Core.Rdl.Serialization.ValueValidator.ValidateLength(reader.ReadString(), "FixedWidth", 0f, 160f);
                    return true;
                case "FixedHeight":
                    matrix.FixedHeight = GrapeCity.ActiveReports.Core.Rdl.Serialization.ValueValidator.ValidateLength(reader.ReadString(), "FixedHeight", 0f, 160f);
                    return true;
                case "LayerName":
                    matrix.LayerName = reader.ReadString();
                    return true;
                case "CellDataElementOutput":
                    matrix.CellDataElementOutput = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.ReadEnum<global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput>(reader, matrix.CellDataElementOutput, false);
                    return true;
                case "CellDataElementName":
                    matrix.CellDataElementName = reader.ReadString();
                    return true;
                case "NewSection":
                    matrix.NewSection = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.Read(reader, matrix.NewSection);
                    return true;
                case "OverflowName":
                    matrix.OverflowName = reader.ReadString();
                    return true;
                case "PageBreakAtStart":
                    matrix.PageBreakAtStart = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.Read(reader, matrix.PageBreakAtStart);
                    return true;
                case "PageBreakAtEnd":
                    matrix.PageBreakAtEnd = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.Read(reader, matrix.PageBreakAtEnd);
                    return true;
                case "Action":
                    matrix.Action = serializer.ReadSurrogate<global::GrapeCity.ActiveReports.PageReportModel.Action>(reader);
                    return true;
            }
            // Returning false reports that the name is not a Matrix element handled here.
            return false;
        }
        /// <summary>
        /// Instance method, so the static column-grouping callback can reach it only through the
        /// cast in ReadMatrixElement. Each ColumnGrouping child gets a new item that is filled by
        /// ReadColumnGroupingElement.
        /// </summary>
        private global::System.Collections.Generic.ICollection<global::GrapeCity.ActiveReports.PageReportModel.ColumnGrouping> ReadColumnGroupings(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader)
        {
            return this.ReadNewItemCollection(reader, new GrapeCity.ActiveReports.PageReportModel.ColumnGroupingCollection(), "ColumnGrouping", ReadColumnGroupingElement, null, false);
        }
        /// <summary>
        /// A column grouping holds a FixedHeader flag, a Height, one dynamic section and a list of
        /// static columns. RowGrouping mirrors it, with Width in place of Height.
        /// </summary>
        private static bool ReadColumnGroupingElement(global::GrapeCity.ActiveReports.PageReportModel.ColumnGrouping grouping, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "FixedHeader":
                    grouping.FixedHeader = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.Read(reader, grouping.FixedHeader);
                    return true;
                case "Height":
                    // Same 0 to 160 bounds as every other length read in this file.
                    grouping.Height = ReadLength(reader, 0, 160);
                    return true;
                case "DynamicColumns":
                    grouping.DynamicColumns = ((GrapeCity.ActiveReports.Core.Rdl.Serialization.MatrixSerializer)(serializer)).ReadDynamicColumnsRows(reader);
                    return true;
                case "StaticColumns":
                    // The item name "StaticColumn" is passed in, so the same static reader serves
                    // rows and columns.
                    grouping.StaticColumns.AddRange(((GrapeCity.ActiveReports.Core.Rdl.Serialization.MatrixSerializer)(serializer)).ReadStaticRowColumns(reader, "StaticColumn"));
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Builds a new DynamicColumnsRows and fills it through ReadDynamicColumnsRowsElement. This
        /// is shared by DynamicColumns and DynamicRows, so both kinds of section accept the same
        /// child elements.
        /// </summary>
        private global::GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows ReadDynamicColumnsRows(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader)
        {
            return this.ReadItemProperties(reader, new GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows(), ReadDynamicColumnsRowsElement, null);
        }
        private static bool ReadDynamicColumnsRowsElement(global::GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows dynamicItems, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                // Both "Group" and "Grouping" fill the same property. The writer always emits
                // "Grouping", so input named "Group" comes back under the other name after a round
                // trip.
                case "Group":
                case "Grouping":
                    dynamicItems.Grouping = serializer.ReadSurrogate<global::GrapeCity.ActiveReports.PageReportModel.Grouping>(reader);
                    return true;
                case "Sorting":
                    // A null result is replaced with an empty sequence, and the sorts are appended
                    // to any already present.
                    dynamicItems.Sorting.AddRange(serializer.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.SortByCollection>("Sorting", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.SortBy>());
                    return true;
                case "Subtotal":
                    dynamicItems.Subtotal = ((GrapeCity.ActiveReports.Core.Rdl.Serialization.MatrixSerializer)(serializer)).ReadSubtotal(reader);
                    return true;
                case "ReportItems":
                    dynamicItems.ReportItems.AddRange(serializer.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.ReportItemCollection>("ReportItems", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>());
                    // The section may hold at most one report item. Two or more items raise
                    // ReportDefinitionException after they have already been appended.
                    if (dynamicItems.ReportItems.Count > 1)
                    {
                        throw new global::GrapeCity.ActiveReports.PageReportModel.ReportDefinitionException("The matrix DynamicRow or DynamicColumn contains multiple controls.  The matrix DynamicRow and DynamicColum must contain only one control.");
                    }

                    // The single item's geometry is reset through ObjectSerializer. The same step
                    // follows every other one-item container in this file.
                    GrapeCity.ActiveReports.Core.Rdl.Serialization.ObjectSerializer.ResetGeometry(dynamicItems.ReportItems[0]);
                    return true;
                case "Visibility":
                    dynamicItems.Visibility = serializer.ReadSurrogate<global::GrapeCity.ActiveReports.PageReportModel.Visibility>(reader);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike the other collections, this uses ReadCollectionItems with ReadStaticRowColumn as
        /// an item factory. The caller's elementName ("StaticRow" or "StaticColumn") picks which
        /// children are read.
        /// </summary>
        private global::System.Collections.Generic.ICollection<global::GrapeCity.ActiveReports.PageReportModel.StaticRowColumn> ReadStaticRowColumns(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, string elementName)
        {
            return this.ReadCollectionItems(reader, new GrapeCity.ActiveReports.PageReportModel.StaticRowColumnCollection(), elementName, this.ReadStaticRowColumn, false);
        }
        /// <summary>
        /// Instance method because ReadStaticRowColumn passes it as
        /// this.ReadStaticRowColumnElement. It reads surrogates through this rather than through
        /// the serializer argument. The only child it accepts is ReportItems, limited to one item.
        /// </summary>
        private bool ReadStaticRowColumnElement(global::GrapeCity.ActiveReports.PageReportModel.StaticRowColumn staticItem, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "ReportItems":
                    staticItem.ReportItems.AddRange(this.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.ReportItemCollection>("ReportItems", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>());
                    if (staticItem.ReportItems.Count > 1)
                    {
                        throw new global::GrapeCity.ActiveReports.PageReportModel.ReportDefinitionException("The matrix StaticRow or StaticColumn contains multiple controls.  The matrix StaticRow or StaticColum must contain only one control.");
                    }

                    GrapeCity.ActiveReports.Core.Rdl.Serialization.ObjectSerializer.ResetGeometry(staticItem.ReportItems[0]);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Creates a new Corner and fills it from ReadCornerElement. The Corner replaces any
        /// previous value instead of merging with it.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.Corner ReadCorner(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader)
        {
            return this.ReadItemProperties(reader, new GrapeCity.ActiveReports.PageReportModel.Corner(), ReadCornerElement, null);
        }
        /// <summary>
        /// ReportItems is the only child element accepted, and it is held to one item in the same
        /// way as cells and static sections.
        /// </summary>
        private static bool ReadCornerElement(global::GrapeCity.ActiveReports.PageReportModel.Corner corner, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "ReportItems":
                    corner.ReportItems.AddRange(serializer.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.ReportItemCollection>("ReportItems", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>());
                    if (corner.ReportItems.Count > 1)
                    {
                        throw new global::GrapeCity.ActiveReports.PageReportModel.ReportDefinitionException("The matrix Corner contains multiple controls.  The matrix Corner must contain only one control.");
                    }

                    GrapeCity.ActiveReports.Core.Rdl.Serialization.ObjectSerializer.ResetGeometry(corner.ReportItems[0]);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A matrix column carries only a Width. Any other child name returns false.
        /// </summary>
        private static bool ReadMatrixColumnElement(global::GrapeCity.ActiveReports.PageReportModel.MatrixColumn column, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "Width":
                    column.Width = ReadLength(reader, 0, 160);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A row has a Height and its cells. The cells are nested inside the row, so the row and
        /// cell counts together define the body grid.
        /// </summary>
        private static bool ReadMatrixRowElement(global::GrapeCity.ActiveReports.PageReportModel.MatrixRow row, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "Height":
                    row.Height = ReadLength(reader, 0, 160);
                    return true;
                case "MatrixCells":
                    // Each MatrixCell child is read through ReadMatrixCellElement into a new
                    // MatrixCellCollection and appended to this row.
                    row.MatrixCells.AddRange(serializer.ReadNewItemCollection(reader, new GrapeCity.ActiveReports.PageReportModel.MatrixCellCollection(), "MatrixCell", ReadMatrixCellElement, null, false));
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A cell holds at most one report item, and that item's geometry is reset after it is
        /// read.
        /// </summary>
        private static bool ReadMatrixCellElement(global::GrapeCity.ActiveReports.PageReportModel.MatrixCell cell, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "ReportItems":
                    cell.ReportItems.AddRange(serializer.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.ReportItemCollection>("ReportItems", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>());
                    if (cell.ReportItems.Count > 1)
                    {
                        throw new global::GrapeCity.ActiveReports.PageReportModel.ReportDefinitionException("The matrix MatrixCell contains multiple controls.  The matrix MatrixCell must contain only one control.");
                    }

                    GrapeCity.ActiveReports.Core.Rdl.Serialization.ObjectSerializer.ResetGeometry(cell.ReportItems[0]);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Mirrors ReadColumnGroupingElement, with Width in place of Height, DynamicRows in place
        /// of DynamicColumns and "StaticRow" as the static item name.
        /// </summary>
        private static bool ReadRowGroupingElement(global::GrapeCity.ActiveReports.PageReportModel.RowGrouping grouping, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "FixedHeader":
                    grouping.FixedHeader = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.Read(reader, grouping.FixedHeader);
                    return true;
                case "Width":
                    grouping.Width = ReadLength(reader, 0, 160);
                    return true;
                case "DynamicRows":
                    grouping.DynamicRows = ((GrapeCity.ActiveReports.Core.Rdl.Serialization.MatrixSerializer)(serializer)).ReadDynamicColumnsRows(reader);
                    return true;
                case "StaticRows":
                    grouping.StaticRows.AddRange(((GrapeCity.ActiveReports.Core.Rdl.Serialization.MatrixSerializer)(serializer)).ReadStaticRowColumns(reader, "StaticRow"));
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Creates a new Subtotal and fills it from ReadSubtotalElement. It is reached only from a
        /// dynamic section through the cast in ReadDynamicColumnsRowsElement.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.Subtotal ReadSubtotal(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader)
        {
            return this.ReadItemProperties(reader, new GrapeCity.ActiveReports.PageReportModel.Subtotal(), ReadSubtotalElement, null);
        }
        private static bool ReadSubtotalElement(global::GrapeCity.ActiveReports.PageReportModel.Subtotal subtotal, GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            switch (reader.LocalName)
            {
                case "Position":
                    // The Position enum is read with false as the last ReadEnum argument, the same
                    // as DataElementOutput below.
                    subtotal.Position = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.ReadEnum<global::GrapeCity.ActiveReports.PageReportModel.SubtotalPosition>(reader, subtotal.Position, false);
                    return true;
                case "DataElementName":
                    subtotal.DataElementName = reader.ReadString();
                    return true;
                case "DataElementOutput":
                    subtotal.DataElementOutput = GrapeCity.ActiveReports.Core.Rdl.Serialization.ReaderExtensions.ReadEnum<global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput>(reader, subtotal.DataElementOutput, false);
                    return true;
                case "Style":
                    subtotal.Style = serializer.ReadSurrogate<global::GrapeCity.ActiveReports.PageReportModel.Style>(reader);
                    return true;
                case "ReportItems":
                    subtotal.ReportItems.AddRange(serializer.ReadSurrogateNamed<global::GrapeCity.ActiveReports.PageReportModel.ReportItemCollection>("ReportItems", reader) ?? global::System.Linq.Enumerable.Empty<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>());
                    // Stricter than the other containers: the single item must also be a TextBox.
                    // For example, one Image throws, two TextBoxes throw, and one TextBox passes.
                    if (subtotal.ReportItems.Count > 1 || subtotal.ReportItems.Count == 1 && !(subtotal.ReportItems[0] is global::GrapeCity.ActiveReports.PageReportModel.TextBox))
                    {
                        throw new global::GrapeCity.ActiveReports.PageReportModel.ReportDefinitionException("The matrix Subtotal contains an invalid report item.  The matrix Subtotal must contain only one textbox.");
                    }

                    GrapeCity.ActiveReports.Core.Rdl.Serialization.ObjectSerializer.ResetGeometry(subtotal.ReportItems[0]);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Writes one Matrix element holding the Name attribute and the shared report-item
        /// attributes, then the Matrix-specific children. Most optional values are written only
        /// when they differ from a default or when they are non-empty.
        /// </summary>
        protected override void WriteProperties2(global::System.Xml.XmlWriter writer, global::GrapeCity.ActiveReports.PageReportModel.Matrix matrix)
        {
            writer.WriteStartElement("Matrix");
            writer.WriteAttributeString("Name", matrix.Name);
            this.WriteReportItemAttributes(writer, matrix);
            this.WriteSurrogateNamed(matrix.Action, "Action", writer);
            // The NotDefault predicate leaves the element out when the value equals
            // Matrix.CellDataElementNameDefault.
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "CellDataElementName", matrix.CellDataElementName, new global::System.Predicate<string>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.NotDefault(GrapeCity.ActiveReports.PageReportModel.Matrix.CellDataElementNameDefault)
        });
            // Output is the omitted default for the matrix cells. WriteSubtotal instead omits
            // NoOutput for its own DataElementOutput.
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "CellDataElementOutput", matrix.CellDataElementOutput, new global::System.Predicate<global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.NotDefault(global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output)
        });
            this.WriteColumnGroupings(matrix.ColumnGroupings, writer);
            this.WriteCorner(matrix.Corner, writer);
            // Custom is written only when its InnerXML has content, so an empty custom block
            // leaves no element.
            if (matrix.Custom.InnerXML.Length > 0)
            {
                this.WriteSurrogateNamed(matrix.Custom, "Custom", writer);
            }

            // Omitted when empty or when equal to Name. For example, with Name "m1", a
            // DataElementName of "m1" writes nothing, while "Sales" writes an element.
            if (matrix.DataElementName.Length > 0 && matrix.DataElementName != matrix.Name)
            {
                writer.WriteElementString("DataElementName", matrix.DataElementName);
            }

            // The default here comes from Manager2.Defaults rather than a constant, so the same
            // matrix can produce different output under different contexts.
            if (matrix.DataElementOutput != this.Manager2.Defaults.DataElementOutputDefault)
            {
                writer.WriteElementString("DataElementOutput", matrix.DataElementOutput.ToString());
            }

            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "DataSetName", matrix.DataSetName, new global::System.Predicate<string>[] {
         GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.HasText
        });
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "PageName", matrix.PageName, new global::System.Predicate<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.IsNotNullOrEmptyExpression
        });
            // A null or empty filter list writes nothing.
            if (matrix.Filters != null && matrix.Filters.Count > 0)
            {
                this.WriteSurrogateNamed(matrix.Filters, "Filters", writer);
            }

            // Only positive values are written. Zero is the omitted default, which matches the
            // lower bound used when reading.
            if (matrix.GroupsBeforeRowHeaders > 0)
            {
                writer.WriteElementString("GroupsBeforeRowHeaders", global::System.Xml.XmlConvert.ToString(matrix.GroupsBeforeRowHeaders));
            }

            if (matrix.KeepTogether != this.Manager2.Defaults.KeepTogetherDefault)
            {
                writer.WriteElementString("KeepTogether", global::System.Xml.XmlConvert.ToString(matrix.KeepTogether));
            }

            // Skipped when null or equal to ExpressionInfo.EmptyString. Otherwise the expression
            // is cast to string for the element text.
            if (matrix.Label != null && matrix.Label != global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
            {
                writer.WriteElementString("Label", (string)matrix.Label);
            }

            // Ltr is omitted. Any other value is written upper-cased with the invariant culture,
            // so Rtl becomes "RTL" regardless of the current culture.
            if (matrix.LayoutDirection != global::GrapeCity.ActiveReports.PageReportModel.LayoutDirection.Ltr)
            {
                writer.WriteElementString("LayoutDirection", matrix.LayoutDirection.ToString().ToUpper(global::System.Globalization.CultureInfo.InvariantCulture));
            }

            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "LinkToChild", matrix.LinkToChild, new global::System.Predicate<string>[] {
         GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.HasText
        });
            this.WriteMatrixColumns(matrix.MatrixColumns, writer);
            this.WriteMatrixRows(matrix.MatrixRows, writer);
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "NoRows", matrix.NoRows, new global::System.Predicate<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.IsNotNullOrEmptyExpression
        });
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "PageBreakAtEnd", matrix.PageBreakAtEnd, new global::System.Predicate<bool>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.NotDefault(this.Manager2.Defaults.PageBreakAtEndDefault)
        });
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "PageBreakAtStart", matrix.PageBreakAtStart, new global::System.Predicate<bool>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.NotDefault(this.Manager2.Defaults.PageBreakAtStartDefault)
        });
            // NewSection, FixedHeight, FixedWidth and OverflowName go through WriteDDElementString
            // with the context, unlike the WriteElementString calls above.
            if (matrix.NewSection != this.Manager2.Defaults.NewSectionDefault)
            {
                GrapeCity.ActiveReports.Core.Rdl.Serialization.WriterExtensions.WriteDDElementString(writer, "NewSection", global::System.Xml.XmlConvert.ToString(matrix.NewSection), this.Manager2);
            }

            // Written only when the length is both defined and valid. An undefined or invalid
            // FixedHeight leaves no element.
            if (!matrix.FixedHeight.IsUndefined && matrix.FixedHeight.IsValid)
            {
                GrapeCity.ActiveReports.Core.Rdl.Serialization.WriterExtensions.WriteDDElementString(writer, "FixedHeight", (string)matrix.FixedHeight, this.Manager2);
            }

            if (!matrix.FixedWidth.IsUndefined && matrix.FixedWidth.IsValid)
            {
                GrapeCity.ActiveReports.Core.Rdl.Serialization.WriterExtensions.WriteDDElementString(writer, "FixedWidth", (string)matrix.FixedWidth, this.Manager2);
            }

            if (!string.IsNullOrEmpty(matrix.OverflowName))
            {
                GrapeCity.ActiveReports.Core.Rdl.Serialization.WriterExtensions.WriteDDElementString(writer, "OverflowName", matrix.OverflowName, this.Manager2);
            }

            this.WriteRowGroupings(matrix.RowGroupings, writer);
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "ToolTip", matrix.ToolTip, new global::System.Predicate<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.IsNotNullOrEmptyExpression
        });
            writer.WriteEndElement();
        }
        /// <summary>
        /// Nothing is written when the corner is null or has no report items, so an empty Corner
        /// disappears on the next read.
        /// </summary>
        private void WriteCorner(global::GrapeCity.ActiveReports.PageReportModel.Corner corner, global::System.Xml.XmlWriter writer)
        {
            if (corner == null || corner.ReportItems.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Corner");
            this.WriteSurrogateNamed(corner.ReportItems, "ReportItems", writer);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes each grouping as FixedHeader (only when not the context default), then
        /// DynamicColumns, then Height, then StaticColumns. A null or empty collection writes
        /// nothing.
        /// </summary>
        private void WriteColumnGroupings(global::GrapeCity.ActiveReports.PageReportModel.ColumnGroupingCollection groupings, global::System.Xml.XmlWriter writer)
        {
            if (groupings == null || groupings.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("ColumnGroupings");
            foreach (global::GrapeCity.ActiveReports.PageReportModel.ColumnGrouping node in groupings)
            {
                writer.WriteStartElement("ColumnGrouping");
                if (node.FixedHeader != this.Manager2.Defaults.FixedHeaderDefault)
                {
                    writer.WriteElementString("FixedHeader", global::System.Xml.XmlConvert.ToString(node.FixedHeader));
                }

                this.WriteDynamicColumnsRows(node.DynamicColumns, writer, "DynamicColumns");
                // Height is always written, through the length type's string conversion, even when
                // the other children of the grouping are omitted.
                writer.WriteElementString("Height", (string)node.Height);
                this.WriteStaticRowColumns(node.StaticColumns, writer, "StaticColumns");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// The whole section is dropped when it has no report items, including any Grouping,
        /// Sorting or Subtotal it carries.
        /// </summary>
        private void WriteDynamicColumnsRows(global::GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows dynamicItems, global::System.Xml.XmlWriter writer, string elementName)
        {
            if (dynamicItems == null || dynamicItems.ReportItems == null || dynamicItems.ReportItems.Count == 0)
            {
                return;
            }

            writer.WriteStartElement(elementName);
            // The grouping element name is fixed as "Grouping", even when the input used "Group".
            this.WriteSurrogateNamed(dynamicItems.Grouping, "Grouping", writer);
            this.WriteSurrogateNamed(dynamicItems.Sorting, "Sorting", writer);
            this.WriteSubtotal(dynamicItems.Subtotal, writer);
            this.WriteSurrogateNamed(dynamicItems.ReportItems, "ReportItems", writer);
            // A missing Visibility is replaced with a new Visibility, so every written dynamic
            // section carries a Visibility element.
            this.WriteSurrogateNamed(dynamicItems.Visibility ?? new global::GrapeCity.ActiveReports.PageReportModel.Visibility(), "Visibility", writer);
            writer.WriteEndElement();
        }
        /// <summary>
        /// elementName is the outer name ("StaticRows" or "StaticColumns"). A null or empty list
        /// writes nothing.
        /// </summary>
        private void WriteStaticRowColumns(global::GrapeCity.ActiveReports.PageReportModel.StaticRowColumnCollection staticItems, global::System.Xml.XmlWriter writer, string elementName)
        {
            if (staticItems == null || staticItems.Count == 0)
            {
                return;
            }

            writer.WriteStartElement(elementName);
            foreach (global::GrapeCity.ActiveReports.PageReportModel.StaticRowColumn node in staticItems)
            {
                // The inner name is derived from the outer one. "StaticRows" yields "StaticRow",
                // and any other outer name, such as "StaticColumns", yields "StaticColumn".
                writer.WriteStartElement(elementName == "StaticRows" ? "StaticRow" : "StaticColumn");
                this.WriteSurrogateNamed(node.ReportItems, "ReportItems", writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes nothing when the subtotal has no report items, which matches the reader's rule
        /// that a subtotal holds one TextBox.
        /// </summary>
        private void WriteSubtotal(global::GrapeCity.ActiveReports.PageReportModel.Subtotal subtotal, global::System.Xml.XmlWriter writer)
        {
            if (subtotal == null || subtotal.ReportItems == null || subtotal.ReportItems.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Subtotal");
            // The Position element is omitted when it is After.
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "Position", subtotal.Position, new global::System.Predicate<global::GrapeCity.ActiveReports.PageReportModel.SubtotalPosition>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.NotDefault(global::GrapeCity.ActiveReports.PageReportModel.SubtotalPosition.After)
        });
            // The DataElementName element is omitted when it is the literal "Total".
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "DataElementName", subtotal.DataElementName, new global::System.Predicate<string>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.NotDefault("Total")
        });
            GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.WriteValue(writer, "DataElementOutput", subtotal.DataElementOutput, new global::System.Predicate<global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput>[] {

        GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix>.NotDefault(global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput.NoOutput)
        });
            this.WriteSurrogateNamed(subtotal.Style, "Style", writer);
            this.WriteSurrogateNamed(subtotal.ReportItems, "ReportItems", writer);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Each column becomes a MatrixColumn holding only its Width. A null or empty collection
        /// writes nothing.
        /// </summary>
        private void WriteMatrixColumns(global::GrapeCity.ActiveReports.PageReportModel.MatrixColumnCollection columns, global::System.Xml.XmlWriter writer)
        {
            if (columns == null || columns.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("MatrixColumns");
            foreach (global::GrapeCity.ActiveReports.PageReportModel.MatrixColumn node in columns)
            {
                writer.WriteStartElement("MatrixColumn");
                writer.WriteElementString("Width", (string)node.Width);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Each row writes its Height and then its cells. A null or empty collection writes
        /// nothing.
        /// </summary>
        private void WriteMatrixRows(global::GrapeCity.ActiveReports.PageReportModel.MatrixRowCollection rows, global::System.Xml.XmlWriter writer)
        {
            if (rows == null || rows.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("MatrixRows");
            foreach (global::GrapeCity.ActiveReports.PageReportModel.MatrixRow node in rows)
            {
                writer.WriteStartElement("MatrixRow");
                writer.WriteElementString("Height", (string)node.Height);
                this.WriteMatrixCells(node.MatrixCells, writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        private void WriteMatrixCells(global::GrapeCity.ActiveReports.PageReportModel.MatrixCellCollection cells, global::System.Xml.XmlWriter writer)
        {
            if (cells == null || cells.Count == 0)
            {
                return;
            }

            // If no cell has any report items, MatrixCells is left out entirely, and the row keeps
            // only its Height.
            if (global::System.Linq.Enumerable.All(global::System.Linq.Enumerable.Cast<global::GrapeCity.ActiveReports.PageReportModel.MatrixCell>(cells), c => c.ReportItems == null || c.ReportItems.Count == 0))
            {
                return;
            }

            writer.WriteStartElement("MatrixCells");
            // Once any cell has content, every cell gets a MatrixCell element, and empty ones are
            // written without ReportItems. For example, three cells with content only in the
            // middle write three MatrixCell elements, so each cell's position in the row is kept.
            foreach (global::GrapeCity.ActiveReports.PageReportModel.MatrixCell node in cells)
            {
                writer.WriteStartElement("MatrixCell");
                if (node.ReportItems != null && node.ReportItems.Count > 0)
                {
                    this.WriteSurrogateNamed(node.ReportItems, "ReportItems", writer);
                }

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Mirrors WriteColumnGroupings, with Width in place of Height and DynamicRows and
        /// StaticRows as the section names.
        /// </summary>
        private void WriteRowGroupings(global::GrapeCity.ActiveReports.PageReportModel.RowGroupingCollection groupings, global::System.Xml.XmlWriter writer)
        {
            if (groupings == null || groupings.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("RowGroupings");
            foreach (global::GrapeCity.ActiveReports.PageReportModel.RowGrouping node in groupings)
            {
                writer.WriteStartElement("RowGrouping");
                if (node.FixedHeader != this.Manager2.Defaults.FixedHeaderDefault)
                {
                    writer.WriteElementString("FixedHeader", global::System.Xml.XmlConvert.ToString(node.FixedHeader));
                }

                this.WriteDynamicColumnsRows(node.DynamicRows, writer, "DynamicRows");
                writer.WriteElementString("Width", (string)node.Width);
                this.WriteStaticRowColumns(node.StaticRows, writer, "StaticRows");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Item factory for ReadCollectionItems. It creates a StaticRowColumn and fills it through
        /// this instance's ReadStaticRowColumnElement, while the base reader is called on the
        /// serializer argument.
        /// </summary>
        private global::GrapeCity.ActiveReports.PageReportModel.StaticRowColumn ReadStaticRowColumn(GrapeCity.ActiveReports.Core.Rdl.Serialization.RdlXmlReader reader, GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Matrix> serializer)
        {
            return serializer.ReadItemProperties(reader, new GrapeCity.ActiveReports.PageReportModel.StaticRowColumn(), this.ReadStaticRowColumnElement, null);
        }
    }
}
