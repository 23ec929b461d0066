using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Item that contains text.
    /// </summary>
    public abstract class TextItem : ReportItem
    {
        #region Constructors & Destructor 
        /// <exclude />
        protected TextItem()
        {
            //Set required values
            this.Value = ExpressionInfo.EmptyString;
            this.DataElementStyle = DataElementStyle.Auto;

            // Both the value and its default are set to true, so keeping together counts as the
            // unchanged default state.
            this.KeepTogether = true;
            this.KeepTogetherDefault = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the text to display in the item.
        /// </summary>
        public ExpressionInfo Value { get; set; }

        /// <summary>
        /// Gets or sets the CSS class names that HTML output gives the item (kept in the model only).
        /// </summary>
        public ExpressionInfo CustomCSSClasses { get; set; }

        /// <summary>
        /// Gets or sets the setting that defines whether the output renders as an element. 
        /// </summary>
        /// <remarks>
        /// When Data Element Style is Auto, a calculated or fixed value is 
        /// rendered as attribute (inline) and a dataset field is rendered 
        /// as an element if and only if:
        /// * the dataset field has a column name, and
        /// * the column name adheres to the syntax defined in RFC 7950 for element identifiers;
        /// otherwise, it is rendered inline.
        /// Use AttributeNormal to specify a value is rendered inline without 
        /// regard to its value or type.
        /// Use ElementNormal to specify a value is rendered as an element 
        /// when it contains a value without regard to its source or type.
        /// Use Omit to specify a value is excluded without regard to its value or type.
        /// If not specified, this defaults to Auto.
        /// Data Element Style is valid only as a direct child of a Textbox, 
        /// CustomReportItem, or a Subreport data region.
        /// </remarks>
        public DataElementStyle DataElementStyle
        {
            get { return this._dataElementStyle; }
            set
            {
                // Values outside the enum are rejected here, before being stored, so the field
                // only ever holds defined members.
                ReportValidator.ValidateEnum(value, typeof(DataElementStyle));
                this._dataElementStyle = value;
            }
        }
        #endregion

        /// <summary>
        /// Starts at default(DataElementStyle), but the constructor sets it to Auto before anyone
        /// can read it.
        /// </summary>
        private DataElementStyle _dataElementStyle;

    }
}
