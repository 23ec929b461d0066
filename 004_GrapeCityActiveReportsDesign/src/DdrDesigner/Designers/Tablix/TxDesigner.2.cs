/*
 * Builds the property-grid designer for a tablix region. The constructor wraps each part of the
 * model in its own designer or collection: the corner, the column and row hierarchies, the body,
 * the filters, the sorting, the dataset parameters and the style. It then registers the properties
 * that can be browsed. Reset brings those wrappers back in line with a model and then
 * reinitializes the text box designers of every cell it can reach. FixedSize has no storage of its
 * own and always reads and writes through the owning TablixDesigner.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>
	/// Designer for tablix region.
	/// </summary>
	internal sealed partial class TxDesigner : ItemDesignerBase<PageReportModel.Tablix>
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="TxDesigner"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="tablix"/> or <paramref name="designer"/> is null.</exception>
        public TxDesigner(PageReportModel.Tablix tablix, TablixDesigner designer)
            : base(tablix)
        {
			// Every later step reads parts of tablix, so a null model is rejected before any
			// member is accessed.
			if (tablix == null)
				throw new ArgumentNullException(nameof(tablix));
            _designer = designer ?? throw new ArgumentNullException(nameof(designer));
            Site = tablix.Site;
            // Computed once and shared by both hierarchy designers. Their second argument is false
            // for the column hierarchy and true for the row hierarchy.
            var isDash = tablix.IsDashboardReport();
            Corner = new TxCornerDesigner(tablix.TablixCorner);
            ColumnHierarchy = new TxHierarchyDesigner(tablix.TablixColumnHierarchy, false, isDash);
            RowHierarchy = new TxHierarchyDesigner(tablix.TablixRowHierarchy, true, isDash);
            Body = new TxBodyDesigner(tablix.TablixBody);
            this.Filters = new FilterCollection(tablix.Filters);
            this.SortExpressions = new SortingCollection(tablix.Sorting);
            this.DataSetParameters = new DatasetParameterCollection(tablix.DataSetParameters);
            // The style designer is built from the static _styles list, which the static
            // constructor has already filled. SetRdl2008 is applied before RegisterStyles exposes
            // those style entries on this designer.
            Style = new StyleDesigner(tablix.Style, tablix, _styles);
            Style.SetRdl2008();
			RegisterStyles(this, Style, _styles);
            AddProperties(tablix);
        }

        /// <summary>
        /// Resets the designer.
        /// </summary>
        /// <param name="tx">The component to initialize from.</param>
        public void Reset(PageReportModel.Tablix tx)
        {
            // The four part designers reset without arguments. Only the filter, sorting and
            // parameter collections are reinitialized from tx.
            Corner.Reset();
            ColumnHierarchy.Reset();
            RowHierarchy.Reset();
            Body.Reset();
            this.Filters.Initialize(tx.Filters);
            this.SortExpressions.Initialize(tx.Sorting);
            this.DataSetParameters.Initialize(tx.DataSetParameters);
			// Runs last, so the cell walk sees the body, corner and hierarchies as they stand
			// after their own resets.
			ResetCellContents();
        }

        public override bool SkipComponentChanged => true;

        /// <summary>
        /// Gets or sets the logical size of the DDI report when the option to be fixed on the page is enabled.
        /// </summary>
        public DesignSize FixedSize
        {
            // Delegates to _designer, which the constructor guarantees is non-null.
            get => _designer.FixedSize;
            set => _designer.FixedSize = value;
        }

        // Add all properties for component.
        private void AddProperties(PageReportModel.Tablix tablix)
        {
            // The first argument to AddProperty picks the owner. It is tablix for properties
            // stored on the model, and this for designer-side wrappers such as Filters,
            // SortExpressions, DataSetParameters and FixedSize.
            AddProperty(tablix, x => x.DataSetName, Categories.Data,
				Attributes.Get<TypeConverterAttribute>(typeof(DataSetNameConverter)));
            AddProperty(tablix, x => x.NoRows, Categories.Data,
				Attributes.Get<TypeConverterAttribute>(typeof(StringExpressionInfoConverter)));
            AddProperty(this, x => x.Filters, Categories.Data);
            AddProperty(this, x => x.SortExpressions, Categories.Data,
                new EditorAttribute(typeof(SortExpressionsCollectionEditor), typeof(UITypeEditor)));
            AddProperty(tablix, x => x.LayoutDirection, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.LayoutDirection));
            AddProperty(tablix, x => x.GroupsBeforeRowHeaders, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.GroupsBeforeRowHeaders));
            // In dashboard reports the properties in this block are not registered at all, so they
            // are absent rather than just hidden.
            if (!tablix.IsDashboardReport()) //Keep properties only for ActiveReports document.
            {
                AddProperty(tablix, x => x.RepeatColumnHeaders, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatColumnHeaders));
                AddProperty(tablix, x => x.RepeatRowHeaders, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatRowHeaders));
                AddProperty(tablix, x => x.KeepTogether, Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.KeepTogether));
                AddProperty(tablix, x => x.PageBreakAtStart, new DescriptionAttribute(Resources.Ddr.Resources.PropertyPageBreakAtTablixStartDescription), Categories.Layout,
                    Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.PageBreakAtStart));
                AddProperty(tablix, x => x.PageBreakAtEnd, new DescriptionAttribute(Resources.Ddr.Resources.PropertyPageBreakAtTablixEndDescription), Categories.Layout,
                    Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.PageBreakAtEnd));
                AddProperty(tablix, x => x.NewPage, new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage), new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription),
                    Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.NewPage));
                AddProperty(tablix, x => x.NewSection, Categories.Data);
            }
            // OverflowName, FixedSize and RepeatToFill carry FplOnlyAttribute, while FrozenRows
            // and FrozenColumns carry CplOnlyAttribute. Whatever reads these markers decides where
            // each property applies.
            AddProperty(tablix, x => x.OverflowName, Categories.Data,
				Attributes.Get<Type, TypeConverterAttribute>(typeof(OverflowNameConverter)),
				new FplOnlyAttribute());
            AddProperty(this, x => x.FixedSize, Categories.Layout, Attributes.Get<TypeConverterAttribute>(typeof(SizeRootConverter)), new FplOnlyAttribute());
            AddProperty(tablix, x => x.FrozenRows, Categories.Appearance, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.FrozenRows), new CplOnlyAttribute());
            AddProperty(tablix, x => x.FrozenColumns, Categories.Appearance, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.FrozenColumns), new CplOnlyAttribute());
            AddProperty(this, x => x.DataSetParameters, Categories.Data);
			AddProperty(tablix, x => x.RepeatToFill, Categories.Layout,
				Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.RepeatToFill),
				new FplOnlyAttribute(),
				new DescriptionAttribute(Resources.CommonResources.PropertyRepeatToFillTablixDescription));
			// The structural parts are registered with BrowsableAttribute.No. They stay reachable
			// through the descriptor but do not appear in the property grid.
			AddProperty(this, x => x.Corner, System.ComponentModel.BrowsableAttribute.No);
            AddProperty(this, x => x.ColumnHierarchy, System.ComponentModel.BrowsableAttribute.No);
            AddProperty(this, x => x.RowHierarchy, System.ComponentModel.BrowsableAttribute.No);
            AddProperty(this, x => x.Body, System.ComponentModel.BrowsableAttribute.No);
            AddProperty(tablix, x => x.PageName, Categories.Misc, Attributes.Get<TypeConverterAttribute>(typeof(StringExpressionInfoConverter)));
        }

        #region Empty Cells

        /// <summary>
        /// The static constructor runs before the first instance is created, so _styles is
        /// populated before any instance constructor passes it to StyleDesigner and RegisterStyles.
        /// </summary>
        static TxDesigner()
        {
            _styles = new[]
            {
                Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth,
                Styles.Font, Styles.Padding, Styles.Format, Styles.TextDecoration, Styles.TextAlign, Styles.VerticalAlign,
                Styles.Color, Styles.Direction, Styles.WritingMode, Styles.Language, Styles.UnicodeBiDi, Styles.Calendar,
                Styles.NumeralLanguage, Styles.NumeralVariant, Styles.StyleName
            };
        }

		private void ResetCellContents()
		{
			// GetAllCells yields null for any cell whose contents, component or report item is
			// missing, so those entries are skipped. The as cast means only items whose designer
			// is a TextBoxDesigner get reinitialized, and every other designer is ignored.
			foreach (PageReportModel.ReportItem reportItem in GetAllCells())
			{
				if (reportItem == null) continue;
				TextBoxDesigner textBoxDesigner = _designer.Host.GetDesigner(reportItem) as TextBoxDesigner;
				textBoxDesigner?.Reinitialize();
			}
		}

		/// <summary>
		/// A lazy iterator that is evaluated only while ResetCellContents enumerates it. The order
		/// is body cells row by row, then corner cells, then column-hierarchy headers, then
		/// row-hierarchy headers. For example, a 2×3 body and a 1×1 corner give six body entries,
		/// then one corner entry, then the header entries.
		/// </summary>
		private IEnumerable<PageReportModel.ReportItem> GetAllCells()
		{
			foreach (var row in Body.BodyRows)
			{
				foreach (var cell in row.Cells)
				{
					yield return cell.CellContents?.Component?.ReportItem;
				}
			}

			foreach (var row in Corner.CornerRows)
			{
				foreach (var cell in row.CornerCells)
				{
					yield return cell.CellContents?.Component?.ReportItem;
				}
			}

			// Header cells live on hierarchy members rather than in rows, so they are gathered by
			// the recursive walk below.
			foreach (var cell in GetMemberCells(ColumnHierarchy.Component.TablixMembers))
				yield return cell;

			foreach (var cell in GetMemberCells(RowHierarchy.Component.TablixMembers))
				yield return cell;
		}

		/// <summary>
		/// Depth-first, pre-order walk. Each member's own header is yielded before the headers of
		/// its descendants. A member without a header adds nothing itself, but its children are
		/// still visited. For example, member A (with a header) has children B (with a header) and
		/// C (no header). C has a child D (with a header). The walk yields A, B, D.
		/// </summary>
		private IEnumerable<ReportItem> GetMemberCells(IEnumerable<PageReportModel.TablixMember> members)
		{
			foreach (var member in members)
			{
				if (member.TablixHeader != null)
				{
					// Header contents are read directly through CellContents?.ReportItem, with no
					// Component step as in body and corner cells. A header with empty contents
					// yields null.
					yield return member.TablixHeader.CellContents?.ReportItem;
				}

				foreach (var cell in GetMemberCells(member.TablixMembers))
					yield return cell;
			}
		}
		#endregion
    }
}
