/*
 * Provides the design-time behaviour of a report Body section: it sets up the section's shadow
 * properties, style designer and smart-panel action list, and lets the size, column count and
 * column spacing be edited through designer-side properties. When the column count or spacing
 * changes, the previously reported width is written back so the width is recomputed under the new
 * layout, and the layout glyphs are rebuilt when the count crosses one. Extra columns are only
 * drawn, by a glyph placed to the right of the real layout panel, and that glyph refuses drops.
 * SetFixedPageSize can override the reported width and height and then asks the root report
 * designer to refresh its UI.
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
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Keeps the designer out of the toolbox.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public sealed class BodyDesigner : SectionDesigner
	{
		/// <summary>
		/// Style properties the body exposes; returned by StyleProperties and handed to the
		/// StyleDesigner created in Initialize.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[] { Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth };
		/// <summary>
		/// Upper limits reported through MaximalSize.
		/// </summary>
		private static readonly Length WidthMax = new Length("160in");
		private static readonly Length HeightMax = new Length("340in");

		/// <summary>
		/// Set only by SetFixedPageSize; while non-null they replace the component's own width and
		/// height in ComponentWidth and ComponentHeight.
		/// </summary>
		private Length? _activePageWidth;
		private Length? _activePageHeight;
		private StyleDesigner? _styleDesigner;

		/// <summary>
		/// Order matters: base initialization makes Component available, and shadow properties must
		/// exist before AddShadowProperty can replace the size entry.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			InitializeShadowProperties();
			AddShadowProperty(component);

			_styleDesigner = new StyleDesigner(Component!.Style, Component, StyleProperties);
			RegisterStyles(Component);

			this.ActionLists.Add(new BodyActionList(this));
		}

		/// <summary>
		/// Falls back to the Body's own Height, whereas the width falls back to the base designer's
		/// value.
		/// </summary>
		public override Length ComponentHeight => _activePageHeight ?? Component!.Height;

		public override Length ComponentWidth => _activePageWidth ?? base.ComponentWidth;

		/// <summary>
		/// The size is stored even when no root ReportDefinitionDesigner is found; in that case
		/// only the UI refresh is skipped.
		/// </summary>
		public void SetFixedPageSize(Length width, Length height)
		{
			_activePageWidth = width;
			_activePageHeight = height;
			var designerHost = GetDesignerHost();
			if (designerHost?.RootComponent != null)
			{
				if (designerHost.GetDesigner(designerHost.RootComponent) is IRootDesigner rootDesigner && rootDesigner is ReportDefinitionDesigner rootReportDesigner)
				{
					rootReportDesigner.UpdateUI();
				}
			}
		}

		public new Body? Component => base.Component as Body;

		protected override string InternalName => "Body";

		protected override bool ShouldAddUndoUnit(ComponentChangedEventArgs e)
		{
			return base.ShouldAddUndoUnit(e) && // Undo is no needed for a Body size changing of FPL that must have autoresize.
				   !(ReportDesignHelpers.IsFplReport(Component!) && e.Member.Name == nameof(ComponentSize));
		}

		public override Styles[] StyleProperties => StylesArray;

		internal override StyleDesigner StyleDesigner => _styleDesigner!;

		protected internal override DesignSize MaximalSize => new DesignSize(WidthMax, HeightMax);

		/// <summary>
		/// Only for dashboard reports, the Size shadow property is replaced by one marked
		/// non-browsable, so it is hidden from the property grid.
		/// </summary>
		private void AddShadowProperty(IComponent component)
		{
			if (ReportDesignHelpers.IsDashboardReport(component))
			{
				ShadowProperties[nameof(ComponentSize)] = new ShadowProperty(
					TypeDescriptor.CreateProperty(typeof(BodyDesigner), nameof(ComponentSize), typeof(DesignSize),
						new BrowsableAttribute(false),
						new DisplayNameAttribute(DdrResources.PropertySize),
						new DescriptionAttribute(DdrResources.PropertySizeDescription)), DdrResources.PropertySize, false);
			}
		}

		[ShadowProperty("PropertySize", "PropertySizeDescription")]
		[Category("Layout")]
		[DisplayName("Size")]
		private DesignSize ComponentSize
		{
			// Uses ComponentWidth, which may be the fixed page width, but the Body's raw Height
			// rather than the fixed height.
			get => new DesignSize(ComponentWidth, Component!.Height);
			set
			{
				// During undo or redo the recorded width is applied as is, skipping minimum-bounds
				// and report-width validation so the restored size matches exactly.
				if (!UndoService.UndoInProgress)
				{
					value = ReportDesignHelpers.ValidateMinBounds(this, value);
					SetComponentWidth(ValidateReportWidth(value.Width));
				}
				else
				{
					SetComponentWidth(value.Width);
				}

				// Height is assigned in both branches without validation.
				Component!.Height = value.Height;
			}
		}

		[ShadowProperty("PropertyColumns", "PropertyColumnsDescription")]
		[Category("Layout")]
		private int Columns
		{
			// Reads 0 when there is no report section.
			get => ReportSection?.Page.Columns ?? 0;
			set
			{
				// Edits to protected items are ignored silently rather than rejected.
				if (ReportDesignHelpers.IsItemProtected(MasterContentService, Component!))
					return;
				if (value <= 0)
					throw new ArgumentOutOfRangeException(CommonResources.PropertyColumns);
				if (ReportSection!.Page.Columns == value)
					return;
				// The ColumnsGlyph exists only for more than one column, so glyphs are rebuilt
				// only when moving to or from one column; going from 2 to 3 skips the rebuild.
				bool needUpdateGlyphs = ReportSection.Page.Columns == 1 || value == 1;
				// The width is read before the page changes and written back afterwards so it is
				// re-derived under the new column count.
				var oldSize = ComponentWidth;
				ReportSection.Page.Columns = value;
				if (needUpdateGlyphs)
				{
					Panel.InitializeGlyphs();
				}
				SetComponentWidth(oldSize);
			}
		}

		[ShadowProperty("PropertyColumnSpacing", "PropertyColumnSpacingDescription")]
		[Category("Layout")]
		private Length ColumnSpacing
		{
			// An undefined spacing is shown as the culture's default.
			get => ReportSection!.Page.ColumnSpacing.IsUndefined ? DesignerCultureService.ColumnSpacingDefault : ReportSection.Page.ColumnSpacing;
			set
			{
				if (ReportDesignHelpers.IsItemProtected(MasterContentService, Component!))
					return;
				// As with Columns, the width is captured first and reapplied after the spacing
				// changes.
				var oldSize = ComponentWidth;
				ReportSection!.Page.ColumnSpacing = value;
				SetComponentWidth(oldSize);
			}
		}

		/// <summary>
		/// The columns glyph is added only when more than one column exists.
		/// </summary>
		protected override GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel panel)
		{
			var collection = new GlyphCollection { new LayoutPanel.LayoutPanelGlyph(panel, this) };
			if (Columns > 1)
				collection.Add(new ColumnsGlyph(this, panel));
			return collection;
		}

		protected override Rectangle GetMinimumDesignersBounds()
		{
			var baseRect = base.GetMinimumDesignersBounds();
			if (Columns >= 2)
			{
				// For three or more copies the minimum width spans every column and gap, e.g. Left
				// 10, Right 110, three columns, 20 px spacing: 110*3 + 20*2 - 10 = 360.
				baseRect.Width = baseRect.Right * Columns + ConversionService.ToDisplayWidth(ColumnSpacing) * (Columns - 1) - baseRect.Left;
			}

			return baseRect;
		}

		/// <summary>
		/// Determines the complete size, including multiple columns and column spacings.
		/// </summary>
		/// <param name="size"> The initial component size </param>
		/// <returns> The complete size of the body component </returns>
		internal DesignSize GetCompleteSize(DesignSize size)
		{
			// With zero or one column the size is returned unchanged.
			return Columns <= 1 ? size : new DesignSize(GetCompleteWidth(size.Width), size.Height);
		}

		// The complete width of the body component, including multiple columns
		private Length GetCompleteWidth(Length width)
		{
			// Works in twips and keeps the original unit: a 2in width (2880) with 3 columns and
			// 0.5in spacing (720) gives 8640 + 1440 = 10080 twips, i.e. 7in.
			return Length.FromTwips(width.ToTwips() * Columns + ColumnSpacing.ToTwips() * (Columns - 1), width.OriginalUnit);
		}

		protected override int PanelWidth
		{
			get
			{
				var layoutPanelAdorn = Panel.PanelAdorner;
				// Adds the columns glyph width when the adorner's third glyph is a ColumnsGlyph.
				return Panel.Width + (layoutPanelAdorn.Glyphs.Count >= 3 && layoutPanelAdorn.Glyphs[2] is ColumnsGlyph ? layoutPanelAdorn.Glyphs[2].Bounds.Width : 0);
			}
			// Inverse of the getter using integer division: 500 px total, 3 columns and 20 px
			// spacing give (500 - 40) / 3 = 153.
			set => Panel.Width = (value - ConversionService.ToDisplayWidth(ColumnSpacing) * (Columns - 1)) / Columns;
		}

		protected override BackgroundImage? BackgroundImage
		{
			// The Body's own image is used only when its source and all its parts are set
			// explicitly; otherwise a new image is built from the computed style.
			get
			{
				if (Component == null)
					return null;
				var backgroundImage = Component.Style.BackgroundImage;
				if (backgroundImage.Source != ImageSource.Inherited &&
					!backgroundImage.Value.IsInheritedValue() &&
					!backgroundImage.MIMEType.IsInheritedValue() &&
					!backgroundImage.BackgroundRepeat.IsInheritedValue())
				{
					return backgroundImage;
				}
				if (StyleDesigner != null)
				{
					IBackgroundImage computedImage = StyleDesigner.ComputedStyle.BackgroundImage;
					return new BackgroundImage
					{
						Source = computedImage.Source,
						Value = computedImage.Value,
						MIMEType = computedImage.MIMEType,
						BackgroundRepeat = computedImage.BackgroundRepeat
					};
				}
				return null;
			}
		}

		/// <summary>
		/// FPL reports get no background brush.
		/// </summary>
		public override SolidBrush? BackgroundBrush => ReportDesignHelpers.IsFplReport(Component!) ? null : base.BackgroundBrush;

		/// <summary>
		/// Behaviour for the painted extra columns: they do not track surface drags and reject
		/// every drop.
		/// </summary>
		private sealed class DummyColumnBehavior : SectionBehavior
		{
			public DummyColumnBehavior(SectionDesigner designer) : base(designer)
			{
			}

			protected override bool IsTrackingSurfaceDrag => false;

			public override void OnDragOver(Glyph glyph, DragEventArgs e)
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private sealed class ColumnsGlyph : Glyph
		{
			private const string FontName = "Tahoma";
			private const int FontSize = 9;

			private readonly LayoutPanel _panel;
			private readonly BodyDesigner _section;

			public ColumnsGlyph(BodyDesigner section, LayoutPanel panel) : base(new DummyColumnBehavior(section))
			{
				_section = section;
				_panel = panel;
				// Links the behaviour to the root report designer when the host exposes one.
				var host = section.GetDesignerHost();
				if (host != null && host.RootComponent != null)
				{
					if (host.GetDesigner(host.RootComponent) is IRootDesigner designer && designer is ReportDefinitionDesigner rootDesigner)
					{
						((DummyColumnBehavior)Behavior).Initilaize(rootDesigner);
					}
				}
			}

			public override Control? ComponentDesigner => _section;

			public override Rectangle Bounds
			{
				get
				{
					if (_section.Parent == null)
						return new Rectangle();
					// The glyph starts at the panel's right edge and covers the remaining columns
					// and gaps: a 200 px panel, 20 px spacing and 3 columns give (20 + 200) * 2 =
					// 440 px.
					var rect = _section.BehaviorService.ControlRectInAdornerWindow(_panel);
					int space = ConversionService.ToDisplayWidth(_section.ColumnSpacing);
					int width = rect.Width;
					rect.X = rect.Right;
					rect.Width = (space + width) * (_section.Columns - 1);
					return rect;
				}
			}

			public override IComponent? Component => _panel == null ? null : _section.Component;

			public override Cursor? GetHitTest(Point point)
			{
				// For sections other than the last, a 2 px strip along the bottom returns a split
				// cursor; it is tested before the general bounds check.
				if (!_section.IsLast)
				{
					Rectangle rect = new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, 2);
					if (rect.Contains(point))
					{
						return Cursors.HSplit;
					}
				}
				if (!Bounds.Contains(point))
					return null;
				return Behavior!.Cursor;
			}

			public override Guid UIContext => UIContexts.DefaultUIContext;

			private static Color GetBorderColor() => Color.FromKnownColor(KnownColor.ControlDark);
			private static Color GetSpaceColor() => Color.FromKnownColor(KnownColor.Gainsboro);
			private static Color GetColumnColor() => Color.FromArgb(245, 245, 245);

			private static StringFormat GetTextFormat() => new StringFormat(StringFormat.GenericDefault)
			{
				Trimming = StringTrimming.EllipsisCharacter,
				LineAlignment = StringAlignment.Center,
				Alignment = StringAlignment.Center
			};

			private ConversionService ConversionService => _section.ConversionService;

			/// <summary>
			/// Draws the gap and then the column for the given extra column, counted from 1; column
			/// i starts at Bounds.X + (panel width + spacing) * (i - 1).
			/// </summary>
			private void PaintColumn(Graphics graphics, int columnNumber)
			{
				var bounds = Bounds;
				var width = _panel.Width;
				var spacing = ConversionService.ToDisplayWidth(_section.ColumnSpacing);
				bounds.X += (width + spacing) * (columnNumber - 1);
				bounds.Width = spacing - 1;
				bounds.Height += 1;
				using (var spaceBrush = new SolidBrush(GetSpaceColor()))
				{
					graphics.FillRectangle(spaceBrush, bounds);
				}
				using (var borderPen = new Pen(GetBorderColor()))
				{
					graphics.DrawLine(borderPen, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
					// The last extra column is widened to reach the glyph's right edge: Bounds
					// 440, 3 columns, width 200, spacing 20 give 440 - 220 - 20 + 2 = 202.
					if (columnNumber == _section.Columns - 1)
					{
						if (_section.Columns < 2)
							width = Bounds.Width;
						else
							width = Bounds.Width - (_section.Columns - 2) * (width + spacing) - spacing + 2;
					}
					// The bottom border is drawn only for the last section.
					if (_section.IsLast)
					{
						graphics.DrawLine(borderPen, bounds.Left, bounds.Bottom, bounds.Right + width, bounds.Bottom);
					}
					bounds.X = bounds.Right;
					bounds.Width = width;
					graphics.DrawLine(borderPen, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom - 1);
				}
				using (var columnBrush = new SolidBrush(GetColumnColor()))
				{
					graphics.FillRectangle(columnBrush, bounds);
				}
				using (var font = new Font(FontName, FontSize))
				{
					using (var fontBrush = new SolidBrush(GetBorderColor()))
					{
						// The real panel is column 1, so painted column i is labelled i + 1.
						string text = CommonResources.BodyColumnText + " " + (columnNumber + 1);
						graphics.DrawString(text, font, fontBrush, bounds, GetTextFormat());
					}
				}
			}

			public override void Paint(PaintEventArgs? e)
			{
				if (_section.Parent == null)
				{
					return;
				}
				if (e == null || e.Graphics == null)
					return;
				// Paints only the extra columns, 1 through Columns - 1; nothing is drawn for a
				// single column.
				for (int i = 1; i < _section.Columns; i++)
				{
					PaintColumn(e.Graphics, i);
				}
			}
		}

		/// <summary>
		/// Smart-panel items and command handlers for the Body.
		/// </summary>
		private sealed class BodyActionList : ReportItemCompositeCommands
		{
			private readonly BodyDesigner designer;

			public BodyActionList(BodyDesigner designer) : base(designer)
			{
				if (designer == null)
				{
					throw new ArgumentException("designer");
				}
				this.designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var actionList = new DesignerActionItemCollection
				{
					new DesignerActionHeaderItem("Appearance"),
					new DesignerActionHeaderItem("Layout")
				};

				// Adds one property item for each shadow descriptor that qualifies as a Body
				// designer property; descriptors declared on BodyDesigner are bound to the
				// designer and the others to the Body component.
				foreach (System.ComponentModel.PropertyDescriptor descriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(Body)))
					{
						actionList.Add(new DesignerActionPropertyItem(descriptor,
							descriptor.ComponentType == typeof(BodyDesigner) ? (IComponent)designer : designer.Component!));
					}
				}

				InferCommandItems(this, actionList);

				return actionList;
			}

			#region Commands handlers for menu items

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnProperties(ICollection components, out ICollection? result)
			{
				result = null;
				var id = PeekExecutionContext() as CommandID;
				// Only command IDs 397 and 28 open the smart panel; any other ID returns NoError
				// without acting.
				if (id!.ID == 397 || id.ID == 28)
				{
					designer.OpenSmartPanel();
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 11, "UpdateChangeZindexStatus")]
			private CommandStatus OnBringToFront(ICollection components, out ICollection? result)
			{
				base.OnBringToFront(components, out result);
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 33, "UpdateChangeZindexStatus")]
			private CommandStatus OnSendToBack(ICollection components,
				out ICollection? result)
			{
				base.OnSendToBack(components, out result);
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateOnDelete")]
			protected CommandStatus OnDelete(ICollection components, out ICollection result)
			{
				return base.OnDelete(components, out result)!;
			}

			/// <summary>
			/// Delete is enabled only when the primary selection is not the Body itself, the report
			/// is not FPL, and the selection is not a protected content placeholder.
			/// </summary>
			private CommandState UpdateOnDelete(int commandID)
			{
				var service = GetService(typeof(IMasterContentService)) as IMasterContentService;
				bool enabled = designer.SelectionService.PrimarySelection != designer.Component &&
						 !ReportDesignHelpers.IsFplReport(designer.Component) &&
						 !ReportDesignHelpers.IsProtectedContentPlaceHolder(service, designer.SelectionService.PrimarySelection as ReportItem);
				return new CommandState(true, enabled, false);
			}

			#endregion
		}
	}
}
