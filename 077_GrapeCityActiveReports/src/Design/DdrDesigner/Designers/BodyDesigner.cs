/*
 * Design-time designer for a report Body section. It adds the Size, Columns and ColumnSpacing
 * properties and keeps a StyleDesigner for the background and border styles. When the page has
 * more than one column, it draws the extra columns as a glyph to the right of the layout panel.
 * The panel itself shows only the first column. GetCompleteSize, GetMinimumDesignersBounds and
 * PanelWidth convert between one column's width and the full width: column × Columns + spacing ×
 * (Columns − 1). Initialize must run before the style and size members are used.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.MsoCommandTarget;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using CommandID = System.ComponentModel.Design.CommandID;
using IRootDesigner = System.ComponentModel.Design.IRootDesigner;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;
using sd = System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class BodyDesigner : SectionDesigner
	{
		/// <summary>
		/// Set only by SetFixedPageSize; while non-null, these take precedence over the component's
		/// own size in ComponentWidth and ComponentHeight.
		/// </summary>
		private Length? _activePageWidth;
		private Length? _activePageHeight;
		private StyleDesigner _styleDesigner;

		/// <summary>
		/// Returned through StyleProperties and also handed to the StyleDesigner created in
		/// Initialize.
		/// </summary>
		private static readonly Styles[] StylesArray= new Styles[] { Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth};
		/// <summary>
		/// Upper limits reported through MaximalSize.
		/// </summary>
		private static readonly Length WidthMax = new Length("160in");
		private static readonly Length HeightMax = new Length("340in");

		public override void Initialize(IComponent component)
		{
			// base.Initialize runs first because every later step reads Component or the
			// shadow-property table it sets up.
			base.Initialize(component);
			InitializeShadowProperties();
			// Only dashboard reports get this replacement ComponentSize entry, which is marked
			// non-browsable.
			AddShadowProperty(component);
			_styleDesigner = new StyleDesigner(Component.Style, Component, StyleProperties);
			RegisterStyles(Component);
			ActionLists.Add(new BodyActionList(this));
		}

		public override Length ComponentHeight
		{
			// Height falls back to the Body's own Height, while width falls back to the base
			// section's computation.
			get { return _activePageHeight ?? Component.Height; }
		}
		public override Length ComponentWidth
		{
			get { return _activePageWidth ?? base.ComponentWidth; }
		}

		/// <summary>
		/// Stores the override and then asks the root designer to refresh; if there is no host or
		/// the root designer is not a ReportDefinitionDesigner, the size is still stored but no
		/// refresh happens.
		/// </summary>
		public void SetFixedPageSize(Length width, Length height)
		{
			_activePageWidth = width;
			_activePageHeight = height;
			var designerHost = GetDesignerHost();
			if (designerHost != null && designerHost.RootComponent != null)
			{
				var rootDesigner = designerHost.GetDesigner(designerHost.RootComponent) as IRootDesigner;
				var designer = rootDesigner as ReportDefinitionDesigner;
				if (designer != null)
				{
					designer.UpdateUI();
				}
			}
		}

		public new Body Component => base.Component as Body;

		protected override string InternalName => "Body";

		protected override bool ShouldAddUndoUnit(ComponentChangedEventArgs e)
		{
			// In FPL reports, changes to ComponentSize are not recorded as undo units; all other
			// changes follow the base rule.
			return base.ShouldAddUndoUnit(e) && (!Component.IsFplReport() || e.Member.Name != "ComponentSize");
		}

		public override Styles[] StyleProperties => StylesArray;

	    internal override StyleDesigner StyleDesigner => _styleDesigner;

	    protected internal override DesignSize MaximalSize => new DesignSize(WidthMax, HeightMax);

	    private void AddShadowProperty(IComponent component)
		{
			if (component.IsDashboardReport())
				ShadowProperties["ComponentSize"] =
					new ShadowProperty(
						TypeDescriptor.CreateProperty(typeof(BodyDesigner), "ComponentSize",
							typeof(DesignSize),
							new BrowsableAttribute(false),
							new DisplayNameAttribute(Resources.Ddr.Resources.PropertySize),
							new DescriptionAttribute(Resources.Ddr.Resources.PropertySizeDescription)),
						Resources.Ddr.Resources.PropertySize, false);
		}

		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		private DesignSize ComponentSize
		{
			// Width comes from ComponentWidth, so it can be the fixed page width, but height
			// always comes from the Body itself.
			get => new DesignSize(ComponentWidth, Component.Height);
			set
			{
				// During undo the recorded value is applied as-is, skipping the minimum-bounds and
				// report-width validation, so the earlier size is restored exactly.
				if (!UndoService.UndoInProgress)
				{
					value = DesignerHelpers.ValidateMinBounds(this, value);
					SetComponentWidth(ValidateReportWidth(value.Width));
				}
				else
					SetComponentWidth(value.Width);

				Component.Height = value.Height;
			}
		}

		#region Columns
		/// <summary>
		/// Number of columns in the Body.
		/// Shadow property
		/// </summary>
		[ShadowProperty("PropertyColumns", "PropertyColumnsDescription")]
		[Category("Layout")]
		private int Columns
		{
			// Reads 0 when the designer has no ReportSection.
			get { return (ReportSection != null) ? ReportSection.Page.Columns : 0; }
			set
			{
				// Protected master content is left unchanged without raising an error.
				if (MasterContentService.IsItemProtected(Component)) return;
				if (value <= 0)
					throw new ArgumentOutOfRangeException(Resources.CommonResources.PropertyColumns);
				if (ReportSection.Page.Columns == value)
					return;
				// The column glyph exists only when Columns > 1, so glyphs are rebuilt only when
				// the count moves to or from 1, e.g. 1→3 or 2→1 but not 2→3.
				bool restoreGlyphs = ReportSection.Page.Columns == 1 || value == 1;
				// Width is captured before the column count changes and reapplied afterwards, so
				// the section width is set again under the new count.
				Length width = ComponentWidth;
				ReportSection.Page.Columns = value;
				if (restoreGlyphs)
					Panel.InitializeGlyphs();
				SetComponentWidth(width);
			}
		}
		#endregion

		#region ColumnSpacing
		/// <summary>
		/// Gets or sets the distance in between columns
		/// </summary>
		[ShadowProperty("PropertyColumnSpacing", "PropertyColumnSpacingDescription")]
		[Category("Layout")]
		private Length ColumnSpacing
		{
			get
			{
				// An undefined spacing shows the culture-dependent default instead.
				return (ReportSection.Page.ColumnSpacing.IsUndefined) ? DesignerCultureService.ColumnSpacingDefault : ReportSection.Page.ColumnSpacing;
			}
			set
			{
				if (MasterContentService.IsItemProtected(Component)) return;
				// Same capture-and-reapply pattern as Columns, because the spacing takes part in
				// the width calculation.
				Length width = ComponentWidth;
				ReportSection.Page.ColumnSpacing = value;
				SetComponentWidth(width);
			}
		}
		#endregion

		/// <summary>
		/// Creates collection of Layout Panel glyphs
		/// </summary>
		/// <returns>Panel Header glyphs collection</returns>
		protected override GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel panel)
		{
			GlyphCollection glyphs = new GlyphCollection();
			glyphs.Add(new LayoutPanel.LayoutPanelGlyph(panel, this));
			// The ColumnsGlyph is added only for multi-column pages.
			if (Columns > 1)
			{
				glyphs.Add(new ColumnsGlyph(this, panel));
			}
			return glyphs;
		}

		protected override Rectangle GetMinimumDesignersBounds()
		{
			var bounds = base.GetMinimumDesignersBounds();
			if (Columns >= 2)
				bounds.Width = bounds.Right * Columns + ConversionService.ToDisplayWidth(ColumnSpacing) * (Columns - 1) - bounds.Left;
			return bounds;
		}

		internal DesignSize GetCompleteSize(DesignSize size)
		{
			// A single column needs no conversion, so the size is returned unchanged.
			if (Columns <= 1)
				return size;
			return new DesignSize(GetCompleteWidth(size.Width), size.Height);
		}

		private Length GetCompleteWidth(Length size)
		{
			// Example: width 1in (1440 twips), 2 columns, 0.5in spacing (720) gives 1440·2 + 720 =
			// 3600 twips, that is 2.5in, in the input's original unit.
			return Length.FromTwips((size.ToTwips() * Columns + ColumnSpacing.ToTwips() * (Columns - 1)), size.OriginalUnit);
		}

		/// <summary>
		/// Behavior for the painted extra columns: it rejects every drop and does not track surface
		/// drags, so items cannot be placed there.
		/// </summary>
		class DummyColumnBehavior : SectionBehavior
		{
			public DummyColumnBehavior(SectionDesigner section)
				: base(section)
			{
			}

			protected override bool IsTrackingSurfaceDrag => false;
			public override void OnDragOver(Glyph glyph, DragEventArgs e)
			{
				e.Effect = DragDropEffects.None;
			}
		}

		class ColumnsGlyph : Glyph
		{
			private const string FontName = "Tahoma";
			private const int FontSize = 9;
			private readonly LayoutPanel _panel;
			private readonly BodyDesigner _section;

			public ColumnsGlyph(BodyDesigner section, LayoutPanel panel) : base(new DummyColumnBehavior(section))
			{
				_section = section;
				_panel = panel;
				var designerHost = section.GetDesignerHost();
				// The behavior is initialized only when the root designer is a
				// ReportDefinitionDesigner; otherwise it stays uninitialized.
				if (designerHost != null && designerHost.RootComponent != null)
				{
					IRootDesigner rootDesigner = designerHost.GetDesigner(designerHost.RootComponent) as IRootDesigner;
					if (rootDesigner is ReportDefinitionDesigner)
					{
						((DummyColumnBehavior)Behavior).Initilaize(rootDesigner as ReportDefinitionDesigner);
					}
				}
			}

			public override Control ComponentDesigner => _section;
			public override Rectangle Bounds
			{
				get
				{
					// An unparented section yields an empty rectangle, which also makes
					// hit-testing return null.
					if (_section.Parent == null)
						return new Rectangle();
					// Starts at the panel's right edge and covers Columns − 1 pairs of spacing
					// plus panel; e.g. panel 200 px, spacing 20, 3 columns gives width 440.
					Rectangle panelBounds = _section.BehaviorService.ControlRectInAdornerWindow(_panel);
					int spaceWidth = ConversionService.ToDisplayWidth(_section.ColumnSpacing);
					int panelWidth = panelBounds.Width;
					panelBounds.X = panelBounds.Right;
					panelBounds.Width = (spaceWidth + panelWidth) * (_section.Columns - 1);
					return panelBounds;
				}
			}

			public override IComponent Component => _panel == null ? null : _section.Component;
			public override Cursor GetHitTest(Point p)
			{
				// For sections other than the last, a 2-px strip on the bottom edge shows the
				// resize cursor and is checked before the general bounds.
				if (!_section.IsLast)
				{
					Rectangle hitRect = new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, 2);
					if (hitRect.Contains(p))
						return Cursors.HSplit;
				}
				return !Bounds.Contains(p) ? null : Behavior.Cursor;
			}

			public override Guid UIContext => UIContexts.DefaultUIContext;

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
				return new StringFormat(StringFormat.GenericDefault)
				{
					Trimming = StringTrimming.EllipsisCharacter,
					LineAlignment = StringAlignment.Center,
					Alignment = StringAlignment.Center
				};
			}

			private ConversionService ConversionService
			{
				get { return _section.ConversionService; }
			}

			/// <summary>
			/// Draws extra column number column (1-based, the panel being column 0): a shaded
			/// spacing strip, then the column area labelled column + 1. Its X offset is (panel +
			/// spacing) × (column − 1).
			/// </summary>
			private void PaintColumn(Graphics graphics, int column)
			{
				Rectangle bounds = Bounds;
				int panelWidth = _panel.Width;
				int spaceWidth = ConversionService.ToDisplayWidth(_section.ColumnSpacing);

				bounds.X += (panelWidth + spaceWidth) * (column - 1);
				bounds.Width = spaceWidth - 1;
				bounds.Height += 1;
				using (SolidBrush brush = new SolidBrush(GetSpaceColor()))
				{
					graphics.FillRectangle(brush, bounds);
				}
				using (Pen pen = new Pen(GetBorderColor()))
				{
					graphics.DrawLine(pen, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
					// The last column takes whatever width remains in Bounds; e.g. Bounds 440, 3
					// columns, panel 200, spacing 20 gives 440 − 220 − 20 + 2 = 202.
					if (column == _section.Columns - 1)
					{
						if (_section.Columns < 2)
							panelWidth = Bounds.Width;
						else
							panelWidth = Bounds.Width - (_section.Columns - 2) * (panelWidth + spaceWidth) - spaceWidth + 2;
					}
					// Only the last section draws a bottom border under its columns.
					if (_section.IsLast)
					{
						graphics.DrawLine(pen, bounds.Left, bounds.Bottom, bounds.Right + panelWidth, bounds.Bottom);
					}
					bounds.X = bounds.Right;
					bounds.Width = panelWidth;
					graphics.DrawLine(pen, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom - 1);
				}
				using (SolidBrush brush = new SolidBrush(GetColumnColor()))
				{
					graphics.FillRectangle(brush, bounds);
				}
				using (Font font = new Font(FontName, FontSize))
				{
					using (SolidBrush brush = new SolidBrush(GetBorderColor()))
					{
						string text = Resources.CommonResources.BodyColumnText + " " + (column + 1).ToString();
						graphics.DrawString(text, font, brush, bounds, GetTextFormat());
					}
				}
			}

			public override void Paint(PaintEventArgs e)
			{
				if (_section.Parent == null)
					return;
				if (e == null || e.Graphics == null)
					return;
				// Starts at 1 because column 0 is the real layout panel, which paints itself.
				for (int column = 1; column < _section.Columns; column++)
				{
					PaintColumn(e.Graphics, column);
				}
			}
		}

		protected override int PanelWidth
		{
			get
			{
				Adorner adorner = Panel.PanelAdorner;
				// Adds the ColumnsGlyph width only when the adorner's third glyph is one, so the
				// reported width covers every column.
				return Panel.Width + ((adorner.Glyphs.Count >= 3 && adorner.Glyphs[2] is ColumnsGlyph) ? adorner.Glyphs[2].Bounds.Width : 0);
			}
			// Inverse of the getter with integer division; e.g. 440 with spacing 20 and 3 columns
			// gives (440 − 40) / 3 = 133.
			set { Panel.Width = (value - ConversionService.ToDisplayWidth(ColumnSpacing) * (Columns - 1)) / Columns; }
		}
		protected override BackgroundImage BackgroundImage
		{
			get
			{
				if (Component == null)
					return null;
				var image = Component.Style.BackgroundImage;
				// The Body's own image is used only when its source is not inherited and its
				// value, MIME type and repeat are all set; otherwise a copy is built from the
				// computed style.
				if (image.Source != ImageSource.Inherited)
				{
					if (!image.Value.IsInheritedValue() && !image.MIMEType.IsInheritedValue() && !image.BackgroundRepeat.IsInheritedValue())
						return image;
				}
				if (StyleDesigner != null)
				{
					IBackgroundImage bg = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage
					{
						Source = bg.Source,
						Value = bg.Value,
						MIMEType = bg.MIMEType,
						BackgroundRepeat = bg.BackgroundRepeat
					};
				}
				return null;
			}
		}

		/// <summary>
		/// FPL reports get no background brush from this designer.
		/// </summary>
		public override SolidBrush BackgroundBrush => Component.IsFplReport() ? null : base.BackgroundBrush;

	    /// <summary>
	    /// Smart-panel action list: two category headers, then every Body designer property.
	    /// Properties declared on BodyDesigner are bound to the designer and the rest to the Body
	    /// itself.
	    /// </summary>
	    private sealed class BodyActionList : DesignerActionListBase
		{
			private readonly BodyDesigner designer;

			public BodyActionList(BodyDesigner component) : base(component)
			{
				if (component == null)
					throw new ArgumentException(@"designer");
				this.designer = component;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection
				{
					new ActionCategoryItem("Appearance"),
					new ActionCategoryItem("Layout")
				};
				foreach (PropertyDescriptor propertyDescriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(Body)))
						items.Add(new PropertyActionItem(propertyDescriptor,
							propertyDescriptor.ComponentType == typeof(BodyDesigner)
								? (IComponent) designer
								: designer.Component));
				}
				InferCommandItems(this, items);
				return items;
			}

			[UICommand(CommandSet.MSO97, 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnProperties(ICollection list, out ICollection modifiedComponents)
			{
				CommandID commandID = PeekExecutionContext() as CommandID;
				modifiedComponents = null;

				// Either the command 397 or the standard Properties command opens the smart panel;
				// any other ID just reports success.
				if ((commandID.ID == 397) || (commandID.ID == (int) MSOConstants.cmdidProperties))
				{
					designer.OpenSmartPanel();
				}
				return CommandStatus.NoError;
			}
			[UICommand(CommandSet.MSO97, (int)MSOConstants.cmdidBringToFront, "UpdateChangeZindexStatus")]
			private CommandStatus OnBringToFront(ICollection list, out ICollection modifiedComponents)
			{
				base.OnBringToFront(list, out modifiedComponents);
				return CommandStatus.NoError;
			}

			[UICommand(CommandSet.MSO97, (int)MSOConstants.cmdidSendToBack, "UpdateChangeZindexStatus")]
			private CommandStatus OnSendToBack(ICollection list, out ICollection modifiedComponents)
			{
				base.OnSendToBack(list, out modifiedComponents);
				return CommandStatus.NoError;
			}

			[UICommand(CommandSet.MSO97, (int)MSOConstants.cmdidDelete, "UpdateOnDelete")]
			protected new CommandStatus OnDelete(ICollection list, out ICollection modifiedComponents)
			{
				return base.OnDelete(list, out modifiedComponents);
			}

			/// <summary>
			/// Delete is shown only when the primary selection is not the Body itself, the report
			/// is not FPL, and the selection is not a protected content placeholder.
			/// </summary>
			private CommandState UpdateOnDelete(int nativeCommandId)
			{
				IMasterContentService mcService = GetService(typeof(IMasterContentService)) as IMasterContentService;
				bool isVisible = (designer.SelectionService.PrimarySelection != designer.Component) &&
					!designer.Component.IsFplReport() &&
					!mcService.IsProtectedContentPlaceHolder(designer.SelectionService.PrimarySelection as ReportItem);
				return new CommandState(true, isVisible, false);
			}
		}
	}
}
