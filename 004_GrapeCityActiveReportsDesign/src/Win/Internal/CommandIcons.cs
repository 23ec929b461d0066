/*
 * Builds a static catalogue of command icons. Each public static field is an Icon filled by a
 * collection initializer that maps integer keys to lambdas, and each lambda returns one resource
 * property. Creating an Icon here only stores delegates. A resource property is read when some
 * caller invokes the delegate for a key, not when the field is built. The runtime sets every field
 * before its first use. No initializer refers to another field, so the order of declaration
 * carries no meaning. Most fields map keys 16, 24, 32 and 48 to CommandImages properties. The
 * exceptions are bmpidTablixGroupEdit, which registers one key, and CmdDVChartType, which reads
 * from Toolbox resources.
 */
using GrapeCity.ActiveReports.Design.Resources;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Being internal, the class is reachable only from its own assembly or friend assemblies.
    /// Every member is a static Icon field read through the type name, for example
    /// CommandIcons.cmdidCopy. The fields are assignable rather than readonly, so storing a new
    /// Icon into one changes what every later reader of that field receives.
    /// </summary>
    internal class CommandIcons
    {
        /// <summary>
        /// The public parameterless constructor creates an instance with no state of its own. Since
        /// every field is static, an instance reaches nothing that the type name does not already
        /// reach.
        /// </summary>
        public CommandIcons() { }

        /// <summary>
        /// Each braced pair becomes one call to Icon's Add with an int key and a lambda, so this
        /// initializer makes four Add calls on a fresh Icon. Traced for key 32: the stored lambda
        /// reads CommandImages.cmdidSendToBack_32px only when it is invoked, not when CommandIcons
        /// is initialised. The opposite command, cmdidBringToFront, is a separate field with its
        /// own four resources.
        /// </summary>
        public static Icon cmdidSendToBack = new()
        {
            {16,()=> CommandImages.cmdidSendToBack_16px },
            {24,()=> CommandImages.cmdidSendToBack_24px },
            {32,()=> CommandImages.cmdidSendToBack_32px },
            {48,()=> CommandImages.cmdidSendToBack_48px }
        };

        /// <summary>
        /// The matrix row-group insert has a column-group counterpart,
        /// bmpidMatrixColumnGroupInsert, which points at different resource properties, so changing
        /// one image set leaves the other unchanged.
        /// </summary>
        public  static Icon bmpidMatrixRowGroupInsert = new()
        {
            {16,()=> CommandImages.bmpidMatrixRowGroupInsert_16px },
            {24,()=> CommandImages.bmpidMatrixRowGroupInsert_24px },
            {32,()=> CommandImages.bmpidMatrixRowGroupInsert_32px },
            {48,()=> CommandImages.bmpidMatrixRowGroupInsert_48px }
        };
        /// <summary>
        /// The banded list footer and header are separate fields, this one and
        /// bmpidBandedListHeader, each with its own four resources. They share nothing with the
        /// table or report page header and footer icons.
        /// </summary>
        public  static Icon bmpidBandedListFooter = new()
        {
            {16,()=> CommandImages.bmpidBandedListFooter_16px },
            {24,()=> CommandImages.bmpidBandedListFooter_24px },
            {32,()=> CommandImages.bmpidBandedListFooter_32px },
            {48,()=> CommandImages.bmpidBandedListFooter_48px }
        };
        /// <summary>
        /// The banded list group commands (delete, edit and insert) each map to their own resource
        /// set. None of them reuses the Table or Tablix group images declared later.
        /// </summary>
        public  static Icon bmpidBandedListGroupDelete = new()
        {
            {16,()=> CommandImages.bmpidBandedListGroupDelete_16px },
            {24,()=> CommandImages.bmpidBandedListGroupDelete_24px },
            {32,()=> CommandImages.bmpidBandedListGroupDelete_32px },
            {48,()=> CommandImages.bmpidBandedListGroupDelete_48px }
        };
        /// <summary>
        /// This field has the same four-key shape as its neighbours. Adding a further size here
        /// means one more {key, lambda} pair, which becomes one more Add call on this Icon.
        /// </summary>
        public  static Icon bmpidBandedListGroupEdit = new()
        {
            {16,()=> CommandImages.bmpidBandedListGroupEdit_16px },
            {24,()=> CommandImages.bmpidBandedListGroupEdit_24px },
            {32,()=> CommandImages.bmpidBandedListGroupEdit_32px },
            {48,()=> CommandImages.bmpidBandedListGroupEdit_48px }
        };
        /// <summary>
        /// Each key equals the numeric suffix of the resource property its lambda returns; for
        /// example, key 24 maps to bmpidBandedListGroupInsert_24px. The other four-key fields keep
        /// the same pairing, so a mismatched key and suffix would be the odd one out.
        /// </summary>
        public  static Icon bmpidBandedListGroupInsert = new()
        {
            {16,()=> CommandImages.bmpidBandedListGroupInsert_16px },
            {24,()=> CommandImages.bmpidBandedListGroupInsert_24px },
            {32,()=> CommandImages.bmpidBandedListGroupInsert_32px },
            {48,()=> CommandImages.bmpidBandedListGroupInsert_48px }
        };
        public  static Icon bmpidBandedListHeader = new()
        {
            {16,()=> CommandImages.bmpidBandedListHeader_16px },
            {24,()=> CommandImages.bmpidBandedListHeader_24px },
            {32,()=> CommandImages.bmpidBandedListHeader_32px },
            {48,()=> CommandImages.bmpidBandedListHeader_48px }
        };
        /// <summary>
        /// Adding a chart field uses its own images rather than the generic CmdCommonAdd set
        /// declared further down.
        /// </summary>
        public  static Icon bmpidChartFieldAdd = new()
        {
            {16,()=> CommandImages.bmpidChartFieldAdd_16px },
            {24,()=> CommandImages.bmpidChartFieldAdd_24px },
            {32,()=> CommandImages.bmpidChartFieldAdd_32px },
            {48,()=> CommandImages.bmpidChartFieldAdd_48px }
        };
        public  static Icon bmpidExpression = new()
        {
            {16,()=> CommandImages.bmpidExpression_16px },
            {24,()=> CommandImages.bmpidExpression_24px },
            {32,()=>CommandImages.bmpidExpression_32px },
            {48,()=> CommandImages.bmpidExpression_48px }
        };
        public  static Icon bmpidMatrixColumnGroupInsert = new()
        {
            {16,()=> CommandImages.bmpidMatrixColumnGroupInsert_16px },
            {24,()=> CommandImages.bmpidMatrixColumnGroupInsert_24px },
            {32,()=> CommandImages.bmpidMatrixColumnGroupInsert_32px },
            {48,()=> CommandImages.bmpidMatrixColumnGroupInsert_48px }
        };
        /// <summary>
        /// The matrix subtotal images are independent of CmdTablixTotal and of the Tablix row and
        /// column total fields.
        /// </summary>
        public  static Icon bmpidMatrixSubtotal = new()
        {
            {16,()=> CommandImages.bmpidMatrixSubtotal_16px },
            {24,()=> CommandImages.bmpidMatrixSubtotal_24px },
            {32,()=> CommandImages.bmpidMatrixSubtotal_32px },
            {48,()=> CommandImages.bmpidMatrixSubtotal_48px }
        };
        /// <summary>
        /// The five report page fields that follow (delete, duplicate, footer, header and insert)
        /// each read from their own CommandImages properties.
        /// </summary>
        public  static Icon bmpidReportPageDelete = new()
        {
            {16,()=> CommandImages.bmpidReportPageDelete_16px },
            {24,()=> CommandImages.bmpidReportPageDelete_24px },
            {32,()=> CommandImages.bmpidReportPageDelete_32px },
            {48,()=> CommandImages.bmpidReportPageDelete_48px }
        };
        public  static Icon bmpidReportPageDuplicate = new()
        {
            {16,()=> CommandImages.bmpidReportPageDuplicate_16px },
            {24,()=> CommandImages.bmpidReportPageDuplicate_24px },
            {32,()=> CommandImages.bmpidReportPageDuplicate_32px },
            {48,()=> CommandImages.bmpidReportPageDuplicate_48px }
        };
        /// <summary>
        /// The report page header and footer here are distinct from bmpidARReportPageHeader and
        /// bmpidARReportPageFooter further down. Changing one pair's resources does not affect the
        /// other pair.
        /// </summary>
        public  static Icon bmpidReportPageFooter = new()
        {
            {16,()=> CommandImages.bmpidReportPageFooter_16px },
            {24,()=> CommandImages.bmpidReportPageFooter_24px },
            {32,()=> CommandImages.bmpidReportPageFooter_32px },
            {48,()=> CommandImages.bmpidReportPageFooter_48px }
        };
        public  static Icon bmpidReportPageHeader = new()
        {
            {16,()=> CommandImages.bmpidReportPageHeader_16px },
            {24,()=> CommandImages.bmpidReportPageHeader_24px },
            {32,()=> CommandImages.bmpidReportPageHeader_32px },
            {48,()=> CommandImages.bmpidReportPageHeader_48px }
        };
        public  static Icon bmpidReportPageInsert = new()
        {
            {16,()=> CommandImages.bmpidReportPageInsert_16px },
            {24,()=> CommandImages.bmpidReportPageInsert_24px },
            {32,()=> CommandImages.bmpidReportPageInsert_32px },
            {48,()=> CommandImages.bmpidReportPageInsert_48px }
        };
        /// <summary>
        /// bmpidReportParams and bmpidReportParts differ by one letter but name different resource
        /// properties. A slip between them still compiles and simply yields the other image set.
        /// </summary>
        public  static Icon bmpidReportParams = new()
        {
            {16,()=> CommandImages.bmpidReportParams_16px },
            {24,()=> CommandImages.bmpidReportParams_24px },
            {32,()=> CommandImages.bmpidReportParams_32px },
            {48,()=> CommandImages.bmpidReportParams_48px }
        };
        /// <summary>
        /// This image set for report parts is separate from CmdCreateReportPart.
        /// </summary>
        public  static Icon bmpidReportParts = new()
        {
            {16,()=> CommandImages.bmpidReportParts_16px },
            {24,()=> CommandImages.bmpidReportParts_24px },
            {32,()=> CommandImages.bmpidReportParts_32px },
            {48,()=> CommandImages.bmpidReportParts_48px }
        };
        /// <summary>
        /// Four properties-related fields exist: this one, cmdidPropSheetOrProperties,
        /// icmdFixedLayoutProperties and CmdProperties. Each reads its own resources, so the one to
        /// edit is whichever field the consuming command reads.
        /// </summary>
        public  static Icon bmpidReportProperties = new()
        {
            {16,()=> CommandImages.bmpidReportProperties_16px },
            {24,()=> CommandImages.bmpidReportProperties_24px },
            {32,()=> CommandImages.bmpidReportProperties_32px },
            {48,()=> CommandImages.bmpidReportProperties_48px }
        };
        /// <summary>
        /// Adding a report section has images separate from CmdInsertSection near the end of the
        /// class.
        /// </summary>
        public  static Icon bmpidReportSectionAdd = new()
        {
            {16,()=> CommandImages.bmpidReportSectionAdd_16px },
            {24,()=> CommandImages.bmpidReportSectionAdd_24px },
            {32,()=> CommandImages.bmpidReportSectionAdd_32px },
            {48,()=> CommandImages.bmpidReportSectionAdd_48px }
        };
        /// <summary>
        /// The Table fields from here on form a set parallel to the Tablix fields below, for
        /// example bmpidTableCellsSplit against bmpidTablixCellsSplit. Every field reads its own
        /// resource properties, so the two sets can differ.
        /// </summary>
        public  static Icon bmpidTableColumnsDelete = new()
        {
            {16,()=> CommandImages.bmpidTableColumnsDelete_16px },
            {24,()=> CommandImages.bmpidTableColumnsDelete_24px },
            {32,()=> CommandImages.bmpidTableColumnsDelete_32px },
            {48,()=> CommandImages.bmpidTableColumnsDelete_48px }
        };
        public  static Icon bmpidTableDetails = new()
        {
            {16,()=> CommandImages.bmpidTableDetails_16px },
            {24,()=> CommandImages.bmpidTableDetails_24px },
            {32,()=> CommandImages.bmpidTableDetails_32px },
            {48,()=> CommandImages.bmpidTableDetails_48px }
        };
        public  static Icon bmpidTableFooter = new()
        {
            {16,()=> CommandImages.bmpidTableFooter_16px },
            {24,()=> CommandImages.bmpidTableFooter_24px },
            {32,()=> CommandImages.bmpidTableFooter_32px },
            {48,()=> CommandImages.bmpidTableFooter_48px }
        };
        /// <summary>
        /// This table group edit icon is not bmpidTablixGroupEdit. That field has only one key,
        /// while this one has all four.
        /// </summary>
        public  static Icon bmpidTableGroupEdit = new()
        {
            {16,()=> CommandImages.bmpidTableGroupEdit_16px },
            {24,()=> CommandImages.bmpidTableGroupEdit_24px },
            {32,()=> CommandImages.bmpidTableGroupEdit_32px },
            {48,()=> CommandImages.bmpidTableGroupEdit_48px }
        };
        public  static Icon bmpidTableGroupInsert = new()
        {
            {16,()=> CommandImages.bmpidTableGroupInsert_16px },
            {24,()=> CommandImages.bmpidTableGroupInsert_24px },
            {32,()=> CommandImages.bmpidTableGroupInsert_32px },
            {48,()=> CommandImages.bmpidTableGroupInsert_48px }
        };
        public  static Icon bmpidTableGroupsDelete = new()
        {
            {16,()=> CommandImages.bmpidTableGroupsDelete_16px },
            {24,()=> CommandImages.bmpidTableGroupsDelete_24px },
            {32,()=> CommandImages.bmpidTableGroupsDelete_32px },
            {48,()=> CommandImages.bmpidTableGroupsDelete_48px }
        };
        public  static Icon bmpidTableHeader = new()
        {
            {16,()=> CommandImages.bmpidTableHeader_16px },
            {24,()=> CommandImages.bmpidTableHeader_24px },
            {32,()=> CommandImages.bmpidTableHeader_32px },
            {48,()=> CommandImages.bmpidTableHeader_48px }
        };
        /// <summary>
        /// Deleting table rows and bmpidTablixRowsDelete read different properties, even though the
        /// two names differ only in the Table/Tablix part.
        /// </summary>
        public  static Icon bmpidTableRowsDelete = new()
        {
            {16,()=> CommandImages.bmpidTableRowsDelete_16px },
            {24,()=> CommandImages.bmpidTableRowsDelete_24px },
            {32,()=> CommandImages.bmpidTableRowsDelete_32px },
            {48,()=> CommandImages.bmpidTableRowsDelete_48px }
        };
        /// <summary>
        /// Split and merge for table cells are declared apart, with split here and merge after the
        /// row insert fields. Each initializer is independent, so their placement changes nothing.
        /// </summary>
        public  static Icon bmpidTableCellsSplit = new()
        {
            {16,()=> CommandImages.bmpidTableCellsSplit_16px },
            {24,()=> CommandImages.bmpidTableCellsSplit_24px },
            {32,()=> CommandImages.bmpidTableCellsSplit_32px },
            {48,()=> CommandImages.bmpidTableCellsSplit_48px }
        };
        /// <summary>
        /// Inserting a column to the left and to the right are separate Icons, as are the above and
        /// below row inserts after them. Each direction has its own images.
        /// </summary>
        public  static Icon bmpidTableColumnInsertLeft = new()
        {
            {16,()=> CommandImages.bmpidTableColumnInsertLeft_16px },
            {24,()=> CommandImages.bmpidTableColumnInsertLeft_24px },
            {32,()=> CommandImages.bmpidTableColumnInsertLeft_32px },
            {48,()=> CommandImages.bmpidTableColumnInsertLeft_48px }
        };
        public  static Icon bmpidTableColumnInsertRight = new()
        {
            {16,()=> CommandImages.bmpidTableColumnInsertRight_16px },
            {24,()=> CommandImages.bmpidTableColumnInsertRight_24px },
            {32,()=> CommandImages.bmpidTableColumnInsertRight_32px },
            {48,()=> CommandImages.bmpidTableColumnInsertRight_48px }
        };
        public  static Icon bmpidTableRowInsertAbove = new()
        {
            {16,()=> CommandImages.bmpidTableRowInsertAbove_16px },
            {24,()=> CommandImages.bmpidTableRowInsertAbove_24px },
            {32,()=> CommandImages.bmpidTableRowInsertAbove_32px },
            {48,()=> CommandImages.bmpidTableRowInsertAbove_48px }
        };
        public  static Icon bmpidTableRowInsertBelow = new()
        {
            {16,()=> CommandImages.bmpidTableRowInsertBelow_16px },
            {24,()=> CommandImages.bmpidTableRowInsertBelow_24px },
            {32,()=> CommandImages.bmpidTableRowInsertBelow_32px },
            {48,()=> CommandImages.bmpidTableRowInsertBelow_48px }
        };
        public  static Icon bmpidTableCellsMerge = new()
        {
            {16,()=> CommandImages.bmpidTableCellsMerge_16px },
            {24,()=> CommandImages.bmpidTableCellsMerge_24px },
            {32,()=> CommandImages.bmpidTableCellsMerge_32px },
            {48,()=> CommandImages.bmpidTableCellsMerge_48px }
        };
        /// <summary>
        /// The Tablix column group additions (child, left, parent and right) each get an Icon of
        /// their own.
        /// </summary>
        public  static Icon bmpidTablixColGroupAddChild = new()
        {
            {16,()=> CommandImages.bmpidTablixColGroupAddChild_16px },
            {24,()=> CommandImages.bmpidTablixColGroupAddChild_24px },
            {32,()=> CommandImages.bmpidTablixColGroupAddChild_32px },
            {48,()=> CommandImages.bmpidTablixColGroupAddChild_48px }
        };
        public  static Icon bmpidTablixColGroupAddLeft = new()
        {
            {16,()=> CommandImages.bmpidTablixColGroupAddLeft_16px },
            {24,()=> CommandImages.bmpidTablixColGroupAddLeft_24px },
            {32,()=> CommandImages.bmpidTablixColGroupAddLeft_32px },
            {48,()=> CommandImages.bmpidTablixColGroupAddLeft_48px }
        };
        public  static Icon bmpidTablixColGroupAddParent = new()
        {
            {16,()=> CommandImages.bmpidTablixColGroupAddParent_16px },
            {24,()=> CommandImages.bmpidTablixColGroupAddParent_24px },
            {32,()=> CommandImages.bmpidTablixColGroupAddParent_32px },
            {48,()=> CommandImages.bmpidTablixColGroupAddParent_48px }
        };
        public  static Icon bmpidTablixColGroupAddRight = new()
        {
            {16,()=> CommandImages.bmpidTablixColGroupAddRight_16px },
            {24,()=> CommandImages.bmpidTablixColGroupAddRight_24px },
            {32,()=> CommandImages.bmpidTablixColGroupAddRight_32px },
            {48,()=> CommandImages.bmpidTablixColGroupAddRight_48px }
        };
        /// <summary>
        /// Column inserts for the Tablix come as plain, inside-group and outside-group variants for
        /// each side. That makes six fields, counting the plain left and right ones.
        /// </summary>
        public  static Icon bmpidTablixColsInsertLeft = new()
        {
            {16,()=> CommandImages.bmpidTablixColsInsertLeft_16px },
            {24,()=> CommandImages.bmpidTablixColsInsertLeft_24px },
            {32,()=> CommandImages.bmpidTablixColsInsertLeft_32px },
            {48,()=> CommandImages.bmpidTablixColsInsertLeft_48px }
        };
        public  static Icon bmpidTablixColsInsertOutsideGroupLeft = new()
        {
            {16,()=> CommandImages.bmpidTablixColsInsertOutsideGroupLeft_16px },
            {24,()=> CommandImages.bmpidTablixColsInsertOutsideGroupLeft_24px },
            {32,()=> CommandImages.bmpidTablixColsInsertOutsideGroupLeft_32px },
            {48,()=> CommandImages.bmpidTablixColsInsertOutsideGroupLeft_48px }
        };
        /// <summary>
        /// The column total before sits among the insert fields, while the column total after
        /// follows them. No reader of these fields depends on their position in the class.
        /// </summary>
        public  static Icon bmpidTablixColTotalBefore = new()
        {
            {16,()=> CommandImages.bmpidTablixColTotalBefore_16px },
            {24,()=> CommandImages.bmpidTablixColTotalBefore_24px },
            {32,()=> CommandImages.bmpidTablixColTotalBefore_32px },
            {48,()=> CommandImages.bmpidTablixColTotalBefore_48px }
        };
        public  static Icon bmpidTablixColsInsertInsideGroupLeft = new()
        {
            {16,()=> CommandImages.bmpidTablixColsInsertInsideGroupLeft_16px },
            {24,()=> CommandImages.bmpidTablixColsInsertInsideGroupLeft_24px },
            {32,()=> CommandImages.bmpidTablixColsInsertInsideGroupLeft_32px },
            {48,()=> CommandImages.bmpidTablixColsInsertInsideGroupLeft_48px }
        };
        public  static Icon bmpidTablixColsInsertInsideGroupRight = new()
        {
            {16,()=> CommandImages.bmpidTablixColsInsertInsideGroupRight_16px },
            {24,()=> CommandImages.bmpidTablixColsInsertInsideGroupRight_24px },
            {32,()=> CommandImages.bmpidTablixColsInsertInsideGroupRight_32px },
            {48,()=> CommandImages.bmpidTablixColsInsertInsideGroupRight_48px }
        };
        public  static Icon bmpidTablixColsInsertOutsideGroupRight = new()
        {
            {16,()=> CommandImages.bmpidTablixColsInsertOutsideGroupRight_16px },
            {24,()=> CommandImages.bmpidTablixColsInsertOutsideGroupRight_24px },
            {32,()=> CommandImages.bmpidTablixColsInsertOutsideGroupRight_32px },
            {48,()=> CommandImages.bmpidTablixColsInsertOutsideGroupRight_48px }
        };
        public  static Icon bmpidTablixColsInsertRight = new()
        {
            {16,()=> CommandImages.bmpidTablixColsInsertRight_16px },
            {24,()=> CommandImages.bmpidTablixColsInsertRight_24px },
            {32,()=> CommandImages.bmpidTablixColsInsertRight_32px },
            {48,()=> CommandImages.bmpidTablixColsInsertRight_48px }
        };
        public  static Icon bmpidTablixColTotalAfter = new()
        {
            {16,()=> CommandImages.bmpidTablixColTotalAfter_16px },
            {24,()=> CommandImages.bmpidTablixColTotalAfter_24px },
            {32,()=> CommandImages.bmpidTablixColTotalAfter_32px },
            {48,()=> CommandImages.bmpidTablixColTotalAfter_48px }
        };
        /// <summary>
        /// The Tablix group delete icon has the full four keys, unlike the edit field right after
        /// it.
        /// </summary>
        public  static Icon bmpidTablixGroupDelete = new()
        {
            {16,()=> CommandImages.bmpidTablixGroupDelete_16px },
            {24,()=> CommandImages.bmpidTablixGroupDelete_24px },
            {32,()=> CommandImages.bmpidTablixGroupDelete_32px },
            {48,()=> CommandImages.bmpidTablixGroupDelete_48px }
        };
        /// <summary>
        /// Only key 16 is registered here, and its lambda returns
        /// CommandImages.bmpidTablixGroupEdit, a property without a size suffix. A request for 24,
        /// 32 or 48 on this Icon finds no entry of its own and gets whatever Icon does for a key it
        /// lacks.
        /// </summary>
        public  static Icon bmpidTablixGroupEdit = new()
        {
            {16,()=> CommandImages.bmpidTablixGroupEdit  }
        };

        /// <summary>
        /// The Tablix row group additions mirror the column ones, with above and below in place of
        /// left and right. In declaration order they are below, child, above and parent.
        /// </summary>
        public  static Icon bmpidTablixRowGroupAddBelow = new()
        {
            {16,()=> CommandImages.bmpidTablixRowGroupAddBelow_16px },
            {24,()=> CommandImages.bmpidTablixRowGroupAddBelow_24px },
            {32,()=> CommandImages.bmpidTablixRowGroupAddBelow_32px },
            {48,()=> CommandImages.bmpidTablixRowGroupAddBelow_48px }
        };
        public  static Icon bmpidTablixRowGroupAddChild = new()
        {
            {16,()=> CommandImages.bmpidTablixRowGroupAddChild_16px },
            {24,()=> CommandImages.bmpidTablixRowGroupAddChild_24px },
            {32,()=> CommandImages.bmpidTablixRowGroupAddChild_32px },
            {48,()=> CommandImages.bmpidTablixRowGroupAddChild_48px }
        };
        public  static Icon bmpidTablixRowGroupAddAbove = new()
        {
            {16,()=> CommandImages.bmpidTablixRowGroupAddAbove_16px },
            {24,()=> CommandImages.bmpidTablixRowGroupAddAbove_24px },
            {32,()=> CommandImages.bmpidTablixRowGroupAddAbove_32px },
            {48,()=> CommandImages.bmpidTablixRowGroupAddAbove_48px }
        };
        public  static Icon bmpidTablixRowGroupAddParent = new()
        {
            {16,()=> CommandImages.bmpidTablixRowGroupAddParent_16px },
            {24,()=> CommandImages.bmpidTablixRowGroupAddParent_24px },
            {32,()=> CommandImages.bmpidTablixRowGroupAddParent_32px },
            {48,()=> CommandImages.bmpidTablixRowGroupAddParent_48px }
        };
        public  static Icon bmpidTablixRowsDelete = new()
        {
            {16,()=> CommandImages.bmpidTablixRowsDelete_16px },
            {24,()=> CommandImages.bmpidTablixRowsDelete_24px },
            {32,()=> CommandImages.bmpidTablixRowsDelete_32px },
            {48,()=> CommandImages.bmpidTablixRowsDelete_48px }
        };

        /// <summary>
        /// The Tablix row inserts are plain above and below, then outside-group and inside-group
        /// variants. These six fields mirror the six column insert fields.
        /// </summary>
        public  static Icon bmpidTablixRowsInsertAbove = new()
        {
            {16,()=> CommandImages.bmpidTablixRowsInsertAbove_16px },
            {24,()=> CommandImages.bmpidTablixRowsInsertAbove_24px },
            {32,()=> CommandImages.bmpidTablixRowsInsertAbove_32px },
            {48,()=> CommandImages.bmpidTablixRowsInsertAbove_48px }
        };
        public  static Icon bmpidTablixRowsInsertBelow = new()
        {
            {16,()=> CommandImages.bmpidTablixRowsInsertBelow_16px },
            {24,()=> CommandImages.bmpidTablixRowsInsertBelow_24px },
            {32,()=> CommandImages.bmpidTablixRowsInsertBelow_32px },
            {48,()=> CommandImages.bmpidTablixRowsInsertBelow_48px }
        };
        public  static Icon bmpidTablixRowsInsertOutsideGroupAbove = new()
        {
            {16,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupAbove_16px },
            {24,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupAbove_24px },
            {32,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupAbove_32px },
            {48,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupAbove_48px }
        };
        public  static Icon bmpidTablixRowsInsertOutsideGroupBelow = new()
        {
            {16,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupBelow_16px },
            {24,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupBelow_24px },
            {32,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupBelow_32px },
            {48,()=> CommandImages.bmpidTablixRowsInsertOutsideGroupBelow_48px }
        };
        public  static Icon bmpidTablixRowsInsertInsideGroupAbove = new()
        {
            {16,()=> CommandImages.bmpidTablixRowsInsertInsideGroupAbove_16px },
            {24,()=> CommandImages.bmpidTablixRowsInsertInsideGroupAbove_24px },
            {32,()=> CommandImages.bmpidTablixRowsInsertInsideGroupAbove_32px },
            {48,()=> CommandImages.bmpidTablixRowsInsertInsideGroupAbove_48px }
        };
        public  static Icon bmpidTablixRowsInsertInsideGroupBelow = new()
        {
            {16,()=> CommandImages.bmpidTablixRowsInsertInsideGroupBelow_16px },
            {24,()=> CommandImages.bmpidTablixRowsInsertInsideGroupBelow_24px },
            {32,()=> CommandImages.bmpidTablixRowsInsertInsideGroupBelow_32px },
            {48,()=> CommandImages.bmpidTablixRowsInsertInsideGroupBelow_48px }
        };
        /// <summary>
        /// The row totals for after and before each read their own properties, distinct from the
        /// column total fields.
        /// </summary>
        public  static Icon bmpidTablixRowTotalAfter = new()
        {
            {16,()=> CommandImages.bmpidTablixRowTotalAfter_16px },
            {24,()=> CommandImages.bmpidTablixRowTotalAfter_24px },
            {32,()=> CommandImages.bmpidTablixRowTotalAfter_32px },
            {48,()=> CommandImages.bmpidTablixRowTotalAfter_48px }
        };
        public  static Icon bmpidTablixRowTotalBefore = new()
        {
            {16,()=> CommandImages.bmpidTablixRowTotalBefore_16px },
            {24,()=> CommandImages.bmpidTablixRowTotalBefore_24px },
            {32,()=> CommandImages.bmpidTablixRowTotalBefore_32px },
            {48,()=> CommandImages.bmpidTablixRowTotalBefore_48px }
        };
        /// <summary>
        /// The Tablix cell split and merge icons are separate from the table cell split and merge
        /// fields above.
        /// </summary>
        public  static Icon bmpidTablixCellsSplit = new()
        {
            {16,()=> CommandImages.bmpidTablixCellsSplit_16px },
            {24,()=> CommandImages.bmpidTablixCellsSplit_24px },
            {32,()=> CommandImages.bmpidTablixCellsSplit_32px },
            {48,()=> CommandImages.bmpidTablixCellsSplit_48px }
        };
        public  static Icon bmpidTablixCellsMerge = new()
        {
            {16,()=> CommandImages.bmpidTablixCellsMerge_16px },
            {24,()=> CommandImages.bmpidTablixCellsMerge_24px },
            {32,()=> CommandImages.bmpidTablixCellsMerge_32px },
            {48,()=> CommandImages.bmpidTablixCellsMerge_48px }
        };

        /// <summary>
        /// Fields from here use Cmd, cmdid and icmd prefixes in place of bmpid. The prefix is part
        /// of both the field name and the CommandImages property name and changes no behaviour in
        /// this class.
        /// </summary>
        public  static Icon CmdAddDataRegion = new()
        {
            {16,()=> CommandImages.CmdAddDataRegion_16px },
            {24,()=> CommandImages.CmdAddDataRegion_24px },
            {32,()=> CommandImages.CmdAddDataRegion_32px },
            {48,()=> CommandImages.CmdAddDataRegion_48px }
        };
        /// <summary>
        /// These are the generic add, delete and edit images. More specific fields such as
        /// bmpidChartFieldAdd or bmpidTableGroupEdit reference their own properties and never read
        /// these.
        /// </summary>
        public  static Icon CmdCommonAdd = new()
        {
            {16,()=> CommandImages.CmdCommonAdd_16px },
            {24,()=> CommandImages.CmdCommonAdd_24px },
            {32,()=> CommandImages.CmdCommonAdd_32px },
            {48,()=> CommandImages.CmdCommonAdd_48px }
        };
        public  static Icon CmdCommonDelete = new()
        {
            {16,()=> CommandImages.CmdCommonDelete_16px },
            {24,()=> CommandImages.CmdCommonDelete_24px },
            {32,()=> CommandImages.CmdCommonDelete_32px },
            {48,()=> CommandImages.CmdCommonDelete_48px }
        };
        public  static Icon CmdCommonEdit = new()
        {
            {16,()=> CommandImages.CmdCommonEdit_16px },
            {24,()=> CommandImages.CmdCommonEdit_24px },
            {32,()=> CommandImages.CmdCommonEdit_32px },
            {48,()=> CommandImages.CmdCommonEdit_48px }
        };
        public  static Icon CmdCreateReportPart = new()
        {
            {16,()=> CommandImages.CmdCreateReportPart_16px },
            {24,()=> CommandImages.CmdCreateReportPart_24px },
            {32,()=> CommandImages.CmdCreateReportPart_32px },
            {48,()=> CommandImages.CmdCreateReportPart_48px }
        };
        /// <summary>
        /// Bringing to front pairs with cmdidSendToBack, the first field in the class, but the two
        /// read different resources.
        /// </summary>
        public  static Icon cmdidBringToFront = new()
        {
            {16,()=> CommandImages.cmdidBringToFront_16px },
            {24,()=> CommandImages.cmdidBringToFront_24px },
            {32,()=> CommandImages.cmdidBringToFront_32px },
            {48,()=> CommandImages.cmdidBringToFront_48px }
        };
        public  static Icon cmdidAlignToGrid = new()
        {
            {16,()=> CommandImages.cmdidAlignToGrid_16px },
            {24,()=> CommandImages.cmdidAlignToGrid_24px },
            {32,()=> CommandImages.cmdidAlignToGrid_32px },
            {48,()=> CommandImages.cmdidAlignToGrid_48px }
        };
        /// <summary>
        /// Copy, cut and paste each keep the standard four keys. Paste is declared after new and
        /// open rather than beside copy and cut, and that placement makes no difference.
        /// </summary>
        public  static Icon cmdidCopy = new()
        {
            {16,()=> CommandImages.cmdidCopy_16px },
            {24,()=> CommandImages.cmdidCopy_24px },
            {32,()=> CommandImages.cmdidCopy_32px },
            {48,()=> CommandImages.cmdidCopy_48px }
        };
        public  static Icon cmdidCut = new()
        {
            {16,()=> CommandImages.cmdidCut_16px },
            {24,()=> CommandImages.cmdidCut_24px },
            {32,()=> CommandImages.cmdidCut_32px },
            {48,()=> CommandImages.cmdidCut_48px }
        };
        /// <summary>
        /// New, open and save follow the same deferred pattern: the Icon holds four delegates, and
        /// a resource getter runs only when one of them is invoked.
        /// </summary>
        public  static Icon cmdidNew = new()
        {
            {16,()=> CommandImages.cmdidNew_16px },
            {24,()=> CommandImages.cmdidNew_24px },
            {32,()=> CommandImages.cmdidNew_32px },
            {48,()=> CommandImages.cmdidNew_48px }
        };
        public  static Icon cmdidOpen = new()
        {
            {16,()=> CommandImages.cmdidOpen_16px },
            {24,()=> CommandImages.cmdidOpen_24px },
            {32,()=> CommandImages.cmdidOpen_32px },
            {48,()=> CommandImages.cmdidOpen_48px }
        };
        public  static Icon cmdidPaste = new()
        {
            {16,()=> CommandImages.cmdidPaste_16px },
            {24,()=> CommandImages.cmdidPaste_24px },
            {32,()=> CommandImages.cmdidPaste_32px },
            {48,()=> CommandImages.cmdidPaste_48px }
        };
        public  static Icon cmdidRedo = new()
        {
            {16,()=> CommandImages.cmdidRedo_16px },
            {24,()=> CommandImages.cmdidRedo_24px },
            {32,()=> CommandImages.cmdidRedo_32px },
            {48,()=> CommandImages.cmdidRedo_48px }
        };
        public  static Icon cmdidUndo = new()
        {
            {16,()=> CommandImages.cmdidUndo_16px },
            {24,()=> CommandImages.cmdidUndo_24px },
            {32,()=> CommandImages.cmdidUndo_32px },
            {48,()=> CommandImages.cmdidUndo_48px }
        };
        public  static Icon cmdidPropSheetOrProperties = new()
        {
            {16,()=> CommandImages.cmdidPropSheetOrProperties_16px },
            {24,()=> CommandImages.cmdidPropSheetOrProperties_24px },
            {32,()=> CommandImages.cmdidPropSheetOrProperties_32px },
            {48,()=> CommandImages.cmdidPropSheetOrProperties_48px }
        };
        public  static Icon cmdidSave = new()
        {
            {16,()=> CommandImages.cmdidSave_16px },
            {24,()=> CommandImages.cmdidSave_24px },
            {32,()=> CommandImages.cmdidSave_32px },
            {48,()=> CommandImages.cmdidSave_48px }
        };
        /// <summary>
        /// This is the only field with the icmd prefix; the name is used as it stands for both the
        /// field and its resources.
        /// </summary>
        public  static Icon icmdFixedLayoutProperties = new()
        {
            {16,()=> CommandImages.icmdFixedLayoutProperties_16px },
            {24,()=> CommandImages.icmdFixedLayoutProperties_24px },
            {32,()=> CommandImages.icmdFixedLayoutProperties_32px },
            {48,()=> CommandImages.icmdFixedLayoutProperties_48px }
        };
        public  static Icon CmdFormatBorders = new()
        {
            {16,()=> CommandImages.CmdFormatBorders_16px },
            {24,()=> CommandImages.CmdFormatBorders_24px },
            {32,()=> CommandImages.CmdFormatBorders_32px },
            {48,()=> CommandImages.CmdFormatBorders_48px }
        };
        public  static Icon CmdInsertField = new()
        {
            {16,()=> CommandImages.CmdInsertField_16px },
            {24,()=> CommandImages.CmdInsertField_24px },
            {32,()=> CommandImages.CmdInsertField_32px },
            {48,()=> CommandImages.CmdInsertField_48px }
        };
        /// <summary>
        /// The three mouse mode fields (marquee zoom, pan and select) are separate Icons, each with
        /// its own resource properties.
        /// </summary>
        public  static Icon CmdMouseModeMarqueeZoom = new()
        {
            {16,()=> CommandImages.CmdMouseModeMarqueeZoom_16px },
            {24,()=> CommandImages.CmdMouseModeMarqueeZoom_24px },
            {32,()=> CommandImages.CmdMouseModeMarqueeZoom_32px },
            {48,()=> CommandImages.CmdMouseModeMarqueeZoom_48px }
        };
        public  static Icon CmdMouseModePan = new()
        {
            {16,()=> CommandImages.CmdMouseModePan_16px },
            {24,()=> CommandImages.CmdMouseModePan_24px },
            {32,()=> CommandImages.CmdMouseModePan_32px },
            {48,()=> CommandImages.CmdMouseModePan_48px }
        };
        public  static Icon CmdMouseModeSelect = new()
        {
            {16,()=> CommandImages.CmdMouseModeSelect_16px },
            {24,()=> CommandImages.CmdMouseModeSelect_24px },
            {32,()=> CommandImages.CmdMouseModeSelect_32px },
            {48,()=> CommandImages.CmdMouseModeSelect_48px }
        };
        /// <summary>
        /// Converting to a master report and setting the master report use two separate image sets.
        /// </summary>
        public  static Icon CmdReportConvertToMaster = new()
        {
            {16,()=> CommandImages.CmdReportConvertToMaster_16px },
            {24,()=> CommandImages.CmdReportConvertToMaster_24px },
            {32,()=> CommandImages.CmdReportConvertToMaster_32px },
            {48,()=> CommandImages.CmdReportConvertToMaster_48px }
        };
        public  static Icon CmdSetMasterReport = new()
        {
            {16,()=> CommandImages.CmdSetMasterReport_16px },
            {24,()=> CommandImages.CmdSetMasterReport_24px },
            {32,()=> CommandImages.CmdSetMasterReport_32px },
            {48,()=> CommandImages.CmdSetMasterReport_48px }
        };
        public  static Icon CmdSelectAll = new()
        {
            {16,()=> CommandImages.CmdSelectAll_16px },
            {24,()=> CommandImages.CmdSelectAll_24px },
            {32,()=> CommandImages.CmdSelectAll_32px },
            {48,()=> CommandImages.CmdSelectAll_48px }
        };
        public  static Icon CmdShareDS = new()
        {
            {16,()=> CommandImages.CmdShareDS_16px },
            {24,()=> CommandImages.CmdShareDS_24px },
            {32,()=> CommandImages.CmdShareDS_32px },
            {48,()=> CommandImages.CmdShareDS_48px }
        };
        public  static Icon CmdStyleSheetEditor = new()
        {
            {16,()=> CommandImages.CmdStyleSheetEditor_16px },
            {24,()=> CommandImages.CmdStyleSheetEditor_24px },
            {32,()=> CommandImages.CmdStyleSheetEditor_32px },
            {48,()=> CommandImages.CmdStyleSheetEditor_48px }
        };
        public  static Icon CmdProperties = new()
        {
            {16,()=> CommandImages.CmdProperties_16px },
            {24,()=> CommandImages.CmdProperties_24px },
            {32,()=> CommandImages.CmdProperties_32px },
            {48,()=> CommandImages.CmdProperties_48px }
        };
        public  static Icon CmdReorderGroups = new()
        {
            {16,()=> CommandImages.CmdReorderGroups_16px },
            {24,()=> CommandImages.CmdReorderGroups_24px },
            {32,()=> CommandImages.CmdReorderGroups_32px },
            {48,()=> CommandImages.CmdReorderGroups_48px }
        };
        public  static Icon CmdReportSlicers = new()
        {
            {16,()=> CommandImages.CmdReportSlicers_16px },
            {24,()=> CommandImages.CmdReportSlicers_24px },
            {32,()=> CommandImages.CmdReportSlicers_32px },
            {48,()=> CommandImages.CmdReportSlicers_48px }
        };
        /// <summary>
        /// These AR-prefixed section fields read their own properties. The set without the prefix
        /// is bmpidReportPageHeader and bmpidReportPageFooter.
        /// </summary>
        public  static Icon bmpidARReportPageHeader = new()
        {
            {16,()=> CommandImages.bmpidARReportPageHeader_16px },
            {24,()=> CommandImages.bmpidARReportPageHeader_24px },
            {32,()=> CommandImages.bmpidARReportPageHeader_32px },
            {48,()=> CommandImages.bmpidARReportPageHeader_48px }
        };
        public  static Icon bmpidARReportPageFooter = new()
        {
            {16,()=> CommandImages.bmpidARReportPageFooter_16px },
            {24,()=> CommandImages.bmpidARReportPageFooter_24px },
            {32,()=> CommandImages.bmpidARReportPageFooter_32px },
            {48,()=> CommandImages.bmpidARReportPageFooter_48px }
        };
        /// <summary>
        /// A single Icon covers group header and footer together, whereas the page header and
        /// footer use two fields each.
        /// </summary>
        public  static Icon bmpidARGroupHeaderFooter = new()
        {
            {16,()=> CommandImages.bmpidARGroupHeaderFooter_16px },
            {24,()=> CommandImages.bmpidARGroupHeaderFooter_24px },
            {32,()=> CommandImages.bmpidARGroupHeaderFooter_32px },
            {48,()=> CommandImages.bmpidARGroupHeaderFooter_48px }
        };
        /// <summary>
        /// Clearing a chart and the chart wizard each get an Icon. The chart-type field at the end
        /// takes its images from a different resource class.
        /// </summary>
        public  static Icon CmdClearChart = new()
        {
            {16,()=> CommandImages.CmdClearChart_16px },
            {24,()=> CommandImages.CmdClearChart_24px },
            {32,()=> CommandImages.CmdClearChart_32px },
            {48,()=> CommandImages.CmdClearChart_48px }
        };
        public  static Icon CmdWizardChart = new()
        {
            {16,()=> CommandImages.CmdWizardChart_16px },
            {24,()=> CommandImages.CmdWizardChart_24px },
            {32,()=> CommandImages.CmdWizardChart_32px },
            {48,()=> CommandImages.CmdWizardChart_48px }
        };

        /// <summary>
        /// Inserting a section, row or column uses generic images, separate from the table-,
        /// Tablix- and report-section-specific fields above.
        /// </summary>
        public  static Icon CmdInsertSection = new()
        {
            {16,()=> CommandImages.CmdInsertSection_16px },
            {24,()=> CommandImages.CmdInsertSection_24px },
            {32,()=> CommandImages.CmdInsertSection_32px },
            {48,()=> CommandImages.CmdInsertSection_48px }
        };
        public  static Icon CmdInsertRow = new()
        {
            {16,()=> CommandImages.CmdInsertRow_16px },
            {24,()=> CommandImages.CmdInsertRow_24px },
            {32,()=> CommandImages.CmdInsertRow_32px },
            {48,()=> CommandImages.CmdInsertRow_48px }
        };
        public  static Icon CmdInsertColumn = new()
        {
            {16,()=> CommandImages.CmdInsertColumn_16px },
            {24,()=> CommandImages.CmdInsertColumn_24px },
            {32,()=> CommandImages.CmdInsertColumn_32px },
            {48,()=> CommandImages.CmdInsertColumn_48px }
        };
        /// <summary>
        /// The Tablix total icon is separate from the row and column total fields and from
        /// bmpidMatrixSubtotal.
        /// </summary>
        public  static Icon CmdTablixTotal = new()
        {
            {16,()=> CommandImages.CmdTablixTotal_16px },
            {24,()=> CommandImages.CmdTablixTotal_24px },
            {32,()=> CommandImages.CmdTablixTotal_32px },
            {48,()=> CommandImages.CmdTablixTotal_48px }
        };
        /// <summary>
        /// Unlike every other field, these lambdas read Resources.Toolbox.ToolboxResources instead
        /// of CommandImages, so this Icon shares those properties with any other code that reads
        /// them. Key 48, for example, returns ReportItems_Chart_Definition_Chart_48px. Editing
        /// CommandImages resources has no effect on this field.
        /// </summary>
        public static Icon CmdDVChartType = new()
        {
            {16, ()=> Resources.Toolbox.ToolboxResources.ReportItems_Chart_Definition_Chart_16px },
            {24, ()=> Resources.Toolbox.ToolboxResources.ReportItems_Chart_Definition_Chart_24px},
            {32, ()=> Resources.Toolbox.ToolboxResources.ReportItems_Chart_Definition_Chart_32px },
            {48, ()=> Resources.Toolbox.ToolboxResources.ReportItems_Chart_Definition_Chart_48px }
        };
    }
}
