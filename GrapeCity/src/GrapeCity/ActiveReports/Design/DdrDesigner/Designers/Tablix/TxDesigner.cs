/*
 * Builds the property-grid view of a tablix report item, together with designers for its corner,
 * column and row hierarchies and body. The constructor creates these from the model's sub-objects,
 * wraps filters, sorting and dataset parameters in collections, and builds a style designer. It
 * then registers each model or designer property with its category, converter, editor or
 * default-value attributes. The fixed size is not stored here; it is read from and written to the
 * owning TablixDesigner.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	// Provides a tablix designer.
	internal sealed class TxDesigner : ItemDesignerBase<PageReportModel.Tablix>
	{
		#region Fields

		// Stores the tablix designer.
		private readonly TablixDesigner _designer;
		#endregion

		#region Properties

		// Gets a value indicating whether to skip the component changed events.
		public override bool SkipComponentChanged
		{
			// Always true for this designer.
			get { return true; }
		}

		// Gets the corner designer.
		public TxCornerDesigner Corner { get; private set; }

		// Gets the column hierarchy designer.
		public TxHierarchyDesigner ColumnHierarchy { get; private set; }

		// Gets the row hierarchy designer.
		public TxHierarchyDesigner RowHierarchy { get; private set; }

		// Gets the body designer.
		public TxBodyDesigner Body { get; private set; }

		public FilterCollection Filters { get; private set; }

		public SortingCollection SortExpressions { get; private set; }

		public DatasetParameterCollection DataSetParameters { get; private set; }

		public StyleDesigner Style { get; private set; }

		#endregion

		#region FixedSize

		/// <summary>
		/// Pass-through to the TablixDesigner given to the constructor, so grid edits change the
		/// owning designer's fixed size directly.
		/// </summary>
		public DesignSize FixedSize
		{
			get { return _designer.FixedSize; }
			set { _designer.FixedSize = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Both arguments must be non-null. The tablix model supplies every sub-designer and
		/// property, and the TablixDesigner is kept only for FixedSize.
		/// </summary>
		public TxDesigner(PageReportModel.Tablix a, TablixDesigner b) : base(a)
		{
			if (a == null)
				throw new ArgumentNullException("tablix");
			if (b == null)
				throw new ArgumentNullException("designer");
			_designer = b;
			// Uses the model's site, so this designer resolves services through the same container
			// as the tablix.
			Site = a.Site;
			Corner = new TxCornerDesigner(a.TablixCorner);
			// The flag separates the column hierarchy (false) from the row hierarchy (true).
			ColumnHierarchy = new TxHierarchyDesigner(a.TablixColumnHierarchy, false);
			RowHierarchy = new TxHierarchyDesigner(a.TablixRowHierarchy, true);
			Body = new TxBodyDesigner(a.TablixBody);
			// Filters, sorting and dataset parameters are wrapped so they can be registered below
			// as properties of this designer.
			Filters = new FilterCollection(a.Filters);
			SortExpressions = new SortingCollection(a.Sorting);
			DataSetParameters = new DatasetParameterCollection(a.DataSetParameters);
			// The same style set goes to the style designer and to RegisterStyles, so the style
			// properties shown match those the style designer handles.
			var requiredStyles = new[]
			{
				Styles.BackgroundColor,
				Styles.BackgroundImage,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.Font,
				Styles.Padding,
				Styles.Format,
				Styles.TextDecoration,
				Styles.TextAlign,
				Styles.VerticalAlign,
				Styles.Color,
				Styles.Direction,
				Styles.WritingMode,
				Styles.Language,
				Styles.UnicodeBiDi,
				Styles.Calendar,
				Styles.NumeralLanguage,
				Styles.NumeralVariant,
				Styles.StyleName
			};
			Style = new StyleDesigner(a.Style, a, requiredStyles);
			// Put into RDL 2008 mode before its properties are registered on this designer.
			Style.SetRdl2008();
			RegisterStyles(this, Style, requiredStyles);
			AddProperty(a, x => x.DataSetName, Categories.Data, Attributes.Get<TypeConverterAttribute>(typeof (DataSetNameConverter)));
			AddProperty(a, x => x.NoRows, Categories.Data, Attributes.Get<TypeConverterAttribute>(typeof (StringExpressionInfoConverter)));
			AddProperty(this, x => x.Filters, Categories.Data);
			AddProperty(this, x => x.SortExpressions, Categories.Data, new EditorAttribute(typeof(SortExpressionsCollectionEditor), typeof(UITypeEditor)));
			AddProperty(a, x => x.LayoutDirection, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.LayoutDirection));
			AddProperty(a, x => x.RepeatColumnHeaders, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatColumnHeaders));
			AddProperty(a, x => x.RepeatRowHeaders, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatRowHeaders));
			AddProperty(a, x => x.GroupsBeforeRowHeaders, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.GroupsBeforeRowHeaders));
			AddProperty(a, x => x.KeepTogether, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.KeepTogether));

			// Page-break-at-start and page-break-at-end are left out for dashboard reports. Every
			// other property is added in both cases.
			if (!a.IsDashboardReport())
			{
				AddProperty(a, x => x.PageBreakAtStart, new DescriptionAttribute(Resources.Ddr.Resources.PropertyPageBreakAtTablixStartDescription), Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.PageBreakAtStart));
				AddProperty(a, x => x.PageBreakAtEnd, new DescriptionAttribute(Resources.Ddr.Resources.PropertyPageBreakAtTablixEndDescription), Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.PageBreakAtEnd));
			}

			AddProperty(a, x => x.NewPage, new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage), new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription), Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.NewPage));
			// FplOnlyAttribute and CplOnlyAttribute tag properties that apply to only one layout
			// kind, such as overflow name, fixed size, repeat-to-fill and frozen rows and columns.
			AddProperty(a, x => x.OverflowName, Categories.Data, Attributes.Get<Type, TypeConverterAttribute>(typeof(OverflowNameConverter)), new FplOnlyAttribute());
			AddProperty(a, x => x.NewSection, Categories.Data);
			AddProperty(this, x => x.FixedSize, Categories.Layout, Attributes.Get<TypeConverterAttribute>(typeof(SizeRootConverter)), new FplOnlyAttribute());
			AddProperty(a, x => x.FrozenRows, Categories.Appearance, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.FrozenRows), new CplOnlyAttribute());
			AddProperty(a, x => x.FrozenColumns, Categories.Appearance, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.FrozenColumns), new CplOnlyAttribute());
			AddProperty(this, x => x.DataSetParameters, Categories.Data);
			AddProperty(a, x => x.RepeatToFill, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatToFill), new FplOnlyAttribute(), new DescriptionAttribute(Resources.CommonResources.PropertyRepeatToFillTablixDescription));
			// Corner, hierarchies and body are reachable as properties but hidden from the
			// property grid by BrowsableAttribute.No.
			AddProperty(this, x => x.Corner, BrowsableAttribute.No);
			AddProperty(this, x => x.ColumnHierarchy, BrowsableAttribute.No);
			AddProperty(this, x => x.RowHierarchy, BrowsableAttribute.No);
			AddProperty(this, x => x.Body, BrowsableAttribute.No);
			AddProperty(a, x => x.PageName, Categories.Misc, Attributes.Get<TypeConverterAttribute>(typeof (StringExpressionInfoConverter)));
		}

		#endregion
	}
}
