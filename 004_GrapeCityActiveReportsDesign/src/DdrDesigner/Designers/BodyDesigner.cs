/*
 * Designs the body section of a page report. The designer wraps the Body model with shadow
 * properties (Size for dashboards, Columns, ColumnSpacing) that BodyActionList exposes. A
 * StyleDesigner handles five background and border styles. Layout treats a multi-column page as
 * the panel width repeated Columns times, with the column spacing between columns.
 * SetFixedPageSize overrides the width and height the designer reports and refreshes the root
 * report designer's UI. The Columns and ColumnSpacing setters read ComponentWidth before changing
 * the page and reapply that width afterwards.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed partial class BodyDesigner : SectionDesigner
	{
		private static readonly Styles[] StylesArray =
		{
			Styles.BackgroundColor,
			Styles.BackgroundImage,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth
		};

		private static readonly Length WidthMax = new Length("160in");
		private static readonly Length HeightMax = new Length("340in");

		private StyleDesigner _styleDesigner;
		private Length? _activePageWidth;
		private Length? _activePageHeight;

		public override void Initialize(IComponent component)
		{
			// base.Initialize must run first, since Component, used by every later step, comes
			// from it.
			base.Initialize(component);
			InitializeShadowProperties();
			AddShadowProperty(component);
			_styleDesigner = new StyleDesigner(Component.Style, Component, StyleProperties);
			RegisterStyles(Component);
			ActionLists.Add(new BodyActionList(this));
		}

		/// <summary>
		/// A fixed page size, once set, takes precedence over the model's height and the base
		/// width.
		/// </summary>
		public override PageReportModel.Length ComponentHeight => _activePageHeight ?? Component.Height;

		public override PageReportModel.Length ComponentWidth => _activePageWidth ?? base.ComponentWidth;

		public void SetFixedPageSize(PageReportModel.Length pageWidth, PageReportModel.Length pageHeight)
		{
			_activePageWidth = pageWidth;
			_activePageHeight = pageHeight;

			IDesignerHost host = GetDesignerHost();
			if (host?.RootComponent != null)
			{
				ReportDefinitionDesigner? rootDesigner = host.GetDesigner(host.RootComponent) as IRootDesigner as ReportDefinitionDesigner;
				if (rootDesigner is not null)
					rootDesigner.UpdateUI();
			}
		}

		public new PageReportModel.Body Component => base.Component as PageReportModel.Body;
		protected override string InternalName => "Body";

		public override Styles[] StyleProperties => StylesArray;

		internal override StyleDesigner StyleDesigner => _styleDesigner;

		protected internal override DesignSize MaximalSize => new DesignSize(WidthMax, HeightMax);

		/// <summary>
		/// Add ShadowProperty ComponentSize for Dashboards reports.
		/// </summary>
		/// <param name="component">Ddr component.</param>
		private void AddShadowProperty(System.ComponentModel.IComponent component)
		{
			// The Size shadow property is added only for dashboard reports and is hidden from
			// property browsing.
			if (DesignerHelper.IsDashboardReport(component))
			{
				ShadowProperties["ComponentSize"] =
					new ShadowProperty(
						TypeDescriptor.CreateProperty(
						typeof(BodyDesigner),
						"ComponentSize",
						typeof(DesignSize),
						new Attribute[]
						{
							new BrowsableAttribute(false),
							new DisplayNameAttribute(Resources.Ddr.Resources.PropertySize),
							new DescriptionAttribute((Resources.Ddr.Resources.PropertySizeDescription))
						}),
						Resources.Ddr.Resources.PropertySize,
						false);
			}
		}

		protected override bool ShouldAddUndoUnit(ComponentChangedEventArgs e)
		{
			// For FPL reports, changes to ComponentSize do not create undo units.
			return base.ShouldAddUndoUnit(e) &&
					(
						!DesignerHelper.IsFplReport(Component)
						||
						!e.Member.Name.Equals("ComponentSize")
					);
		}

#pragma warning restore IDE0060

		[ShadowProperty(nameof(Resources.Ddr.Resources.PropertySize), nameof(Resources.Ddr.Resources.PropertySizeDescription))]
		[Category("Layout")]
		[DisplayName("Size")]
#pragma warning restore IDE0051
		private DesignSize ComponentSize
		{
			get
			{
				return new DesignSize(this.ComponentWidth, Component.Height);
			}
			set
			{
				// Outside undo or redo, the size is clamped by ValidateMinBounds and the width by
				// ValidateReportWidth. During undo, the stored width is applied unchanged. Height
				// is assigned in both cases.
				if (!this.UndoService.UndoInProgress)
				{
					value = DesignerHelper.ValidateMinBounds(this, value);
					SetComponentWidth(this.ValidateReportWidth(value.Width));
				}
				else
					SetComponentWidth(value.Width);
				Component.Height = value.Height;
			}
		}
#pragma warning disable IDE0051

		[ShadowProperty("PropertyColumns", "PropertyColumnsDescription")]
		[Category("Layout")]
		private int Columns
		{
			// This returns 0 when there is no report section.
			get => ReportSection?.Page.Columns ?? 0;
			set
			{
				// Protected items ignore the change silently, non-positive values throw, and an
				// unchanged value is a no-op.
				if (DesignerHelper.IsItemProtected(MasterContentService, Component))
					return;
				if (value <= 0)
					throw new ArgumentOutOfRangeException(Resources.CommonResources.PropertyColumns);
				if (ReportSection.Page.Columns == value)
					return;

				// Glyphs are rebuilt only when moving to or from a single column, because
				// ColumnsGlyph exists only when Columns > 1. For example, 1→3 rebuilds, while 2→3
				// does not, since the existing glyph reads Columns on each paint.
				bool columnsUpdated = ReportSection.Page.Columns == 1 || value == 1;

				Length width = ComponentWidth;
				ReportSection.Page.Columns = value;

				if (columnsUpdated)
					Panel.InitializeGlyphs();

				SetComponentWidth(width);
			}
		}

		[ShadowProperty("PropertyColumnSpacing", "PropertyColumnSpacingDescription")]
		[Category("Layout")]
		private Length ColumnSpacing
		{
			get
			{
				// An undefined spacing falls back to the culture's default.
				if (!ReportSection.Page.ColumnSpacing.IsUndefined)
					return ReportSection.Page.ColumnSpacing;
				return DesignerCultureService.ColumnSpacingDefault;
			}
			set
			{
				if (DesignerHelper.IsItemProtected(MasterContentService, Component))
					return;
				Length width = ComponentWidth;
				ReportSection.Page.ColumnSpacing = value;
				SetComponentWidth(width);
			}
		}

#pragma warning restore IDE0051

		/// <summary>
		/// Provides creation of additional glyph for columns.
		/// </summary>
		/// <param name="panel">Parent panel.</param>
		/// <returns>Collection of glyphs.</returns>
		protected override GlyphCollection CreateLayoutPanelGlyphs(SectionDesigner.LayoutPanel panel)
		{
			// LayoutPanelGlyph is always first, and the columns glyph is added after it only for
			// more than one column.
			var glyphs = new GlyphCollection { new SectionDesigner.LayoutPanel.LayoutPanelGlyph(panel, this) };

			if (Columns > 1)
			{
				glyphs.Add(new ColumnsGlyph(this, panel));
			}

			return glyphs;
		}

		protected override Rectangle GetMinimumDesignersBounds()
		{
			var result = base.GetMinimumDesignersBounds();

			if (Columns >= 2)
			{
				// The size of the seperator bar is the same as the column spacing, so apply
				// the number of columns and the spacing in width.
				result.Width = result.Right * Columns +
							ConversionService.ToDisplayWidth(this.ColumnSpacing) * (Columns - 1) -
							result.Left;
			}

			return result;
		}

		internal Tools.DesignSize GetCompleteSize(Tools.DesignSize width)
		{
			// A single column returns the input unchanged.
			if (Columns <= 1)
				return width;
			return new Tools.DesignSize(GetCompleteWidth(width.Width), width.Height);
		}

		private Length GetCompleteWidth(Length width)
		{
			// This works in twips and keeps the original unit. Example: 2in (2880), 3 columns,
			// 0.5in spacing (720) gives 8640 + 1440 = 10080 twips, which is 7in.
			return Length.FromTwips(width.ToTwips() * Columns + this.ColumnSpacing.ToTwips() * (Columns - 1), width.OriginalUnit);
		}

		protected override int PanelWidth
		{
			get
			{
				var panelAdorner = Panel.PanelAdorner;
				// The columns glyph's width is added only when the adorner holds at least three
				// glyphs and the third is a ColumnsGlyph.
				return ((System.Windows.Forms.Control)Panel).Width +
						(panelAdorner.Glyphs.Count >= 3 && panelAdorner.Glyphs[2] is ColumnsGlyph ?
						panelAdorner.Glyphs[2].Bounds.Width : 0);
			}
			set
			{
				((System.Windows.Forms.Control)Panel).Width = (value - ConversionService.ToDisplayWidth(this.ColumnSpacing) * (Columns - 1)) / Columns;
			}
		}

		/// <summary>
		/// Gets BackgroundImage.
		/// </summary>
		protected override PageReportModel.BackgroundImage? BackgroundImage
		{
			get
			{
				if (Component is null)
				{
					return null;
				}
				var bckImage = Component.Style.BackgroundImage;
				// The body's own image is used when it is not database-sourced and none of its
				// value, MIME type or repeat is inherited. Otherwise a copy is built from the
				// computed style. Without a component or style designer, this returns null.
				if (bckImage.Source != PageReportModel.ImageSource.Database
					&& PageReportModel.StyleExpressionExtensions.IsInheritedValue(bckImage.Value) == false
					&& PageReportModel.StyleExpressionExtensions.IsInheritedValue(bckImage.MIMEType) == false
					&& PageReportModel.StyleExpressionExtensions.IsInheritedValue(bckImage.BackgroundRepeat) == false)
				{
					return bckImage;
				}
				if (this.StyleDesigner is not null)
				{
					IBackgroundImage bi = this.StyleDesigner.ComputedStyle.BackgroundImage;
					return new PageReportModel.BackgroundImage()
					{
						Source = bi.Source,
						Value = bi.Value,
						MIMEType = bi.MIMEType,
						BackgroundRepeat = bi.BackgroundRepeat
					};
				}

				return null;
			}
		}

		/// <summary>
		/// Gets or sets the background brush. <see cref="SectionDesigner.BackgroundBrush" />
		/// </summary>
		/// <value> The background brush. </value>
		public override SolidBrush BackgroundBrush
		{
			get
			{
				// FPL reports get no background brush.
				if (DesignerHelper.IsFplReport(Component))
					return null;
				else
					return base.BackgroundBrush;
			}
		}
	}
}
