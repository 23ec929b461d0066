using System;
using System.Collections;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents a single cell in a Tablix Component
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [System.Diagnostics.DebuggerDisplay("{GetType().FullName,nq}, {CellContents.ReportItem.Name}")]
    public sealed class TablixCell : ReportComponent, IReportComponentContainer, IValidateable
    {
        /// <summary>
        /// Never assigned in the shown code, so it starts at the first MergePolicy member; the docs
        /// say EqualContents is implied when the value is not supplied.
        /// </summary>
        private CellContents _cellContents;
        private MergePolicy _autoMergeMode;
        internal static readonly string CellDataElementNameDefault = "Cell";
        /// <summary>
        /// Starts as "Cell" so a cell with no explicit name still gets an element name that
        /// Validate can check.
        /// </summary>
        private string _dataElementName = TablixCell.CellDataElementNameDefault;
        /// <summary>
        /// ContentsOnly is the documented value when the element is not supplied.
        /// </summary>
        private DataElementOutput _dataElementOutput = DataElementOutput.ContentsOnly;

        /// <summary>
        /// Constructor
        /// </summary>
        public TablixCell() { }

        /// <summary>
        /// Gets or sets the cell contents for this cell instance.
        /// </summary>
        /// <value>The cell contents.</value>
        public CellContents CellContents
        {
            get { return _cellContents; }
            set
            {
                // Detach the old contents first so a replaced CellContents no longer points back
                // at this cell.
                if (_cellContents != null)
                {
                    _cellContents.Parent = null;
                }
                _cellContents = value;
                // Null is allowed and leaves the cell empty; only non-null contents get this cell
                // as their parent.
                if (_cellContents != null)
                {
                    _cellContents.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name representing the contents of the cell
        /// </summary>
        /// <value>The name of the data element.</value>
        /// <remarks>When specified, this provides the name of the item to be rendered. 
        /// When Data Element Name is not specified, the default value Cell is assumed. 
        /// Use of the value Item is discouraged because of its special meaning in OData.
        /// If the Data Element Name starts with OData element characters, such as '@' or '$', 
        /// these are not included in the element name itself. They control whether the value 
        /// is rendered as an element, inline like an attribute, or omitted.
        /// If provided, the Data Element Name must adhere to the syntax defined in RFC 7950 
        /// for element identifiers. If the name does not adhere to the syntax, the report 
        /// definition is invalid.</remarks>
        /// <example>
        /// <TablixCell>
        ///     <DataElementName>ProductDetail</DataElementName>
        ///     <CellContents>
        ///         <Textbox Name="textbox1">
        ///             <Value>=Sum(Fields!Quantity.Value)</Value>
        ///         </Textbox>
        ///     </CellContents>
        /// </TablixCell>
        /// </example>
        public string DataElementName
        {
            get { return _dataElementName; }
            set { _dataElementName = value; }
        }

        /// <summary>
        /// Gets or sets the setting that controls whether the DataElementName applies to the 
        /// container or the contents inside a container.
        /// </summary>
        /// <value>The data element output.</value>
        /// <remarks>If Data Element Output is not supplied, ContentsOnly is implied.
        /// Data Elements are typically used within an XML or OData conceptual schema.</remarks>
        /// <example>
        /// <TablixCell>
        ///     <DataElementName>ProductDetail</DataElementName>
        ///     <DataElementOutput>Output</DataElementOutput>
        ///     <CellContents>
        ///         <Textbox Name="textbox1">
        ///             <Value>=Fields!Quantity.Value</Value>
        ///         </Textbox>
        ///     </CellContents>
        /// </TablixCell>
        /// </example>
        public DataElementOutput DataElementOutput
        {
            get { return _dataElementOutput; }
            set { _dataElementOutput = value; }
        }

        /// <summary>
        /// Gets or sets whether the contents of this cell can be merged 
        /// during the rendering process with the contents of an adjacent cell. 
        /// The EqualContents mode merging specifies that cells with equal content 
        /// can be merged. With NoMerge, merging will not be considered for this cell.
        /// </summary>
        /// <value>The automatic merge mode.</value>
        /// <remarks>Available values described <see cref="MergePolicy">here</see>.
        /// If Auto Merge Mode is not supplied, EqualContents is implied.</remarks>
        /// <example>
        /// <TablixCell>
        ///     <AutoMergeMode>NoMerge</AutoMergeMode>
        ///     <CellContents>
        ///         <Textbox Name="textbox1">
        ///             <Value>=Fields!Quantity.Value</Value>
        ///         </Textbox>
        ///     </CellContents>
        /// </TablixCell>
        /// </example>
        public MergePolicy AutoMergeMode
        {
            get { return _autoMergeMode; }
            set { _autoMergeMode = value; }
        }

        #region IValidateable Members

        /// <inheritdoc/>
        /// <exclude />
        public ValidationEntry[] Validate(ValidationContext context)
        {
            // A null context is a caller error, not a validation finding, so it throws instead of
            // returning an entry.
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            ArrayList arrayList = new ArrayList();
            // The element name is only checked when the cell has contents; an empty cell is never
            // reported, even with a bad name.
            if (this.CellContents != null)
            {
                // The name must pass the CLR identifier check; null or empty names go to that
                // check as well.
                if (!GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportComponentValidation.IsValidCLRIdentifier(_dataElementName))
                {
                    string msg = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bppp;
                    arrayList.Add(new ValidationEntry(Severity.Error, msg, this));
                }
            }            
            // Returns an empty array, never null, when nothing is wrong.
            return (ValidationEntry[])arrayList.ToArray(typeof(ValidationEntry));
        }
        #endregion

        #region IReportComponentContainer
        /// <inheritdoc/>
        /// <exclude />
        public ReportComponentCollection Components
        {
            get
            {
                // A new collection is built on every read, so adding to or removing from it does
                // not change the cell; use CellContents for that.
                if (_cellContents != null)
                {
                    return new ReportComponentCollection(new IReportComponent[] { _cellContents });
                }
                else
                {
                    // An empty cell yields an empty collection rather than null, so callers can
                    // enumerate without a null check.
                    return new ReportComponentCollection(new IReportComponent[0]);
                }
            }
        }
        #endregion
    }
}
