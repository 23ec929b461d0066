using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// The container type <see cref="ReportItem"/> within a report definition. A container can be used to group controls. 
	/// </summary>
	[ToolboxItem(false), LocalizedDisplayName("ContainerDisplayName")]
	public sealed  class Container : ShapeBase, IRdlContainer
	{
		/// <summary>
		/// Gets or sets a string value for specifying the name of page to be inserted.
		/// </summary>
		/// <value>The page name.</value>
		public ExpressionInfo PageName { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Both page-break flags start false, and NewPage starts at the default StartNewPage value.
		/// </summary>
		bool _pageBreakAtStart;
		bool _pageBreakAtEnd;
		StartNewPage _startNewPage;


		private bool _sorted;
		/// <summary>
		/// CanGrow starts true, but Overflow keeps its own default. The two are linked only when
		/// CanGrow is assigned true.
		/// </summary>
		private bool _canGrow = true;
		private ReportItemCollection _reportItems = new ReportItemCollection();

		/// <summary>
		/// Initializes a new instance of the <see cref="Container" /> class.
		/// </summary>
		public Container()
		{
			// New containers are rounded rectangles kept together, and KeepTogetherDefault is set
			// to the same value.
			this.ShapeStyle = (ExpressionInfo)"RoundRect";
			this.KeepTogether = true;
			this.KeepTogetherDefault = true;
			// The handler reparents each added item and marks the collection unsorted.
			this._reportItems.ItemAdded += new ReportItemCollectionEventHandler(_reportItems_ItemAdded);
		}

		private void _reportItems_ItemAdded(object sender, ReportItemCollectionEventArgs e)
		{
			// Any addition invalidates an earlier sort, so SortReportItems must sort again.
			this._sorted = false;
			e.Value.Parent = this;
		}

		/// <summary>
		/// Gets all of the <see cref="ReportItem"/> objects that reside inside this container.
		/// </summary>
		/// <value>The report items.</value>
		public ReportItemCollection ReportItems
		{
			// SortReportItems passes this field by ref. Hold on to the result only until the next
			// sort.
			get { return _reportItems; }
		}

		/// <summary>
		/// Sort all of the <see cref="ReportItem"/> objects that reside inside this container by
		/// son-scope dependency.
		/// </summary>
		public void SortReportItems()
		{
			//sort ReportItems by Dependency scopes
			RomUtils.SortReportItems(new ReportItemCollectionEventHandler(_reportItems_ItemAdded),
				 ref _reportItems, ref _sorted);
		}


		/// <summary>
		/// Causes a drawing surface's print operation to break to a new printed page 
		/// before this report. Note the drawing surface will ignore page breaks which
		/// result from drawing off of the right side of the page; in such cases
		/// only intentional soft-page breaks will occur.
		/// </summary>
		/// <value>The page break at start.</value>
		public bool PageBreakAtStart
		{
			get { return _pageBreakAtStart; }
			set { _pageBreakAtStart = value; }
		}

		/// <summary>
		/// Causes preview to break to a new printed page after this report.
		///  Note the drawing surface will ignore page breaks which result from
		///  drawing off of the right side of the page; in such cases only intentional
		/// soft-page breaks will occur.
		/// </summary>
		/// <value>The page break at end.</value>
		public bool PageBreakAtEnd
		{
			get { return _pageBreakAtEnd; }
			set { _pageBreakAtEnd = value; }
		}

		

		/// <summary>
		/// Gets or sets whether the control should start a new page when this page is active.
		/// </summary>
		/// <value>The new page.</value>
		public StartNewPage NewPage
		{
			get { return _startNewPage; }
			set { _startNewPage = value; }
		}
		/// <summary>
		/// Gets or sets whether this container can expand vertically if its contents grows.
		/// </summary>
		/// <value> <b>true</b> if this container can grow, <b>false</b> otherwise.</value>
		[Obsolete("Use Overflow.Grow instead")]
		public bool CanGrow
		{
			get { return _canGrow; }
			set
			{
				_canGrow = value;
				// Setting true forces Overflow to Grow. Setting false leaves Overflow as it was.
				if (_canGrow)
					this.Overflow = Overflow.Grow;
			}
		}

		/// <summary>
		/// Gets or sets the overflow attribute.
		/// </summary>
		/// <value>The attribute value.</value>
		public Overflow Overflow { get; set; }

		/// <summary>
		/// Gets a collection of report components in this container (Read Only).
		/// </summary>
		/// <value>The components.</value>
		public ReportComponentCollection Components
		{
			get
			{
                // A new array is built on each call, with items in the current collection order.
                IReportComponent[] reportItems = this.ReportItems.ToArray();
                return new ReportComponentCollection(reportItems);
			}
		}

		/// <summary>
		/// Validates this object model according to the specification.
		/// </summary>
		/// <param name="context">The context <see cref="ValidationContext"/>, which contains intermediate state for all validations which can be used to check the object model. </param>
		/// <returns>An array of validation conditions (<see cref="ValidationEntry"/>). This is not null.</returns>
		public override ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> validationErrors = new List<ValidationEntry>();

			// An empty container that carries a page break is reported only as Information.
			if (this.ReportItems.Count == 0 && (this.PageBreakAtEnd || this.PageBreakAtStart))
			{
				string errKey = Resources.ValidationEmptyRectangle;
				// The message receives "Rectangle" as the element label and this container's Name.
				string errMsg = String.Format(errKey, "Rectangle", this.Name);
				validationErrors.Add(new ValidationEntry(Severity.Information, errMsg, this));
			}

			// The limit is half the shorter side. A 2in by 1in container is 2880 by 1440 twips,
			// which allows a radius of at most 720.
			double maxRadius = Math.Min(this.Width.ToTwips(), this.Height.ToTwips()) / 2;

            foreach( var e in this.RoundingRadius.GetExpressions( ) )
            {
                if( e != null )
                {
                    // Only constant, non-empty radius expressions can be measured at design time.
                    // Data-bound radii are skipped.
                    if( e.IsConstant && !e.IsEmptyString )
                    {
                        var valObj = e.EvalConst( false );
                        if( valObj != null )
                        {
                            var stringvalue = valObj.ToString( );
                            // The value is trimmed before conversion to Length. An empty string is
                            // never converted.
                            if( stringvalue.Length > 0 )
                                if( ( (Length)stringvalue.Trim( ) ).ToTwips( ) > maxRadius )
                                {
                                    string errMsg = String.Format( Resources.ValidationRectangleHighRadius, this.Name );
                                    validationErrors.Add( new ValidationEntry( Severity.Warning, errMsg, this ) );
                                    // At most one radius warning per container, however many
                                    // corners exceed the limit.
                                    break;
                                }
                        }
                    }
                }
            }

			// Radius expression checks run whether or not the size warning was raised.
			validationErrors.AddRange(this.RoundingRadius.Validate(context));

			validationErrors.AddRange(base.Validate(context));

			return validationErrors.ToArray();
		}

		/// <summary>
		/// Gets an array of <see cref="T:GrapeCity.Enterprise.Data.Expressions.ExpressionInfo"/>s referenced by this object, recursively.
		/// This method must return only the actual ExpressionInfo objects, and must not return
		/// null objects. If there are no <see cref="T:GrapeCity.Enterprise.Data.Expressions.ExpressionInfo"/>s referenced by this object,
		/// then this method must return the empty array.
		/// </summary>
		/// <returns>An array of ExpressionInfos for this object recursively.</returns>
		public override ExpressionInfo[] GetExpressions()
		{
			List<ExpressionInfo> inspectors = new List<ExpressionInfo>();
			inspectors.AddRange(base.GetExpressions());
			inspectors.AddRange(RoundingRadius.GetExpressions());

			// Nulls are dropped so callers receive only real expressions, as the doc comment
			// requires.
			return inspectors.Where(x=>x!=null).ToArray();
		}

		/// <summary>
		/// Consumes white space.
		/// </summary>
		/// <value><c>true</c> if [consume white space]; otherwise, <c>false</c>.</value>
		public bool ConsumeWhiteSpace { get; set; }
	}
}
