using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using static GrapeCity.ActiveReports.PageReportModel.Validation.ValidationUtils;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;

namespace GrapeCity.ActiveReports.PageReportModel
{
	///<summary>
	/// This class represents a List Report Item in the Report Object Model.
	///</summary>
	[LocalizedDisplayName("ListDisplayName")]
	[ToolboxItem(false)]
    public sealed class List : DataRegion, IRdlContainer, IReportComponentContainer
	{
        private bool _sorted;
        private GrowDirection _growDirection;
        /// <summary>
        /// The default grouping exists from construction, but the setter accepts null, so Validate
        /// and GetExpressions check for it.
        /// </summary>
        private Grouping _grouping = new Grouping();
        private readonly SortByCollection _sorting = new SortByCollection();
        private ReportItemCollection _reportItems = new ReportItemCollection();
    
        private string _dataInstanceName = string.Empty;

        private DataElementOutput _dataInstanceElementOutput = DataElementOutput.Output;
        
        private int _rowsOrColumnsCount = 1;

        #region Constructors, and private methods

        public List()
        {
            // Every added item is given this list as parent and clears the sorted flag.
            _reportItems.ItemAdded += _reportItems_ItemAdded;

        }

        //Even when the list has been sorted, adding a other item could make it out of sorted order.
        //Assume, worst case, item was appended, and set flag to reflect that.
        private void _reportItems_ItemAdded(object sender, ReportItemCollectionEventArgs e)
        {
            _sorted = false;
            e.Value.Parent = this;
        }

        #endregion Constructors, and private methods

        #region Properties
        
        public Grouping Grouping
        {
            get { return _grouping; }
            set { _grouping = value; }
        }

        public SortByCollection Sorting { get { return _sorting; } }

        public ReportItemCollection ReportItems { get { return _reportItems; } }

        public void SortReportItems()
        {
			// The handler is passed along so that a rebuilt collection can keep the parent and
			// sorted-flag wiring.
			RomUtils.SortReportItems( _reportItems_ItemAdded, ref _reportItems, ref _sorted );
        }

		/// <summary>
		/// The DataInstanceName element specifies a name to use for the List content. If not an empty string,
		/// this name will be used in place of this List name in XML output. This element is only valid when also
		/// specifying DataElementOutputValue.Output.
		/// </summary>
		public string DataInstanceName
		{
		    get { return _dataInstanceName; }

		    set
		    {
                // Null is stored as an empty string so readers never see null.
                if ( value == null ) 
                    value = "";
		        _dataInstanceName = value;
		    }
		}

        /// <summary>
        /// The ConsumeWhitespace element specifies whether incidental whitespace should be ignored when inferring schema.
        /// </summary>
        public bool ConsumeWhiteSpace { get; set; }

		/// <summary>
		/// Specifies optional limits to the number of rows or columns to be displayed in the list.
		/// If the element is unspecified, no such restrictions apply (implicitly, infinite rows or columns may be generated).
		/// </summary>
		public int RowsOrColumnsCount
		{
            get { return _rowsOrColumnsCount; }
           
		    set
		    {
		        // Only 1 through 1000 are accepted; out-of-range values leave the old count.
		        ValidateInteger( value, 1, 1000 );
		        _rowsOrColumnsCount = value;
		    }
		}

        public GrowDirection GrowDirection
        {
            get { return _growDirection; }
            set { _growDirection = value; }
        }

        /// <summary>
        /// The DataElementOutputValue element specifies whether to output a containing XML element for this List, 
        /// with a child XML element for each row of data. If false (NoOutput), 
        /// the List is not contained for XML purposes and each row becomes a child XML element of the parent (or report) element.
        /// </summary>
        public DataElementOutput DataInstanceElementOutput
		{
            get { return _dataInstanceElementOutput; }

            set
            {
                ValidateEnum( value, typeof (DataElementOutput) );
                _dataInstanceElementOutput = value;
            }
		}
        #endregion

        #region IRdlContainer, IReportComponentContainer, IScopeDefinition Members

        public ReportComponentCollection Components
        {
            get
            {
                // A snapshot is taken, so later changes to ReportItems are not reflected in a
                // collection already returned.
                var items = ReportItems.ToArray();
                return new ReportComponentCollection( items );
            }
        }

        public override IEnumerable ChildScopes
        {
            get { return ReportItemsInScope.OfType<IScopeDefinition>(); }
        }

        public override IEnumerable ReportItemsInScope
        {
            get { return RomUtils.GetReportItemsFromScopeRecursively( ReportItems ); }
        }

        #endregion


		/// <summary>
		/// Validate that reportItems will fit in the list.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override ValidationEntry[] Validate( ValidationContext context )
		{
			if ( context == null )
				throw new ArgumentNullException( "context" );

			var entries = new List<ValidationEntry>();

		    if ( ExpressionValidator.IsGroupNameRequired( this ) )
		    {
		        if ( Grouping != null && Grouping.Name.Length == 0 )
		        {
		            var ex = ValidationReportException.DataRegionWithNoGrouping( Name );
		            entries.Add( new ValidationEntry( Severity.Error, ex.Message, ex, this ) );
		        }
		    }

            // Comparing to Empty acts as comparing to 0 twips, so only positive sizes are checked.
            if ( ReportItems.Count > 0 && Width > Length.Empty && Height > Length.Empty )
            {
                // Row growth splits the height by the count and column growth splits the width.
                // With 6in and 3 columns each cell is 2in wide.
                var listInnerWidth = GrowDirection == GrowDirection.Row || GrowDirection == GrowDirection.RowReverse ?
                    Width : Length.DivideBy( Width, RowsOrColumnsCount );
                var listInnerHeight = GrowDirection == GrowDirection.Row || GrowDirection == GrowDirection.RowReverse ?
                    Length.DivideBy( Height, RowsOrColumnsCount ) : Height;
                foreach ( ReportItem ri in ReportItems )
                {
                // Whole twips are compared, so overruns under one twip are ignored.
                if ( (int) ( ri.Left + ri.Width ).ToTwips() <= (int) listInnerWidth.ToTwips() && (int) ( ri.Top + ri.Height ).ToTwips() <= (int) listInnerHeight.ToTwips() )
                    {
                        continue;
                    }
                    string s = string.Format( Resources.gr_ListItemBoundingBoxExceedsList, ri.Name, Name );
                    entries.Add( new ValidationEntry( Severity.Error, s, new InvalidOperationException(s), this ) );
                    // Only the first item that does not fit is reported.
                    break;
                }
            }
            if ( ReportItems.Count == 0 )
			{
                if ( PageBreakAtEnd || PageBreakAtStart )
                {
                    var s = string.Format( Resources.gr_PageAtStartAndEndAreNotSupported, GetType().Name, Name );
                    entries.Add( new ValidationEntry( Severity.Information, s,  this ) );
                }
		    }

		    var hasGrouping = Grouping != null && Grouping.GroupExpressions.Count > 0;
		    if ( NewSection )
            {
                string sic = ExpressionValidator.GetNewSectionConflict(this);
                if ( !string.IsNullOrEmpty( sic ) )
                {
                    string s = String.Format( Resources.gf_ListHasSameValueAs, Name, sic );
                    entries.Add( new ValidationEntry( Severity.Information, s,  this ) );
                }

                if ( hasGrouping && Grouping.NewSection )
                {
                    string s = String.Format( Resources.gr_NewSectionIsIgnored, Name, Grouping.Name );
                    entries.Add( new ValidationEntry( Severity.Information, s,  this ) );
                }
            }
            if ( ExpressionValidator.IsPageBreakIgnored( this ) )
		    {
		        if ( PageBreakAtEnd || PageBreakAtStart )
		        {
		            string s = string.Format( Resources.gr_PageAtStartAndEndAreNotSupported, GetType(), Name );
		            entries.Add( new ValidationEntry( Severity.Information, s,  this ) );
		        }
		    }
            
            if ( hasGrouping )
            {
                entries.AddRange( Grouping.Validate( context ) );
			}
            
            foreach ( SortBy sortBy in Sorting )
			{
				entries.AddRange( sortBy.Validate( context ) );
			}

			// Base results come last, after the list's own entries.
			entries.AddRange( base.Validate( context ) );
            return entries.ToArray();
        }

        public override ExpressionInfo[] GetExpressions()
        {
            var result = base.GetExpressions().Concat( Sorting.Select( s => s.SortExpression ) );
            var groupingExpressions = Grouping == null ? Enumerable.Empty<ExpressionInfo>() : Grouping.GetExpressions();
            // Null expressions from base, sorting or grouping are dropped.
            return result.Concat( groupingExpressions ).Where(x => !(x is null)).ToArray();
        }

    }
}
