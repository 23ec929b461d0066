/*
 * Provides design-time support for a table-of-contents report item: it shadows the item's
 * properties through a helper, keeps a fixed height for fixed-page layouts, builds wizard pages
 * and paints a preview of the levels. Initialize creates DesignerImpl, which wraps the item's
 * level list and style, and the FixedSizeGlyph, then subscribes to level-list and selection
 * changes so the surface repaints or the glyph is shown or hidden. Setting ComponentSize
 * recomputes FixedSize, which writes only FixedHeight back to the item. TocGlyph.Paint converts
 * the control bounds to twips and fills the background. It then draws one measured row per level,
 * optionally after a banner row, moving down by each row's height plus padding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
	using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;

	/// <summary>
	/// Designer for a TableOfContents item; IFixedSizeDesigner lets the fixed-size glyph read its
	/// glyph and location, and IWizardProvider supplies the smart-panel wizard.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class TocDesigner : ReportItemDesigner, IFixedSizeDesigner, IWizardProvider
	{
		/// <summary>
		/// Created in InitializeProperties during Initialize; members that dereference it without a
		/// null check (InitializeComponentDefaults, OnComponentChanged, HasStyleName) rely on
		/// Initialize having run first.
		/// </summary>
		private DesignerImpl _designer;

		/// <summary>
		/// Created to resize height only; it is placed on the adorner only while this item is the
		/// sole selection in an FPL report.
		/// </summary>
		private FixedSizeGlyph _fixedSizeGlyph;

		private const float TwipsPerPoint = 20;
		/// <summary>
		/// Used in Paint to turn device pixels into twips, e.g. at 96 DPI the ratio is 1440 / 96 =
		/// 15 twips per pixel.
		/// </summary>
		private const float TwipsPerInch = 1440;

		/// <summary>
		/// Runs once before the type is first used and registers CommonResources with the
		/// ToCSmartPanel resource type through EmbeddedResourceManager, ahead of any wizard title
		/// or level prefix read from ToCSmartPanel.
		/// </summary>
		static TocDesigner()
		{
			EmbeddedResourceManager.InjectTo(typeof(ToCSmartPanel), typeof(CommonResources));
		}

		/// <summary>
		/// Registers the preferred initial size of a new item, 13cm x 3cm in metric cultures and
		/// 5in x 1in otherwise; nothing is registered when the culture service is not available.
		/// </summary>
		public TocDesigner()
		{
			var culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (culture != null)
			{
				culture.AddPreferableComponentSize(typeof(TocDesigner), culture.IsMetric ? new DesignSize("13cm", "3cm") : new DesignSize("5in", "1in"));
			}
		}

		FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph => _fixedSizeGlyph;

		DesignPoint IFixedSizeDesigner.CurrentLocation => base.CurrentLocation;

		internal IStyleSheetService StyleSheetService { get; private set; }

		internal override StyleDesigner StyleDesigner => _designer?.StyleDesigner;

		private TableOfContents Toc => ReportItem as TableOfContents;

		/// <summary>
		/// Order matters: base.Initialize provides the site and services, and InitializeProperties
		/// must run before the subscription below because it creates _designer.Levels;
		/// StyleSheetService stays null when no such service is registered.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			InitializeProperties(Toc);
			if(_designer != null && _designer.Levels != null)
			{
                _designer.Levels.ListChanged += LevelsOnListChanged;
			}

			if(NotificationService != null)
			{
				NotificationService.SelectionChanged += SelectionChangedCallback;
			}

			StyleSheetService = GetService(typeof(IStyleSheetService)) as IStyleSheetService;
		}

		/// <summary>
		/// Gives every existing level 2pt padding on each side, the same padding CreateItem gives
		/// newly added levels; returns early when the component is not a TableOfContents.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			if (Toc == null)
				return;
			var defaultPadding = new PaddingDesigner("2pt", "2pt", "2pt", "2pt");
			foreach (var level in _designer.Levels)
			{
				level.Style.Padding = defaultPadding;
			}
		}

		/// <summary>
		/// Acts only in FPL reports: the fixed-size glyph is added when this item is the single
		/// selected component and removed otherwise, and the surface is invalidated in both cases
		/// so the change shows.
		/// </summary>
		private void SelectionChangedCallback(object sender, EventArgs e)
		{
			if (Component.IsFplReport())
			{
				if (IsComponentSelected && SelectionService.SelectionCount == 1)
				{
					BehaviorService.AddToDefaultAdorner(_fixedSizeGlyph);
				}
				else
				{
					BehaviorService.RemoveGlyph(_fixedSizeGlyph);
				}
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Undoes the level-list subscription and, for FPL reports, the selection subscription and
		/// the glyph before the base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_designer != null && _designer.Levels != null)
				{
                    _designer.Levels.ListChanged -= LevelsOnListChanged;
				}

				if (Component.IsFplReport())
				{
					NotificationService.SelectionChanged -= SelectionChangedCallback;
					BehaviorService.RemoveGlyph(_fixedSizeGlyph);
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The preview draws one row per level, so any add, remove or change in the level list
		/// repaints the surface.
		/// </summary>
		private void LevelsOnListChanged(object sender, ListChangedEventArgs args)
		{
			if (BehaviorService != null)
			{
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Label is always hidden; FixedHeight and OverflowName are offered only when the item
		/// belongs to an FPL report, and every other name falls back to the base rule.
		/// </summary>
		protected override bool IsApplicable(string name)
		{
			if (name == "Label")
			{
				return false;
			}

			if(name == "FixedHeight" || name == "OverflowName")
			{
				return ((IComponent)ReportItem).IsFplReport();
			}

			return base.IsApplicable(name);
		}

		/// <summary>
		/// Any component change drops cached rendering objects and repaints; a stylesheet change
		/// also invalidates each level's computed style when a non-default style name is in use, so
		/// the next paint resolves styles again.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && e.Component != null)
			{
				DeleteRenderingObjects();
				BehaviorService.Invalidate();
			}

			if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
			{
				foreach (var level in _designer.Levels)
					level.Style.InvalidateComputedStyle();
			}

			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// True when the item itself or at least one level has a style name other than the default
		/// style's name.
		/// </summary>
		protected override bool HasStyleName()
		{
			return base.HasStyleName() || _designer.Levels.Any(a => a.Style.StyleName != Style.DefaultStyle.StyleName);
		}

		/// <summary>
		/// Intentionally empty override: nothing is copied to the destination item.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem destination)
		{ }

		/// <summary>
		/// Copies every property descriptor exposed by DesignerImpl into ShadowProperties by name,
		/// so grid edits go to the helper; FixedSize is then added as a non-browsable property so
		/// ComponentSize can set it through SetShadowProperty without it appearing in the grid.
		/// </summary>
		private void InitializeProperties(TableOfContents toc)
		{
			_designer = new DesignerImpl(toc, this);
			_fixedSizeGlyph = new FixedSizeGlyph(BehaviorService, this, FixedSizeGlyphBehavior.AdjustOnlyHeight);

			foreach (PropertyDescriptor descriptor in ((IEnumerable)_designer.GetProperties()).OfType<PropertyDescriptor>())
			{
				ShadowProperties[descriptor.Name] = descriptor;
			}

			this.AddProperty(this, x => x.FixedSize, new BrowsableAttribute(false));
		}

		/// <summary>
		/// The setter clamps the new size to the min/max limits, derives the new fixed size from
		/// the current FixedHeight and that size, and stores it through the shadow property, or
		/// directly while an undo is running; the base size is assigned last.
		/// </summary>
		[ShadowProperty(nameof(Resources.PropertySize), nameof(Resources.PropertySizeDescription), true)]
		[LocalizedCategory("Layout")]
		[DisplayName("Size")]
		[RefreshProperties(RefreshProperties.All)]
		protected override DesignSize ComponentSize
		{
			get { return base.ComponentSize; }
			set
			{
				value = RestrictToMinMaxSize(value);
				DesignSize newFixedSize = UpdateFixedSize(new DesignSize(Length.Empty, Toc.FixedHeight), value);
				if (!UndoService.UndoInProgress)
				{
					SetShadowProperty(nameof(FixedSize), newFixedSize);
				}
				else
				{
					FixedSize = newFixedSize;
				}

				base.ComponentSize = value;
			}
		}

		/// <summary>
		/// The width always comes from ComponentWidth and the height from the item's FixedHeight;
		/// the setter restricts the value and keeps only its height, so any width passed in is
		/// dropped.
		/// </summary>
		public DesignSize FixedSize
		{
			get { return GetComponentFixedSize(ComponentWidth, Toc.FixedHeight); }
			set
			{
				value = RestrictFixedSize(value);
				Toc.FixedHeight = value.Height;
			}
		}

		/// <summary>
		/// Builds four wizard steps in this order: General, Visibility, Appearance and DataOutput,
		/// each page attached to the shared DesignerImpl.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			string title = ToCSmartPanel.ToCSmartPanelTitle;
			var site = ReportItem.Site;
			var wizardRoot = new WizardGroup(null, null, site);
			wizardRoot.AddStep(new ToCPages.GeneralPage(site, this)
				.Attach(_designer, add: true), title, ToCSmartPanel.StepGeneral, ToCSmartPanel.General_16);
			wizardRoot.AddStep(new ToCPages.VisibilityPage(site, this)
				.Attach(_designer, add: true), title, ToCSmartPanel.StepVisibility, ToCSmartPanel.Visibility_16);
			wizardRoot.AddStep(new ToCPages.AppearancePage(site, this)
				.Attach(_designer, add: true), title, ToCSmartPanel.StepAppearance, ToCSmartPanel.Appearance_16);
			wizardRoot.AddStep(new ToCPages.DataOutputPage(site, this)
				.Attach(_designer, add: true), title, ToCSmartPanel.StepDataOutput, ToCSmartPanel.DataOutput_16);
			return wizardRoot;
		}

		/// <summary>
		/// Created on the first ControlGlyph access and reused afterwards.
		/// </summary>
		private TocGlyph _controlGlyph;

		public override Glyph ControlGlyph
		{
			get { return _controlGlyph ?? (_controlGlyph = new TocGlyph(BehaviorService, this)); }
		}

		/// <summary>
		/// Holds the properties and style designer shown for the item; the outer designer copies
		/// its descriptors into ShadowProperties.
		/// </summary>
		internal sealed class DesignerImpl : ItemDesignerBase
		{
			private readonly TableOfContents _toc;
			private readonly TocDesigner _tocDesigner;
			private readonly StyleDesigner _styleDesigner;


			public DesignerImpl(TableOfContents toc, TocDesigner tocDesigner)
			{
				_toc = toc;
				_tocDesigner = tocDesigner;
				// Site is set before LevelCollection.New so the collection shares the item's site.
				Site = toc.Site;
				Levels = LevelCollection.New(toc, Site);
				this.AddProperty(this, x => x.FixedHeight, Categories.Layout, new TypeConverterAttribute(typeof(LengthConverter)));
				this.AddProperty(toc, x => x.OverflowName, Categories.Data, new TypeConverterAttribute(typeof(OverflowNameConverter)), new DescriptionAttribute(CommonResources.PropertyOverflowNameDescription));
				this.AddProperty(this, x => x.Levels, Categories.Data, new DescriptionAttribute(CommonResources.PropertyLevelsDescription));
				// Page-break and NewPage properties are registered only for items outside
				// dashboard reports.
				if (!toc.IsDashboardReport())
				{
					this.AddProperty(toc, x => x.PageBreakAtStart, Categories.Layout);
					this.AddProperty(toc, x => x.PageBreakAtEnd, Categories.Layout);
					this.AddProperty(toc, x => x.NewPage, new DisplayNameAttribute(Resources.PropertyNewPage), new DescriptionAttribute(Resources.PropertyNewPageDescription), Categories.Layout, Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.NewPage));
				}

				// Only border, background, MaxLevel and StyleName style properties are exposed at
				// item level; font, color and padding belong to each level.
				var styleProperties = new[] { Styles.BorderStyle, Styles.BorderWidth, Styles.BorderColor, Styles.BackgroundColor, Styles.MaxLevel, Styles.StyleName };
				_styleDesigner = new StyleDesigner(toc.Style, toc, styleProperties);
				_styleDesigner.SetBordersNotExpandableTypeConverters();
				_styleDesigner.SetRdl2008();

				RegisterStyles(this, _styleDesigner, styleProperties);
			}

			public StyleDesigner StyleDesigner => _styleDesigner;

			public LevelCollection Levels { get; private set; }

			/// <summary>
			/// Delegates to the outer FixedSize; the setter passes a zero width because the
			/// FixedSize setter keeps only the height.
			/// </summary>
			public Length FixedHeight
			{
				get { return _tocDesigner.FixedSize.Height; }
				set { _tocDesigner.FixedSize = new DesignSize(_tocDesigner.DesignerCultureService.ZeroLength, value); }
			}
		}

		/// <summary>
		/// Wraps one TableOfContentsLevel; its style designer supplies the computed style that
		/// TocGlyph.Paint uses to measure and draw that level's row.
		/// </summary>
		[Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
		internal sealed class LevelDesigner : ItemDesignerBase, IItemDesigner<TableOfContentsLevel>
		{
			/// <summary>
			/// Keeps the descriptor returned when the Name property is registered.
			/// </summary>
			public readonly PropertyDescriptor NameProperty;

			public LevelDesigner(TableOfContentsLevel level)
			{
				Component = level;
				this.AddProperty(level, x => x.DataElementName, Categories.Data);
				NameProperty = this.AddProperty(level, x => x.Name, Categories.Misc);
				var styleProperties = new[] { Styles.BackgroundColor, Styles.Color, Styles.Font, Styles.Padding, Styles.TextAlign, Styles.TextDecoration, Styles.DisplayFillCharacters, Styles.DisplayPageNumber, Styles.LeadingChar, Styles.TextIndent, Styles.StyleName };
				Style = new StyleDesigner(level.Style, styleProperties, removeExpanded: false);
				RegisterStyles(this, Style, styleProperties);
			}

			public const string DefaultPadding = "2pt";

			[Browsable(false)]
			public TableOfContentsLevel Component { get; private set; }

			[Browsable(false)]
			public StyleDesigner Style { get; private set; }

			/// <summary>
			/// Builds four wizard steps for a level in this order: General, Appearance, Font and
			/// Format, each attached to this designer.
			/// </summary>
			public IWizardNavigator CreateWizard()
			{
				string caption = ToCSmartPanel.LevelSmartPanelTitle;
				var wizardRoot = new WizardGroup(null, null, Site);
				wizardRoot.AddStep(new LevelPages.GeneralPage(Site)
					.Attach(this, add: true), caption, ToCSmartPanel.StepGeneral, ToCSmartPanel.General_16);
				wizardRoot.AddStep(new LevelPages.AppearancePage(Site)
					.Attach(this, add: true), caption, ToCSmartPanel.StepAppearance, ToCSmartPanel.Appearance_16);
				wizardRoot.AddStep(new LevelPages.FontPage(Site)
					.Attach(this, add: true), caption, ToCSmartPanel.StepFont, ToCSmartPanel.Font_16);
				wizardRoot.AddStep(new LevelPages.FormatPage(Site)
					.Attach(this, add: true), caption, ToCSmartPanel.StepFormat, ToCSmartPanel.Format_16);
				return wizardRoot;
			}
		}

		/// <summary>
		/// Design-time collection over the item's Levels list; the constructor is private so
		/// instances come from New, which sets Site before Initialize loads the levels.
		/// </summary>
		internal sealed class LevelCollection : DesignCollection<TableOfContentsLevel, LevelDesigner>
		{
			private readonly TableOfContents _toc;

			private LevelCollection(TableOfContents toc)
			{
				_toc = toc;
			}

			public static LevelCollection New(TableOfContents toc, ISite site)
			{
				var collection = new LevelCollection(toc) { Site = site };
				collection.Initialize(toc.Levels);
				return collection;
			}

			/// <summary>
			/// Picks the first free name made of the prefix and an index starting at 1, compared
			/// case-sensitively and ignoring levels with empty names; e.g. with prefix+1 and
			/// prefix+3 taken, the loop tries 1, then takes 2. The type argument is not used.
			/// </summary>
			protected override TableOfContentsLevel CreateItem(Type type)
			{
				string name;
				int index = 1;
				do
				{
					name = ToCSmartPanel.LevelPrefix + index++;
				} while (_toc.Levels.Any(level => !string.IsNullOrEmpty(level.Name) && level.Name.Equals(name)));

				var item = new TableOfContentsLevel { Name = name };
				item.Style.PaddingLeft = item.Style.PaddingRight = "2pt";
				item.Style.PaddingTop = item.Style.PaddingBottom = "2pt";
				return item;
			}

			public override LevelDesigner CreateDesigner(TableOfContentsLevel level)
			{
				return new LevelDesigner(level);
			}
		}

		/// <summary>
		/// Draws the selection frame plus a text preview of all levels inside the control bounds.
		/// </summary>
		private sealed class TocGlyph : ControlBodyGlyph
		{
			private LevelDesigner _licenseItemLevel;
			private readonly TocDesigner _designer;

			public TocGlyph(BehaviorService behaviorService, TocDesigner designer) : base(behaviorService, designer)
			{
				_designer = designer;
			}

			/// <summary>
			/// Extends ControlBounds by one pixel to the right and bottom.
			/// </summary>
			public override Rectangle ClipBounds
			{
				get
				{
					Rectangle rectangle = ControlBounds;
					rectangle.Width += 1;
					rectangle.Height += 1;
					return rectangle;
				}
			}

			/// <summary>
			/// Reports the fixed-size area when the fixed-size glyph exists and the base bounds
			/// otherwise, while ControlBounds below always keeps the base bounds used for painting.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _designer._fixedSizeGlyph == null)
					{
						return base.Bounds;
					}

					return _designer._fixedSizeGlyph.GetFixedSizeBounds();
				}
			}

			protected internal override Rectangle ControlBounds => base.Bounds;

			/// <summary>
			/// Built on first use and cached: a synthetic level not in the item's list, drawn in
			/// red, centered, with minimal indent and no page number, whose name is the formatted
			/// banner text and whose site wraps the DesignerImpl site as "licenseItem".
			/// </summary>
			private LevelDesigner LicenseItemLevel
			{
				get
				{
					if (_licenseItemLevel == null)
					{
						var level = new TableOfContentsLevel
						{
							Name = string.Format(ToCSmartPanel.TocLicenseBanner, ProductInfo.MajorVersion, "sales@vendor.example"),
							Style =
							{
								Color = ExpressionInfo.FromString("Red"),
								TextAlign = ExpressionInfo.FromString("Center"),
								TextIndent = Style.MinTextIndent.ToString(System.Globalization.CultureInfo.InvariantCulture)
							}
						};

						var designer = _designer._designer;
						_licenseItemLevel = new LevelDesigner(level)
						{
							Style = {DisplayPageNumber = false}
						};
						_licenseItemLevel.Site = new ItemSite(() => designer.Site, _licenseItemLevel, "licenseItem");
					}

					return _licenseItemLevel;
				}
			}

			/// <summary>
			/// Draws the fixed-size frame first; a selection-only paint skips the preview and only
			/// calls the base paint.
			/// </summary>
			public override void Paint(PaintEventArgs e)
			{
				if (_designer._fixedSizeGlyph != null)
				{
					_designer._fixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
				}

				if (PaintSelectionOnly(e))
				{
					base.Paint(e);
					return;
				}

				Graphics g = e.Graphics;
				// The saved state is restored in finally, also on the early return when no
				// expression evaluator is available.
				GraphicsState state = g.Save();

				g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
				try
				{
					// Twips per device pixel on each axis, e.g. 1440 / 96 = 15 at 96 DPI.
					float ratioX = TwipsPerInch / g.DpiX;
					float ratioY = TwipsPerInch / g.DpiY;

					//Adjust geometry transform
					float offsetX = g.Transform.OffsetX * ratioX;
					float offsetY = g.Transform.OffsetY * ratioY;
					g.TranslateTransform(offsetX - g.Transform.OffsetX, offsetY - g.Transform.OffsetY, MatrixOrder.Append);

					//switch to Twips units
					GraphicsUnit prevPageUnit = g.PageUnit;
					float pageScale = g.PageScale;

					// Control bounds converted to twips; x and y then track the drawing position,
					// with y moving down row by row.
					RectangleF bounds = new RectangleF((float)ControlBounds.X * ratioX, (float)ControlBounds.Y * ratioY, (float)ControlBounds.Width * ratioX, (float)ControlBounds.Height * ratioY);
					float x = bounds.Left;
					float y = bounds.Top;
					IExpressionEvaluatorService evaluator = _designer.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
					if (evaluator == null)
						return;

					g.TwipsUnit();

					var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
					IDrawingCanvas ctx = GraphicsCanvasFactory.Create(g, _designer.FontsFactory, new GraphicsCanvasFactory.CanvasSettings
					{
						LineBreaking = configurationManager.GetLineBreaking(),
						FontHinting = configurationManager.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.Simple,
					});
					// Fills the whole control area with the item's own style before any level rows
					// are drawn.
					FillRectangle(ctx, evaluator, _designer.Toc.Style, _designer.StyleSheetService, bounds);

					//Content
					var tocInfo = _designer.GetReportDefinition()?.Report.DocumentMap ?? new DocumentMap();
					// The path starts as {1}; after each non-banner row it gains another 1, so
					// rows get paths {1}, {1,1}, {1,1,1} and show numbers such as "1", "1.1",
					// "1.1.1".
					int[] levelIndexPath = new int[] { 1 };
					int[] levelIndexPathPrev = levelIndexPath;
					var designer = _designer._designer;

					var allLevels = new List<LevelDesigner>();

					var reportDefinition = _designer.GetReportDefinition();
					// The banner row is drawn first for every license level other than
					// Professional and ProfessionalTrial.
					if (reportDefinition.LicenseLevel != LicenseLevel.Professional &&
						reportDefinition.LicenseLevel != LicenseLevel.ProfessionalTrial)
					{
						allLevels.Add(LicenseItemLevel);
					}

					allLevels.AddRange(designer.Levels);

					foreach (var designerItemLevel in allLevels)
					{
						TableOfContentsLevel item = designerItemLevel.Component;
						string number = FormatLevels(tocInfo, levelIndexPath, _designer.StyleSheetService);
						// The banner is recognized by its name; only real levels lengthen the
						// path, so the first real level still gets {1}.
						bool isFullTocHeader = item.Name != string.Format(ToCSmartPanel.TocLicenseBanner, ProductInfo.MajorVersion, "sales@vendor.example");
						if (isFullTocHeader)
						{
							levelIndexPath = levelIndexPath.Concat(levelIndexPathPrev).ToArray();
						}
						// Resolves the numbering style: the stylesheet style for index + 1 when it
						// is not None, else the DocumentMap level at that index, else the map's
						// default; the banner has index -1 and gets no stylesheet style.
						int levelIndex = designer.Levels.IndexOf(designerItemLevel);
						var presetStyle = levelIndex < 0 ? null : _designer.StyleSheetService.GetStyle(levelIndex + 1);
						NumberingStyle? currentNumberingStyle = presetStyle != null ? (NumberingStyle?)Enum.Parse(typeof(NumberingStyle), presetStyle.NumberingStyle.ToString(), true) : null;
						currentNumberingStyle = currentNumberingStyle.HasValue && currentNumberingStyle.Value != NumberingStyle.None ? currentNumberingStyle : levelIndex >= 0 && levelIndex < tocInfo.Levels.Count ? tocInfo.Levels[levelIndex].NumberingStyle : tocInfo.NumberingStyle;
						// The number prefix is drawn only when it is non-empty, the row is not the
						// banner and the resolved style is not None.
						bool shouldDrawNumberPart = !string.IsNullOrEmpty(number) && designerItemLevel != _licenseItemLevel && currentNumberingStyle != NumberingStyle.None;
						string leadingChar = evaluator.Evaluate(designerItemLevel.Style.ComputedStyle.LeadingChar, "");

						//padding
						var padding = designerItemLevel.Style.ComputedStyle.Padding;
						var paddings = new
						{
							Left = new Length((string)evaluator.Evaluate(padding.Left)),
							Right = new Length((string)evaluator.Evaluate(padding.Right)),
							Top = new Length((string)evaluator.Evaluate(padding.Top)),
							Bottom = new Length((string)evaluator.Evaluate(padding.Bottom)),
						};

						float scalingFactor = _designer.ConversionService.ScalingFactor;
						var paddingsToTwips = new
						{
							Left = paddings.Left.ToTwips() * scalingFactor,
							Top = paddings.Top.ToTwips() * scalingFactor,
							Right = paddings.Right.ToTwips() * scalingFactor,
							Bottom = paddings.Bottom.ToTwips() * scalingFactor
						};

						// Width left for text between the left and right padding; it is also where
						// the right tab stop for the page number goes.
						float localWidth = bounds.Width - paddingsToTwips.Left - paddingsToTwips.Right;

						Color color = evaluator.Evaluate(designerItemLevel.Style.ComputedStyle.Color, "Black").ColorFromString();

						FontInfo font = GetFont(evaluator, designerItemLevel.Style);

						bool displayPageNumber = designerItemLevel.Style.DisplayPageNumber;
						bool displayFills = designerItemLevel.Style.DisplayFillCharacters;
						// A tab before the page-number placeholder lets the right tab stop push it
						// to the row's right edge.
						string pageNumberPart = "\t" + PageNumberFake;
						var localePart = shouldDrawNumberPart ? number + "\t" : "";
						// Composes e.g. number + tab + name + tab + placeholder; the number part
						// and page part are left out when they are not shown.
						string localText = string.Format("{0}{1}{2}", localePart, item.Name, displayPageNumber ? pageNumberPart : "");
						StringFormatEx baseFormat = GetStringFormat(evaluator, designerItemLevel.Style.ComputedStyle.TextAlign);

						// The number is measured without width limits so the first tab stop can be
						// placed at least past its end.
						var numberingPartWidth = _designer.MetricsProvider.MeasureString(font, number, baseFormat, float.PositiveInfinity, float.PositiveInfinity).Width;
						// The gap before the page number is filled with the level's leading
						// character when fill characters are on, otherwise with a space.
						StringFormatEx sf = GetStringFormatEx(designerItemLevel, numberingPartWidth, localWidth, baseFormat, shouldDrawNumberPart, displayFills ? leadingChar : " ");
						TextMetrics textMetrics = _designer.MetricsProvider.MeasureString(font, localText, sf, localWidth, float.PositiveInfinity);
						SizeF textSize = new SizeF((float)System.Math.Round(textMetrics.Width), (float)System.Math.Round(textMetrics.Height));

						//background
						DrawLevelBackground(_designer, designerItemLevel, evaluator, y, bounds, textSize.Height + paddingsToTwips.Top + paddingsToTwips.Bottom, ctx);

						y += paddingsToTwips.Top;

						//text
						DrawText(localText, ctx, font, color, sf, x + paddingsToTwips.Left, y, bounds.Right - paddingsToTwips.Right, bounds.Bottom, textSize);

						// Moves y below this row so the next level starts under it.
						y += textSize.Height + paddingsToTwips.Bottom;
					}

					// Restores the original page unit and scale before the selection is drawn on
					// top.
					g.PageUnit = prevPageUnit;
					g.PageScale = pageScale;

					DoParentSelection(e.Graphics);

				}
				finally
				{
					//Restore transform
					g.Restore(state);
				}

				base.Paint(e);
			}

			/// <summary>
			/// Case-insensitive: empty, General, Left and Justify give Near, Center gives Center,
			/// and any other value gives Far.
			/// </summary>
			private static StringAlignmentEx GetHorizontalAlignment(IExpressionEvaluatorService evaluator, ExpressionInfo expression)
			{
				string horizontalAlignment = evaluator.Evaluate(expression, "General");
				if (string.IsNullOrEmpty(horizontalAlignment) ||
					string.Equals(horizontalAlignment, "General", StringComparison.InvariantCultureIgnoreCase) ||
					string.Equals(horizontalAlignment, "Left", StringComparison.InvariantCultureIgnoreCase) ||
					string.Equals(horizontalAlignment, "Justify", StringComparison.InvariantCultureIgnoreCase))
				{
					return StringAlignmentEx.Near;
				}
				if (string.Equals(horizontalAlignment, "Center", StringComparison.InvariantCultureIgnoreCase))
				{
					return StringAlignmentEx.Center;
				}
				return StringAlignmentEx.Far;
			}

			/// <summary>
			/// Adds a left tab stop at the larger of the scaled TextIndent and the number width,
			/// e.g. indent 360 twips with a 500-twip number gives 500, and a right tab stop at
			/// localWidth filled with leadingChar when the page number is shown; positions are
			/// truncated to int.
			/// </summary>
			private StringFormatEx GetStringFormatEx(LevelDesigner levelDesigner, float numberingPartWidth, float localWidth, StringFormatEx horizontalAlignment
				, bool shouldDrawNumberingPart = false, string leadingChar = "")
			{
				List<TabStop> tabStops = new List<TabStop>();

				if (shouldDrawNumberingPart)
				{
					float indent = new Length((string)levelDesigner.Style.ComputedStyle.TextIndent).ToTwips() * _designer.ConversionService.ScalingFactor;
					if (indent < numberingPartWidth)
					{
						indent = numberingPartWidth;
					}
					tabStops.Add(new TabStop((int)indent, " ", TabType.Left));
				}
				if (levelDesigner.Style.DisplayPageNumber)
				{
					tabStops.Add(new TabStop((int)localWidth, leadingChar, TabType.Right));
				}

				// The base format is cloned so the shared base format is not changed by the tab
				// stops and wrap mode.
				StringFormatEx sf = horizontalAlignment.Clone();
				sf.WrapMode = WrapMode.WordWrap;
				sf.TabStops = tabStops.ToItemCollection();
				return sf;
			}

			private static readonly string PageNumberFake = CommonResources.PageNumberFakeSymbol;

			/// <summary>
			/// Draws the text clipped to the area right of x and above maxBottom; when that area is
			/// empty the rectangle passed is empty.
			/// </summary>
			private static void DrawText(string text, IDrawingCanvas ctx, FontInfo font, Color color, StringFormatEx stringFormat, float x, float y, float maxRight, float maxBottom, SizeF textSize)
			{
				var bounds = CalculateBounds(x, y, maxRight, maxBottom, textSize.Height);
				ctx.DrawString(text, font, ctx.CreateSolidBrush(color), bounds, stringFormat);
			}

			/// <summary>
			/// Fills the level's background over the row height, clipped to the control; nothing is
			/// drawn once a row starts at or below the bottom.
			/// </summary>
			private static void DrawLevelBackground(TocDesigner designer, LevelDesigner item, IExpressionEvaluatorService evaluator, float y, RectangleF bounds, float clearingHeight, IDrawingCanvas ctx)
			{
				RectangleF backBounds = CalculateBounds(bounds.Left, y, bounds.Right, bounds.Bottom, clearingHeight);
				if (backBounds.IsEmpty)
					return;
				FillRectangle(ctx, evaluator, item.Component.Style, designer.StyleSheetService, backBounds);
			}

			/// <summary>
			/// Formats each path position at depth i with the stylesheet style i + 1 when it is not
			/// None, else the DocumentMap level i or the map's default; empty parts are dropped and
			/// the rest joined with ".", e.g. {1,1} with numeric styles gives "1.1".
			/// </summary>
			private static string FormatLevels(DocumentMap tocInfo, IEnumerable<int> levelIndexPath, IStyleSheetService styleSheetService)
			{
				return string.Join(".",
					levelIndexPath
						.Select((pos, i) =>
						{
							var presetStyle = styleSheetService?.GetStyle(i + 1);
							NumberingStyle? currentNumberingStyle = presetStyle != null ? (NumberingStyle?)Enum.Parse(typeof(NumberingStyle), presetStyle.NumberingStyle.ToString(), true) : null;
							if (currentNumberingStyle != null && currentNumberingStyle != NumberingStyle.None)
							{
								return global::GrapeCity.ActiveReports.Rendering.Tools.ConvertNumber.ToString(pos, currentNumberingStyle.Value);
							}
							var ns = (i < tocInfo.Levels.Count) ? tocInfo.Levels[i].NumberingStyle : tocInfo.NumberingStyle;
							return global::GrapeCity.ActiveReports.Rendering.Tools.ConvertNumber.ToString(pos, ns);
						})
						.Where(lvl => !string.IsNullOrEmpty(lvl))
						.ToArray());
			}
			/// <summary>
			/// Starts from the generic default format with line limit on, trailing spaces measured
			/// so tabbed text keeps its full width, word trimming, and alignment from TextAlign.
			/// </summary>
			private static StringFormatEx GetStringFormat(IExpressionEvaluatorService evaluator, ExpressionInfo expression)
			{
				var sf = StringFormatEx.GetGenericDefault;
				sf.LineLimit = true;
				sf.MeasureTrailingSpaces = true;
				sf.Trimming = StringTrimmingEx.Word;
				sf.Alignment = GetHorizontalAlignment(evaluator, expression);
				return sf;
			}

			/// <summary>
			/// E.g. x=100, y=50, maxRight=1000, maxBottom=300, height=400 gives width 900 and
			/// height min(400, 250) = 250; x at or past maxRight or y at or past maxBottom gives an
			/// empty rectangle.
			/// </summary>
			private static RectangleF CalculateBounds(float x, float y, float maxRight, float maxBottom, float height)
			{
				if (x >= maxRight || y >= maxBottom)
					return RectangleF.Empty;

				float width = maxRight - x;
				float localHeight = System.Math.Min(height, maxBottom - y);
				if (width < 0 || localHeight < 0)
					return RectangleF.Empty;

				var rectangle = new RectangleF(x, y, width, localHeight);
				return rectangle;
			}

			/// <summary>
			/// Evaluates the font parts with defaults Arial, 10pt, Normal style, Normal weight and
			/// no decoration, then converts the size to points and scales it through
			/// ConversionService.
			/// </summary>
			private FontInfo GetFont(IExpressionEvaluatorService evaluator, StyleDesigner style)
			{
				IFont font = style.ComputedStyle.Font;
				string fontFamily = evaluator.Evaluate(font.FontFamily, "Arial");
				Length fontSize = new Length(evaluator.Evaluate(font.FontSize, "10pt"));
				string fontStyle = evaluator.Evaluate(font.FontStyle, "Normal");
				string fontWeight = evaluator.Evaluate(font.FontWeight, "Normal");
				string textDecoration = evaluator.Evaluate(style.ComputedStyle.TextDecoration, "None");
				return new FontInfo(fontFamily, _designer.ConversionService.ScaleFontSize(fontSize.ToPoints()), fontStyle, fontWeight, textDecoration);
			}

			/// <summary>
			/// Builds a brush from the style resolved with the stylesheet service and evaluator,
			/// fills the bounds with it and disposes it afterwards.
			/// </summary>
			private static void FillRectangle(IDrawingCanvas canvas, IExpressionEvaluatorService evaluator, Style style, IStyleSheetService styleSheetService, RectangleF bounds)
			{
				var newBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
				using (BrushEx backBrush = canvas.CreateBrush(new DesignStyle(style, styleSheetService, evaluator), newBounds))
				{
					canvas.FillRectangle(backBrush, newBounds);
				}
			}
		}
	}
}
