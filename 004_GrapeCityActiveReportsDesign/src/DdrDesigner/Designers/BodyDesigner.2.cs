/*
 * Lays out and draws the report body in the designer. The body's size can be overridden by a fixed
 * page size, and its size, column count and column spacing are exposed as shadow properties.
 * Initialize must run first: it builds the shadow properties, the style designer and the action
 * list that later members read. With more than one column, the layout panel holds only the first
 * column. GetMinimumDesignersBounds, GetCompleteSize and PanelWidth convert between that width and
 * the full width, and ColumnsGlyph paints the other columns as placeholders that accept no drops.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using IRootDesigner=System.ComponentModel.Design.IRootDesigner;
using SizeF = System.Drawing.SizeF;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommandStatus = GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus;
using StringFormat = System.Drawing.StringFormat;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Defines a designer that will render a <see cref="GrapeCity.ActiveReports.PageReportModel.Body"/> in a design mode.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class BodyDesigner : SectionDesigner
	{
		static BodyDesigner()
		{
			// Style set shared by every instance through StyleProperties and passed to the
			// StyleDesigner built in Initialize.
			StylesArray = new Styles[]{Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor,
				Styles.BorderStyle, Styles.BorderWidth};
			// Upper limits returned together by MaximalSize.
			WidthMax=new Length("160in");
			HeightMax=new Length("340in");
		}

		/// <summary>
		/// Initializes the designer with the specified component and adds new actions in unified list.
		/// </summary>
		/// <param name="component">The <see cref="IComponent"/> to associate with the designer.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Shadow properties are prepared before AddShadowProperty adds its entry and before
			// BodyActionList enumerates them.
			InitializeShadowProperties();
			AddShadowProperty(component);
			// The style designer must exist before StyleDesigner, BackgroundImage and the style
			// registration that follows use it.
			_styleDesigner = new StyleDesigner(Component.Style, Component, StyleProperties);
			RegisterStyles(Component);
			ActionLists.Add(new BodyActionList(this));
		}


		/// <summary>
		/// Gets the component height respecting page height.
		/// </summary>
		public override Length ComponentHeight
		{
			// A height stored by SetFixedPageSize takes precedence over the body's own Height.
			get { return _activePageHeight ?? Component.Height; }
		}

		/// <summary>
		/// Gets the component width respecting page width.
		/// </summary>
		public override Length ComponentWidth
		{
			// A width stored by SetFixedPageSize takes precedence over the base width.
			get { return _activePageWidth ?? base.ComponentWidth; }
		}

		/// <summary>
		/// Sets the specified page size instead of actual width and height (design mode only).
		/// </summary>
		public void SetFixedPageSize(Length width, Length height)
		{
			_activePageWidth = width;
			_activePageHeight = height;
			// After the override is stored, the root report designer is asked to refresh its UI;
			// with no host or root component, only the fields change.
			var host = GetDesignerHost();
			if (host != null && host.RootComponent != null)
				if (host.GetDesigner(host.RootComponent) as IRootDesigner is ReportDefinitionDesigner designerHost)
					designerHost.UpdateUI();
		}

		/// <summary>
		/// Gets a <see cref="GrapeCity.ActiveReports.PageReportModel.Body"/> that is being designed.
		/// </summary>
		public Body Component
		{
			get { return base.Component as Body; }
		}

		/// <summary>
		/// Gets the section internal name.
		/// </summary>
		protected override string InternalName
		{
			get { return nameof(Body); }
		}


		/// <summary>
		/// Returns true if list of changes should be combined with some previously created undo unit.
		/// </summary>
		protected override bool ShouldAddUndoUnit(ComponentChangedEventArgs e)
		{
			// For fixed page layout reports a ComponentSize change returns false, so it is not
			// merged into an earlier undo unit.
			return base.ShouldAddUndoUnit(e) && !(Component.IsFplReport() && e.Member.Name == nameof(ComponentSize));
		}

		/// <summary>
		/// Gets body's supported styles.
		/// </summary>
		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		/// <summary>
		/// Gets a <see cref="StyleDesigner"/> for managing <see cref="Body"/> styles.
		/// </summary>
		internal override StyleDesigner StyleDesigner
		{
			get { return _styleDesigner; }
		}

		/// <summary>
		/// Gets maximal size of this section.
		/// </summary>		  
		protected internal override DesignSize MaximalSize
		{
			get { return new DesignSize(WidthMax, HeightMax); }

		}

		private void AddShadowProperty(IComponent component)
		{
			// Only dashboard reports get this ComponentSize entry; it is registered with
			// Browsable(false).
			if (component.IsDashboardReport())
			{
				ShadowProperties[nameof(ComponentSize)] =
					new ShadowProperty(TypeDescriptor.CreateProperty(
						typeof(BodyDesigner),
						nameof(ComponentSize),
						typeof(DesignSize),
						new BrowsableAttribute(false),
						new DisplayNameAttribute(Resources.Ddr.Resources.PropertySize),
						new DescriptionAttribute(Resources.Ddr.Resources.PropertySizeDescription)),
						Resources.Ddr.Resources.PropertySize, false);
			}
		}

		[ShadowProperty(nameof(Resources.Ddr.Resources.PropertySize),
		 nameof(Resources.Ddr.Resources.PropertySizeDescription))]
		[Category("Layout")]
		[DisplayName("Size")]
		private DesignSize ComponentSize
		{
			get
			{
				// Width goes through ComponentWidth and so honours a fixed page width, while
				// height reads the model directly.
				return new DesignSize(ComponentWidth, Component.Height);
			}
			set
			{
				// Outside undo the value is clamped by ValidateMinBounds, which also affects the
				// height set below, and its width is checked by ValidateReportWidth; during undo
				// the stored width is applied unchanged.
				if (!UndoService.UndoInProgress)
				{
					value = value.ValidateMinBounds(this);
					SetComponentWidth(ValidateReportWidth(value.Width));
				}
				else
					SetComponentWidth(value.Width);

				Component.Height = value.Height;
			}
		}

		[ShadowProperty(nameof(Resources.CommonResources.PropertyColumns),
			nameof(Resources.CommonResources.PropertyColumnsDescription))]
		[Category("Layout")]
		private int Columns
		{
			// With no ReportSection the count is 0, so every Columns > 1 check is false.
			get { return ReportSection?.Page.Columns ?? 0; }
			set
			{
				// Protected master content ignores the change silently; non-positive counts throw.
				if (MasterContentService.IsItemProtected(Component)) return;
				if (value <= 0)
					throw new ArgumentOutOfRangeException(Resources.CommonResources.PropertyColumns);
				// An unchanged count returns early, skipping the glyph rebuild and the width
				// reset.
				if (ReportSection.Page.Columns == value)
					return;

				// Glyphs are rebuilt only when moving to or from a single column, because that is
				// when CreateLayoutPanelGlyphs adds or drops the ColumnsGlyph; going from 2 to 3
				// keeps the existing glyph.
				bool oldUI = ReportSection.Page.Columns == 1 || value == 1;
				// The width is read before the page changes and reapplied afterwards through
				// SetComponentWidth.
				var width = ComponentWidth;
				ReportSection.Page.Columns = value;
				if (oldUI)
					Panel.InitializeGlyphs();
				SetComponentWidth(width);
			}
		}
		[ShadowProperty(nameof(Resources.CommonResources.PropertyColumnSpacing),
			 nameof(Resources.CommonResources.PropertyColumnSpacingDescription))]
		[Category("Layout")]
		private Length ColumnSpacing
		{
			get
			{
				// An undefined page spacing falls back to the culture default from
				// DesignerCultureService.
				if (!ReportSection.Page.ColumnSpacing.IsUndefined)
					return ReportSection.Page.ColumnSpacing;
				return DesignerCultureService.ColumnSpacingDefault;
			}
			set
			{
				// As with Columns, the width captured before the change is reapplied after it.
				if (MasterContentService.IsItemProtected(Component)) return;
				var width = ComponentWidth;
				ReportSection.Page.ColumnSpacing = value;
				SetComponentWidth(width);
			}
		}

		protected override GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel panel)
		{
			var glyphs = new GlyphCollection
				{
					new LayoutPanel.LayoutPanelGlyph(panel, this)
				};

			// Only multi-column bodies get the glyph that paints the extra columns.
			if (Columns>1)
				glyphs.Add(new ColumnsGlyph(this, panel));

			return glyphs;
		}

		/// <summary>
		/// Returns minimal bounds of <see cref="GrapeCity.ActiveReports.PageReportModel.Body"/> inside the sections behaviors.
		/// </summary>
		protected override Rectangle GetMinimumDesignersBounds()
		{
			var r = base.GetMinimumDesignersBounds();
			if (Columns >= 2)
				r.Width = (r.Right * Columns) + (ConversionService.ToDisplayWidth(ColumnSpacing) * (Columns - 1)) - r.Left;
			return r;
		}

		/// <summary>
		/// Returns complete size including columns.
		/// </summary>
		internal DesignSize GetCompleteSize(DesignSize size)
		{
			// With one column (or zero) the size is returned unchanged.
			if (Columns <= 1)
				return size;
			return new DesignSize(GetCompleteWidth(size.Width), size.Height);
		}

		private Length GetCompleteWidth(Length width)
		{
			// Example: width 2in (2880 twips), 2 columns, spacing 0.5in (720 twips) gives 6480
			// twips, that is 4.5in, returned in the width's original unit.
			return Length.FromTwips((width.ToTwips() * Columns) + (ColumnSpacing.ToTwips() * (Columns - 1)), width.OriginalUnit);
		}

		protected override int PanelWidth
		{
			get
			{
				var adorner = Panel.PanelAdorner;
				// The ColumnsGlyph width is added only when it sits at index 2 among the adorner's
				// glyphs, so the reported width covers all columns.
				return Panel.Width + ((adorner.Glyphs.Count >= 3 && adorner.Glyphs[2] is ColumnsGlyph) ? adorner.Glyphs[2].Bounds.Width : 0);
			}
			set
			{
				// Inverse of the getter: the spacing is removed and the rest is split per column.
				// Example: 360 px, 3 columns, 20 px spacing gives (360 - 40) / 3 = 106 after
				// integer division.
				Panel.Width = (value - (ConversionService.ToDisplayWidth(ColumnSpacing) * (Columns - 1))) / Columns;
			}
		}

		/// <summary>
		/// Gets the background image of the body, falling back to the computed style when the value is inherited.
		/// </summary>
		protected override BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
					return null;
				var image = Component.Style.BackgroundImage;
				// The body's own image is returned only if its source and each of value, MIME type
				// and repeat are not inherited; otherwise a copy of the computed style's image is
				// built.
				if (image.Source != InheritedImageSource
					&& !StyleExpressionExtensions.IsInheritedValue(image.Value)
					&& !StyleExpressionExtensions.IsInheritedValue(image.MIMEType)
					&& !StyleExpressionExtensions.IsInheritedValue(image.BackgroundRepeat))
					return image;
				if (StyleDesigner != null)
				{
					var computed = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage
					{
						Source = computed.Source,
						Value = computed.Value,
						MIMEType = computed.MIMEType,
						BackgroundRepeat = computed.BackgroundRepeat
					};
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the background brush; fixed page layout reports have none.
		/// </summary>
		public override SolidBrush BackgroundBrush
		{
			get
			{
				// Fixed page layout reports get no background brush.
				if (!Component.IsFplReport())
					return base.BackgroundBrush;
				return null;
			}
		}

		/// <summary>
		/// Behavior for the painted extra columns: it does no surface drag tracking and sets
		/// DragDropEffects.None, so nothing can be dropped there.
		/// </summary>
		private sealed class DummyColumnBehavior : SectionBehavior
		{
			public DummyColumnBehavior(SectionDesigner section)
				: base(section)
			{
			}

			protected override bool IsTrackingSurfaceDrag
			{
				get { return false; }
			}

			public override void OnDragOver(Glyph sender, DragEventArgs e)
			{
				e.Effect = DragDropEffects.None;
			}
		}


		private sealed class ColumnsGlyph : Glyph
		{
			public ColumnsGlyph(BodyDesigner section, LayoutPanel panel)
					: base(new DummyColumnBehavior(section))
			{
				_section = section;
				_panel = panel;
				// The behavior is given the root report designer only when the host has one.
				var host = section.GetDesignerHost();
				if (host != null && host.RootComponent != null)
				{
					if (host.GetDesigner(host.RootComponent) as IRootDesigner is ReportDefinitionDesigner parentDesigner)
					{
						((DummyColumnBehavior)Behavior).Initilaize(parentDesigner);
					}
				}
			}

			public override Control ComponentDesigner
			{
				get { return _section; }
			}

			public override Rectangle Bounds
			{
				get
				{
					// A detached section yields an empty rectangle.
					if (_section.Parent == null)
						return new Rectangle();
					// The glyph starts at the panel's right edge and spans the other columns.
					// Example: panel X 50, width 100, spacing 20, 3 columns gives X 150 and Width
					// (20 + 100) * 2 = 240.
					var r = _section.BehaviorService.ControlRectInAdornerWindow(_panel);
					var space = ConversionService.ToDisplayWidth(_section.ColumnSpacing);
					var columnWidth = r.Width;
					r.X = r.Right;
					r.Width = ((space + columnWidth) * (_section.Columns - 1));
					return r;
				}
			}

			public override IComponent Component
			{
				get
				{
					if (_panel == null)
						return null;
					return _section.Component;
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				// For every section but the last, a 2 px strip around the bottom edge shows the
				// split cursor; this is checked before the general bounds test.
				if (!_section.IsLast)
				{
					var r = new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, 2);
					if (r.Contains(p))
						return Cursors.HSplit;
				}

				if (!Bounds.Contains(p))
					return null;

				return Behavior.Cursor;

			}
			public override Guid UIContext
			{
				get { return DvChartUIContexts.DefaultUIContext; }
			}

			private static Color GetBorderColor()
			{
				return Color.FromKnownColor(KnownColor.ControlDark);
			}

			private static Color GetSpaceColor()
			{
				return Color.FromKnownColor(KnownColor.Gainsboro);
			}

			private static Color GetColumnColor()
			{
				return Color.FromArgb(245, 245, 245);
			}

			private static StringFormat GetTextFormat()
			{
				var sf = new StringFormat(StringFormat.GenericDefault);
				sf.Trimming = StringTrimming.EllipsisCharacter;
				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = StringAlignment.Center;
				return sf;
			}

			private ConversionService ConversionService
			{
				get { return _section.ConversionService; }
			}

			/// <summary>
			/// Each call draws one spacing strip followed by one column. Example: Bounds.X 150,
			/// width 100, space 20, index 1 gives a strip from 150 to 168 and the column from 169,
			/// 100 px wide.
			/// </summary>
			private void PaintColumn(Graphics g, int columnIndex)
			{
				var r = Bounds;
				var width = _panel.Width;
				var space = ConversionService.ToDisplayWidth(_section.ColumnSpacing);
				r.X += (width + space) * (columnIndex - 1);

				r.Width = space - 1;
				r.Height += 1;
				using (var brush = new SolidBrush(GetSpaceColor()))
					g.FillRectangle(brush, r);

				using (var pen = new Pen(GetBorderColor()))
				{
					g.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
					// The last column is sized from what remains of Bounds. Example: 3 columns,
					// Bounds.Width 240 gives 240 - 120 - 20 + 2 = 102.
					if (columnIndex == _section.Columns - 1) //last
						width = (_section.Columns < 2) ? Bounds.Width : Bounds.Width - ((_section.Columns - 2) * (width + space)) - space + 2;
					// The bottom border is drawn only for the last section.
					if (_section.IsLast)
						g.DrawLine(pen, r.Left, r.Bottom, r.Right + width, r.Bottom);
					r.X = (r.Right);
					r.Width = (width);
					g.DrawLine(pen, r.Right, r.Top, r.Right, r.Bottom - 1);
				}
				using (var brush = new SolidBrush(GetColumnColor()))
					g.FillRectangle(brush, r);

				using (var font = new Font(FontName, 9))
				using (var br = new SolidBrush(GetBorderColor()))
				{
					// Columns are labelled index + 1, so the first painted one reads as column 2.
					g.DrawString(CommonResources.BodyColumnText + " " + (columnIndex + 1), font, br, r, GetTextFormat());
				}
			}
			public override void Paint(PaintEventArgs e)
			{
				if (_section.Parent == null)
					return;
				if (e == null || e.Graphics == null)
					return;

				// Painting starts at index 1 because the layout panel itself is the first column.
				for (int i = 1; i < _section.Columns; i++)
					PaintColumn(e.Graphics, i);
			}
		}

		private const ImageSource InheritedImageSource = (ImageSource)3;

		private StyleDesigner _styleDesigner;
		/// <summary>
		/// Null until SetFixedPageSize runs; while null, the size getters use the model's size.
		/// </summary>
		private Length? _activePageWidth;
		private Length? _activePageHeight;
		private static readonly Length WidthMax;
		private static readonly Length HeightMax;

		private sealed class BodyActionList : ComponentActionListBase
		{
			public BodyActionList(BodyDesigner designer)
				: base(designer)
			{
				if (designer == null)
					throw new ArgumentException("designer");
				this.designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var actionItems = new DesignerActionItemCollection();

				actionItems.Add(new DesignerActionHeaderItem("Appearance"));
				actionItems.Add(new DesignerActionHeaderItem("Layout"));
				// Only properties that IsDesignerProperty accepts for Body are listed. Those
				// declared on BodyDesigner bind to the designer, and the rest bind to the Body.
				foreach (PropertyDescriptor propDescriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(propDescriptor, typeof(Body)))
						actionItems.Add(new DesignerActionPropertyItem(propDescriptor, propDescriptor.ComponentType == typeof(BodyDesigner) ? (IComponent)designer : designer.Component));
				}
					
				InferCommandItems(this, actionItems);

				return actionItems;
			}

			[UICommand(MenuConstants.OLE_CMDSETGUIDSTR, 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnProperties(ICollection args, out ICollection verb)
			{
				var id = PeekExecutionContext() as CommandID;
				verb = null;
				// Either command ID opens the smart panel; the result is NoError in every case.
				if (id.ID == 397 || id.ID == 28)
				{
					designer.OpenSmartPanel();
				}
				return GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus.NoError;
			}

			[UICommand(MenuConstants.OLE_CMDSETGUIDSTR, (int)ECommands.BringToFront, "UpdateChangeZindexStatus")]
			private new CommandStatus OnBringToFront(ICollection args, out ICollection verb)
			{
				// The base status is discarded and NoError is returned.
				base.OnBringToFront(args, out verb);
				return GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus.NoError;
			}


			[UICommand(MenuConstants.OLE_CMDSETGUIDSTR, (int)ECommands.SendToBack, "UpdateChangeZindexStatus")]
			private new CommandStatus OnSendToBack(ICollection args, out ICollection verb)
			{
				base.OnSendToBack(args, out verb);
				return GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus.NoError;
			}

			[UICommand(MenuConstants.OLE_CMDSETGUIDSTR, (int)ECommands.Delete, "UpdateOnDelete")]
			protected new CommandStatus OnDelete(ICollection args, out ICollection verb)
			{
				return base.OnDelete(args, out verb);
			}

			private CommandState UpdateOnDelete(int id)
			{
				var mcs = GetService(typeof(IMasterContentService)) as IMasterContentService;
				// Delete is enabled only when the primary selection is not the body, the report is
				// not fixed page layout, and the selection is not a protected content placeholder;
				// the command stays visible.
				var enabled = designer.SelectionService.PrimarySelection != designer.Component && !designer.Component.IsFplReport() &&
					!mcs.IsProtectedContentPlaceHolder(designer.SelectionService.PrimarySelection as ReportItem);

				return new CommandState(true, enabled, false);
			}
		}
	}
}
