/*
 * Provides design-time behaviour for a List report item: it exposes a chosen set of the model's
 * properties as shadow properties, sizes and draws the list body, and opens smart-panel wizards on
 * a requested page. Initialize sets things up in order: base setup, shadow property registration,
 * properties taken from a DatasetParametersDesigner, an initial size fix, the action list, an
 * optional fixed-size glyph, and a selection listener. The _smartPanelTarget field is shared
 * between the action list's command handlers and CreateWizard: a handler sets the page, asks the
 * UI service to show the panel, then resets it to the home page. When the list repeats over
 * RowsOrColumnsCount cells, one cell's content area is the list's height (Row, RowReverse) or
 * width (any other direction) divided by that count, and the overlap checks, initial sizing and
 * body glyph all use it.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	[global::System.ComponentModel.ToolboxItem(false)]
	internal sealed class ListDesigner : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemContainerDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider
	{
		/// <summary>
		/// Style kinds this designer offers, returned as-is by StyleProperties; being static and
		/// readonly, every ListDesigner hands out the same array instance.
		/// </summary>
		private static readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles[] StylesArray = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles[]
		{
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.BackgroundColor,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.BackgroundImage,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.BorderColor,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.BorderStyle,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.BorderWidth,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.Color,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.Font,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.Format,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.Padding,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.TextAlign,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.TextDecoration,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.VerticalAlign,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.Calendar,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.Direction,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.Language,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.NumeralLanguage,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.NumeralVariant,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.UnicodeBiDi,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.WritingMode,
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles.StyleName
		};
		/// <summary>
		/// Null unless Initialize found the list inside a fixed-page layout; the disposal,
		/// selection, bounds and painting code tests for null before using it, so a null value
		/// turns fixed-size handling off.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.FixedSizeGlyph _fixedSizeGlyph;
		/// <summary>
		/// Created on first read of ControlGlyph and added to the default adorner at that time, so
		/// later reads reuse it rather than adding another glyph.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.ListBodyGlyph _controlGlyph;
		/// <summary>
		/// Guards Dispose so the event unsubscription, glyph removal and base disposal run only on
		/// the first call.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// Selects which wizard CreateWizard builds; the command handlers set it just before
		/// showing the panel and put it back to HomePage afterwards, so an ordinary open starts on
		/// the home page.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage _smartPanelTarget = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.HomePage;
		/// <summary>
		/// Transparency is computed on each read from the item itself, not cached.
		/// </summary>
		internal override bool IsTransparent
		{
			get { return this.IsTransparentItem(); }
		}
		internal override bool IsTransparentParent
		{
			get { return this.IsParentsTransparent(); }
		}
		/// <summary>
		/// Designer-side filter list, seeded in AddShadowProxies from a new List's Filters and
		/// registered as a shadow property with the filters editor; the private setter means only
		/// this class can replace the list.
		/// </summary>
		public global::System.Collections.Generic.List<global::GrapeCity.ActiveReports.PageReportModel.Filter> Filters { get; private set; }
		/// <summary>
		/// Only the nested ListActionList calls this, right before and after asking the UI service
		/// to show the panel.
		/// </summary>
		private void SetSmartPanelTarget(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage page)
		{
			this._smartPanelTarget = page;
		}
		/// <summary>
		/// Builds the wizard for the page stored in _smartPanelTarget; a value outside the three
		/// enum members falls out of the switch and gives null.
		/// </summary>
		public global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizard()
		{
			switch (this._smartPanelTarget)
			{
			case global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.ActionPage:
				return global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListWizard.CreateActionPageWizard(this);
			case global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.HomePage:
				return global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListWizard.CreateHomePageWizard(this);
			case global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.FiltersPage:
				return global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListWizard.CreateFiltersPageWizard(this);
			}
			return null;
		}
		/// <summary>
		/// Null when the list is not in a fixed-page layout, because the glyph is created only in
		/// that case.
		/// </summary>
		global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.FixedSizeGlyph GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner.FixedSizeGlyph
		{
			get { return this._fixedSizeGlyph; }
		}
		global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner.CurrentLocation
		{
			get { return this.CurrentLocation; }
		}
		/// <summary>
		/// Looked up through GetDesignerHost on each read; ReinitializeReportItems uses it for the
		/// container and for siting.
		/// </summary>
		public global::System.ComponentModel.Design.IDesignerHost Host
		{
			get { return this.GetDesignerHost(); }
		}
		public ListDesigner()
		{
		}
		/// <summary>
		/// Goes through the ComponentSize shadow property instead of the model, keeping the current
		/// height; SetHeight does the same with the width kept.
		/// </summary>
		internal void SetWidth(global::GrapeCity.ActiveReports.PageReportModel.Length width)
		{
			this.SetShadowProperty("ComponentSize", new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(width, this.ComponentHeight));
		}
		internal void SetHeight(global::GrapeCity.ActiveReports.PageReportModel.Length height)
		{
			this.SetShadowProperty("ComponentSize", new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(this.ComponentWidth, height));
		}
		/// <summary>
		/// The selection handler is detached first so no later selection event reaches this
		/// designer; base.Dispose sits in finally so it still runs if glyph removal throws, and
		/// _disposed is set before that so a second call skips everything.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				try
				{
					if (disposing)
					{
						if (this.NotificationService != null)
						{
							this.NotificationService.SelectionChanged -= new global::System.EventHandler(this.SelectionChangedHandler);
						}
						if (this._fixedSizeGlyph != null)
						{
							this.BehaviorService.RemoveGlyph(this._fixedSizeGlyph);
						}
					}
					this._disposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}
		/// <summary>
		/// Hides the base property with a typed view; it is null when the designed component is not
		/// a List, which CopyReportItemProperties checks for.
		/// </summary>
		internal global::GrapeCity.ActiveReports.PageReportModel.List ReportItem
		{
			get { return base.ReportItem as global::GrapeCity.ActiveReports.PageReportModel.List; }
		}
		/// <summary>
		/// Besides the base test, the list counts as overlapped when any child sticks out of one
		/// cell's content area, as HasItemOutOfBounds checks.
		/// </summary>
		internal override bool IsOverlapped
		{
			get
			{
				return base.IsOverlapped || this.HasItemOutOfBounds();
			}
		}
		/// <summary>
		/// Order matters here: ReportItem is only usable after base.Initialize, the shadow
		/// properties must exist before FixInitialSize writes ComponentSize through them, and the
		/// selection handler is attached last.
		/// </summary>
		public override void Initialize(global::System.ComponentModel.IComponent component)
		{
			base.Initialize(component);
			// Reads the site name, so the component must already be sited; an unsited component
			// makes this line throw.
			this.AccessibleName = (component.Site.Name);
			// Registers the List's editable properties, using the component to tell whether it
			// belongs to a dashboard report.
			this.AddShadowProxies(component);
			var cachedItemDesignerBase = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DatasetParametersDesigner<global::GrapeCity.ActiveReports.PageReportModel.List>(this.ReportItem);
			this.GrabProperties(cachedItemDesignerBase);
			// Runs once per designer, so an existing multi-cell list is enlarged when it is first
			// loaded if one cell cannot hold its content.
			this.FixInitialSize();
			this.ActionLists.Add(new ListActionList(this));
			// The fixed-size glyph, which adjusts both width and height, exists only for lists
			// placed in a fixed-page layout; elsewhere the field stays null.
			if (global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsInFpl(this.ReportItem))
			{
				this._fixedSizeGlyph = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.FixedSizeGlyph(this.BehaviorService, this, global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.FixedSizeGlyphBehavior.AdjustWidthAndHeight);
			}
			this.NotificationService.SelectionChanged += new global::System.EventHandler(this.SelectionChangedHandler);
		}
		/// <summary>
		/// Shows the fixed-size glyph only while this list is the single selected component;
		/// selecting the list together with a text box gives a count of 2, so the glyph is removed,
		/// and the view is invalidated either way to repaint it.
		/// </summary>
		private void SelectionChangedHandler(object sender, global::System.EventArgs e)
		{
			if (this._fixedSizeGlyph != null)
			{
				if (this.IsComponentSelected && (this.SelectionService.SelectionCount == 1))
				{
					this.BehaviorService.AddToDefaultAdorner(this._fixedSizeGlyph);
				}
				else
				{
					this.BehaviorService.RemoveGlyph(this._fixedSizeGlyph);
				}
				this.BehaviorService.Invalidate();
			}
		}
		/// <summary>
		/// The body glyph is created on first access and added to the default adorner once; later
		/// reads return the same instance.
		/// </summary>
		public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph ControlGlyph
		{
			get
			{
				if (this._controlGlyph != null)
				{
					return this._controlGlyph;
				}
				this._controlGlyph = new ListBodyGlyph(this);
				this.BehaviorService.AddToDefaultAdorner(this._controlGlyph);
				return this._controlGlyph;
			}
		}
		/// <summary>
		/// The same context Guid is reported by ListBodyGlyph.UIContext, tying the body glyph to
		/// the list's UI context.
		/// </summary>
		public global::System.Guid GetUIContext()
		{
			return global::GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.ListUIContext;
		}
		/// <summary>
		/// Copies data, paging and action settings from another List; it does nothing when the
		/// source is not a List or this designer has no List. Filters and Sorting are appended to
		/// the existing entries rather than replaced, so calling it twice adds the same entries
		/// twice, while the other properties are assigned outright.
		/// </summary>
		public override void CopyReportItemProperties(global::GrapeCity.ActiveReports.PageReportModel.ReportItem source)
		{
			var list = source as global::GrapeCity.ActiveReports.PageReportModel.List;
			if (this.ReportItem == null || list == null)
			{
				return;
			}
			this.ReportItem.DataInstanceElementOutput = list.DataInstanceElementOutput;
			this.ReportItem.DataInstanceName = list.DataInstanceName;
			((global::System.Collections.Generic.List<global::GrapeCity.ActiveReports.PageReportModel.Filter>)(object)this.ReportItem.Filters).AddRange(list.Filters);
			this.ReportItem.DataSetName = list.DataSetName;
			this.ReportItem.Grouping = list.Grouping;
			this.ReportItem.Sorting.AddRange(list.Sorting);
			this.ReportItem.KeepTogether = list.KeepTogether;
			this.ReportItem.NoRows = list.NoRows;
			this.ReportItem.PageBreakAtEnd = list.PageBreakAtEnd;
			this.ReportItem.NewPage = list.NewPage;
			this.ReportItem.PageBreakAtStart = list.PageBreakAtStart;
			this.ReportItem.Action = list.Action;
		}
		/// <summary>
		/// RepeatWith is never offered for a list; every other property name is left to the base
		/// rule.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			if (propertyName == "RepeatWith")
			{
				return false;
			}
			return base.IsApplicable(propertyName);
		}
		/// <summary>
		/// Refuses a drop whose data holds a content placeholder by returning capabilities built
		/// with false; other data goes to the base check.
		/// </summary>
		public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CompositionCapabilities CanAccept(object toComponent)
		{
			if (global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.DataContainsContentPlaceHolder(this.GetDesignerHost(), toComponent))
			{
				return new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CompositionCapabilities(false);
			}
			return base.CanAccept(toComponent);
		}
		/// <summary>
		/// Compares only the short type name, so every type except one named "TableOfContents" is
		/// accepted.
		/// </summary>
		internal override bool CanAcceptType(string type)
		{
			return type != typeof(global::GrapeCity.ActiveReports.PageReportModel.TableOfContents).Name;
		}
		/// <summary>
		/// Re-creates the design-time state of each direct child: its designers are torn down
		/// recursively, then it is added back to the host container under its own name, sited
		/// again, given this List as parent, and its TypeDescriptor cache is refreshed so property
		/// lists are rebuilt.
		/// </summary>
		public void ReinitializeReportItems()
		{
			foreach (global::GrapeCity.ActiveReports.PageReportModel.ReportItem child in this.ReportItem.ReportItems)
			{
				global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.DestroyRecursively(this.Host, child, (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner)null, true);
				this.Host.Container.Add(child, child.Name);
				global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.SiteReportComponent(this.Host, child);
				child.Parent = this.ReportItem;
				global::System.ComponentModel.TypeDescriptor.Refresh(child);
			}
		}
		/// <summary>
		/// The fixed-size area is invalidated before base handling, so the frame repaints even when
		/// base processing changes nothing on screen.
		/// </summary>
		protected override void OnComponentChanged(object sender, global::System.ComponentModel.Design.ComponentChangedEventArgs ce)
		{
			this.InvalidateFixedSizeArea(ce, this.Component);
			base.OnComponentChanged(sender, ce);
		}
		/// <summary>
		/// An item also counts as overlapped when its right or bottom edge passes one cell's
		/// content area. For example, a 6in wide list in Column direction with 3 cells has 2in
		/// content width; an item at Left 1.5in with Width 1in ends at 2.5in and is reported as
		/// overlapped.
		/// </summary>
		protected internal override bool IsItemOverlapped(global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
		{
			var contentAreaSize = ListDesigner.GetContentAreaSize(this.ReportItem);
			if (reportItem.Left + reportItem.Width > contentAreaSize.Width || reportItem.Top + reportItem.Height > contentAreaSize.Height)
			{
				return true;
			}
			return base.IsItemOverlapped(reportItem);
		}
		/// <summary>
		/// Applies the same edge test as IsItemOverlapped to every direct child and stops at the
		/// first one found; a list without children gives false.
		/// </summary>
		private bool HasItemOutOfBounds()
		{
			var contentAreaSize = ListDesigner.GetContentAreaSize(this.ReportItem);
			foreach (global::GrapeCity.ActiveReports.PageReportModel.ReportItem child in this.ReportItem.ReportItems)
			{
				if (child.Left + child.Width > contentAreaSize.Width || child.Top + child.Height > contentAreaSize.Height)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Enlarges a multi-cell list along its grow direction when one cell is smaller than the
		/// content. For example, in Column direction with 3 cells and a 2in width the cell is about
		/// 0.67in wide; if GetContentSize reports 1.5in, the width becomes 2in times 3, which is
		/// 6in.
		/// </summary>
		private void FixInitialSize()
		{
			// With a single cell the content area is the whole list, so there is nothing to
			// adjust; a missing List also stops here.
			if (this.ReportItem == null || this.RowsOrColumnsCount <= 1)
			{
				return;
			}
			var contentSize = this.GetContentSize();
			var contentAreaSize = ListDesigner.GetContentAreaSize(this.ReportItem);
			global::GrapeCity.ActiveReports.PageReportModel.Length width;
			global::GrapeCity.ActiveReports.PageReportModel.Length height;
			// Row and RowReverse split the height into cells and keep the width; every other
			// direction splits the width and keeps the height.
			switch (this.GrowDirection)
			{
			case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Row:
			case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.RowReverse:
				height = (contentAreaSize.Height < contentSize.Height) ? global::GrapeCity.ActiveReports.PageReportModel.Length.Multiply(this.ReportItem.Height, this.RowsOrColumnsCount) : this.ReportItem.Height;
				width = this.ReportItem.Width;
				break;
			default:
				width = (contentAreaSize.Width < contentSize.Width) ? global::GrapeCity.ActiveReports.PageReportModel.Length.Multiply(this.ReportItem.Width, this.RowsOrColumnsCount) : this.ReportItem.Width;
				height = this.ReportItem.Height;
				break;
			}
			// The size is written only when a dimension actually changed, and it goes through the
			// ComponentSize shadow property, so its setter clamps it and updates the fixed size
			// too.
			if (width != this.ReportItem.Width || height != this.ReportItem.Height)
			{
				this.SetShadowProperty("ComponentSize", new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(width, height));
			}
		}
		/// <summary>
		/// Gives the size of one cell of the repeated list. For example, a Row list 3in high with 3
		/// cells gives a content area 1in high and as wide as the list; any other direction divides
		/// the width instead.
		/// </summary>
		private static global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize GetContentAreaSize(global::GrapeCity.ActiveReports.PageReportModel.List list)
		{
			global::GrapeCity.ActiveReports.PageReportModel.Length width;
			global::GrapeCity.ActiveReports.PageReportModel.Length height;
			switch (list.GrowDirection)
			{
			case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Row:
			case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.RowReverse:
				width = list.Width;
				height = global::GrapeCity.ActiveReports.PageReportModel.Length.DivideBy(list.Height, list.RowsOrColumnsCount);
				break;
			default:
				width = global::GrapeCity.ActiveReports.PageReportModel.Length.DivideBy(list.Width, list.RowsOrColumnsCount);
				height = list.Height;
				break;
			}
			return new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(width, height);
		}
		public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Styles[] StyleProperties
		{
			get { return ListDesigner.StylesArray; }
		}
		/// <summary>
		/// Removed from the shadow properties for dashboard reports in AddShadowProxies, so only
		/// other reports show it.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LocalizedCategory("Layout")]
		internal bool NewSection
		{
			get
			{
				return this.ReportItem.NewSection;
			}
			set
			{
				this.ReportItem.NewSection = value;
			}
		}
		/// <summary>
		/// Setting the size also recomputes the fixed size, so the two stay in step whether the
		/// change comes from the grid, a resize or an undo.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertySize", "PropertySizeDescription")]
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LocalizedCategory("Layout")]
		[global::System.ComponentModel.DisplayName("Size")]
		[global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
		protected override global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize ComponentSize
		{
			get
			{
				return base.ComponentSize;
			}
			set
			{
				// Clamping is skipped during undo so the exact size recorded earlier is restored.
				if (!this.UndoService.UndoInProgress)
				{
					value = this.RestrictToMinMaxSize(value);
				}
				// The new fixed size is derived from the current FixedWidth and FixedHeight and
				// the new size.
				var newFixedSize = this.UpdateFixedSize(new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(this.ReportItem.FixedWidth, this.ReportItem.FixedHeight), value);
				// Outside undo the fixed size goes through its shadow property; during undo the
				// private FixedSize setter is called directly.
				if (!this.UndoService.UndoInProgress)
				{
					this.SetShadowProperty("FixedSize", newFixedSize);
				}
				else
				{
					this.FixedSize = newFixedSize;
				}
				// The base size is applied last, so while UpdateFixedSize runs, ComponentSize
				// still reports the old size.
				base.ComponentSize = value;
			}
		}

		/// <summary>
		/// Marked FplOnly; the getter turns the model's FixedWidth and FixedHeight into a design
		/// size through GetComponentFixedSize.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LocalizedCategory("Layout")]
		[global::GrapeCity.ActiveReports.Internal.FplOnly]
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize FixedSize
		{
			get
			{
				return this.GetComponentFixedSize(this.ReportItem.FixedWidth, this.ReportItem.FixedHeight);
			}
			set
			{
				// The value is restricted before it is stored; with more than one cell a zero
				// fixed dimension is then replaced by the list's own size, so with 2 cells, a zero
				// FixedWidth and a 4in Width, FixedWidth becomes 4in.
				value = this.RestrictFixedSize(value);
				this.ReportItem.FixedWidth = value.Width;
				this.ReportItem.FixedHeight = value.Height;
				if (this.RowsOrColumnsCount > 1)
				{
					if (this.ReportItem.FixedWidth.IsZero)
					{
						this.ReportItem.FixedWidth = this.ReportItem.Width;
					}
					if (this.ReportItem.FixedHeight.IsZero)
					{
						this.ReportItem.FixedHeight = this.ReportItem.Height;
					}
				}
			}
		}
		/// <summary>
		/// Marked FplOnly; reads and writes the model's OverflowName directly with no checks.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
		[global::System.ComponentModel.Category("Data")]
		[global::GrapeCity.ActiveReports.Internal.FplOnly]
		private string OverflowName
		{
			get
			{
				return this.ReportItem.OverflowName;
			}
			set
			{
				this.ReportItem.OverflowName = value;
			}
		}
		/// <summary>
		/// Number of cells the list repeats over, default 1; RefreshProperties.All makes the grid
		/// reread all properties because sizes and the content area depend on it.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyRowsOrColumnsCount", "PropertyRowsOrColumnsCountDescription")]
		[global::System.ComponentModel.Category("Layout")]
		[global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
		[global::System.ComponentModel.DefaultValue(1)]
		private int RowsOrColumnsCount
		{
			get
			{
				return this.ReportItem.RowsOrColumnsCount;
			}
			set
			{
				this.ReportItem.RowsOrColumnsCount = value;
			}
		}
		/// <summary>
		/// Default Column; Row and RowReverse split the list's height into cells, and every other
		/// value splits its width.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertyGrowDirection", "PropertyGrowDirectionDescription")]
		[global::System.ComponentModel.Category("Layout")]
		[global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
		[global::System.ComponentModel.DefaultValue(global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Column)]
		private global::GrapeCity.ActiveReports.PageReportModel.GrowDirection GrowDirection
		{
			get
			{
				return this.ReportItem.GrowDirection;
			}
			set
			{
				this.ReportItem.GrowDirection = value;
			}
		}

		/// <summary>
		/// Each AddProperty call gets a new List instance and a selector naming the property, plus
		/// its attributes. Filters is the exception: its source is this designer, so the grid edits
		/// the designer's Filters list rather than the model's.
		/// </summary>
		private void AddShadowProxies(global::System.ComponentModel.IComponent component)
		{
			var placeholder = new global::GrapeCity.ActiveReports.PageReportModel.List();
			// Filters starts as a copy made with ToList from a new List's filter collection.
			this.Filters = global::System.Linq.Enumerable.ToList<global::GrapeCity.ActiveReports.PageReportModel.Filter>(placeholder.Filters);
			// Dashboard reports get none of the keep-together, page-break and new-page properties,
			// and lose NewSection as well.
			if (!global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDashboardReport(component))
			{
				this.AddProperty(placeholder, x => x.KeepTogether, new global::System.Attribute[]
				{
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Layout,
					new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyKeepTogetherDescription),
					new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyKeepTogether)
				});
				this.AddProperty(placeholder, x => x.PageBreakAtStart, new global::System.Attribute[]
				{
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Layout,
					new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPageBreakAtListStartDescription),
					new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPageBreakAtGroupStart)
				});
				this.AddProperty(placeholder, x => x.PageBreakAtEnd, new global::System.Attribute[]
				{
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Layout,
					new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPageBreakAtListEndDescription),
					new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPageBreakAtGroupEnd)
				});
				// NewPage is the only property here given a default value, StartNewPage.Next.
				this.AddProperty(placeholder, x => x.NewPage, new global::System.Attribute[]
				{
					global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Layout,
					new global::System.ComponentModel.DefaultValueAttribute(global::GrapeCity.ActiveReports.PageReportModel.StartNewPage.Next),
					new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyNewPage),
					new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyNewPageDescription)
				});
			}
			else
			{
				this.ShadowProperties.Remove("NewSection");
			}
			this.AddProperty(placeholder, x => x.NoRows, new global::System.Attribute[]
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Data,
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyNoRowsDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyNoRows)
			});
			this.AddProperty(this, x => x.Filters, new global::System.Attribute[]
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Data,
				new global::System.ComponentModel.EditorAttribute(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors.FiltersUiTypeEditor<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>), typeof(global::System.Drawing.Design.UITypeEditor)),
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyFiltersDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyFilters)
			});
			this.AddProperty(placeholder, x => x.DataSetName, new global::System.Attribute[]
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Data,
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataSetNameDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataSetName)
			});
			this.AddProperty(placeholder, x => x.DataInstanceName, new global::System.Attribute[]
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Data,
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataInstanceNameDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataInstanceName)
			});
			this.AddProperty(placeholder, x => x.DataInstanceElementOutput, new global::System.Attribute[]
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Data,
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataInstanceElementOutputDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataInstanceElementOutput)
			});
			// Grouping is registered but hidden from property browsing by BrowsableAttribute.No.
			this.AddProperty(placeholder, (x => x.Grouping), new global::System.Attribute[]
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Data,
				global::System.ComponentModel.BrowsableAttribute.No,
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyGroupingDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyGrouping)
			});
			// ConsumeWhiteSpace carries the CplOnly attribute alongside its Appearance category.
			this.AddProperty(placeholder, x => x.ConsumeWhiteSpace, new global::System.Attribute[]
			{
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Categories.Appearance,
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyConsumeWhiteSpaceDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyConsumeWhiteSpace),
				new global::GrapeCity.ActiveReports.Internal.CplOnlyAttribute()
			});
			// Action is registered with only a description and display name, without a category
			// attribute.
			this.AddProperty(placeholder, x => x.Action, new global::System.Attribute[]
			{
				new global::System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyActionDescription),
				new global::System.ComponentModel.DisplayNameAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyAction)
			});
		}

		/// <summary>
		/// Draws the list body: the fixed-size frame when present, the base body, and for
		/// multi-cell lists a shaded area with a labelled placeholder box for each cell after the
		/// first.
		/// </summary>
		internal sealed class ListBodyGlyph : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemContainerDesigner.ContainerReportItemBodyGlyph
		{
			private readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner _designer;
			/// <summary>
			/// The gap around each placeholder box is 10% of one cell's length, clamped to between
			/// 2 and 5 pixels.
			/// </summary>
			private const double MultiColumnElementMarginFactor = 0.1;
			private const int MinMultiColumnElementMargin = 2;
			private const int MaxMultiColumnElementMargin = 5;
			public ListBodyGlyph(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner designer) : base(designer)
			{
				this._designer = designer;
			}
			public override global::System.Guid UIContext
			{
				get
				{
					return this._designer.GetUIContext();
				}
			}
			/// <summary>
			/// Grows the clip by one pixel in each direction so outlines drawn on the right and
			/// bottom edges, which GDI+ places at X+Width and Y+Height, are not cut off.
			/// </summary>
			public override global::System.Drawing.Rectangle ClipBounds
			{
				get
				{
					var controlBounds = this.ControlBounds;
					controlBounds.Width += 1;
					controlBounds.Height += 1;
					return controlBounds;
				}
			}
			/// <summary>
			/// In a fixed-page layout the glyph covers the fixed-size area; otherwise it uses the
			/// base bounds.
			/// </summary>
			public override global::System.Drawing.Rectangle Bounds
			{
				get
				{
					if (this._designer == null || this._designer._fixedSizeGlyph == null)
					{
						return base.Bounds;
					}
					return this._designer._fixedSizeGlyph.GetFixedSizeBounds();
				}
			}
			/// <summary>
			/// Always the base bounds, so cell layout uses the list's own rectangle even when
			/// Bounds reports the fixed-size area.
			/// </summary>
			protected internal override global::System.Drawing.Rectangle ControlBounds
			{
				get
				{
					return base.Bounds;
				}
			}
			/// <summary>
			/// The rectangle of the first cell, rounded up. For example, a Row list 100 pixels high
			/// with 3 cells gives Ceiling(33.33), which is 34 pixels.
			/// </summary>
			protected override global::System.Drawing.Rectangle ContentBounds
			{
				get
				{
					if (this._designer?.ReportItem == null)
					{
						return base.ContentBounds;
					}
					switch (this._designer.ReportItem.GrowDirection)
					{
					case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Row:
					case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.RowReverse:
					{
						var height = (int)global::System.Math.Ceiling((double)this.ControlBounds.Height / this._designer.ReportItem.RowsOrColumnsCount);
						return new global::System.Drawing.Rectangle(this.ControlBounds.X, this.ControlBounds.Y, this.ControlBounds.Width, height);
					}
					default:
					{
						var width = (int)global::System.Math.Ceiling((double)this.ControlBounds.Width / this._designer.ReportItem.RowsOrColumnsCount);
						return new global::System.Drawing.Rectangle(this.ControlBounds.X, this.ControlBounds.Y, width, this.ControlBounds.Height);
					}
					}
				}
			}
			/// <summary>
			/// The fixed-size frame is drawn first, then the body over it, and the cell
			/// placeholders last so they sit on top.
			/// </summary>
			public override void Paint(global::System.Windows.Forms.PaintEventArgs paintEventArgs)
			{
				if (this._designer._fixedSizeGlyph != null)
				{
					this._designer._fixedSizeGlyph.RenderFixedSizeFrame(paintEventArgs.Graphics);
				}
				base.Paint(paintEventArgs);
				this.RenderMultiColumnElements(paintEventArgs.Graphics);
			}
			/// <summary>
			/// Draws nothing for a single cell. Otherwise it shades everything after the first cell
			/// and draws a labelled box for each other cell.
			/// </summary>
			private void RenderMultiColumnElements(global::System.Drawing.Graphics graphics)
			{
				if (this._designer.ReportItem.RowsOrColumnsCount <= 1)
				{
					return;
				}
				var fillArea = this.GetFillArea();
				ListDesigner.ListBodyGlyph.RenderFillArea(graphics, fillArea, global::System.Drawing.SystemColors.ControlLight);
				// Length is one cell's width for column-style growth and its height for Row or
				// RowReverse.
				var length = ((this._designer.ReportItem.GrowDirection != global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Row) && (this._designer.ReportItem.GrowDirection != global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.RowReverse)) ? this.ContentBounds.Width : this.ContentBounds.Height;
				// The margin is clamped, then cast to int, which truncates: a 34 pixel cell gives
				// 3.4, so 3; a 100 pixel cell gives 10, clamped to 5; a 10 pixel cell gives 1,
				// raised to 2.
				var position = new global::System.Windows.Forms.Padding((int)global::System.Math.Min(global::System.Math.Max((double)length * ListDesigner.ListBodyGlyph.MultiColumnElementMarginFactor, ListDesigner.ListBodyGlyph.MinMultiColumnElementMargin), ListDesigner.ListBodyGlyph.MaxMultiColumnElementMargin));
				var position2 = (this._designer.ReportItem.GrowDirection == global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Row) || (this._designer.ReportItem.GrowDirection == global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.RowReverse) ? "Row" : "Column";
				// The loop starts at 1 because the first cell is the real body; labels use num +
				// 1, so with 3 columns the boxes read "Column 2" and "Column 3".
				for (int num = 1; num < this._designer.ReportItem.RowsOrColumnsCount; num++)
				{
					var bounds = this.GetElementBounds(fillArea, this._designer.ReportItem.RowsOrColumnsCount, num, position);
					ListDesigner.ListBodyGlyph.RenderMultiColumnElement(graphics, bounds, string.Format("{0} {1}", position2, num + 1), global::System.Windows.Forms.Control.DefaultFont, global::System.Drawing.SystemColors.GrayText, global::System.Windows.Forms.Control.DefaultBackColor, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.ComponentBorders.DefaultColor);
				}
			}
			/// <summary>
			/// Skips empty rectangles; the graphics state is saved and restored around the fill.
			/// </summary>
			private static void RenderFillArea(global::System.Drawing.Graphics graphics, global::System.Drawing.Rectangle rectangle, global::System.Drawing.Color fillColor)
			{
				if ((rectangle.Width == 0) || (rectangle.Height == 0))
				{
					return;
				}
				var state = graphics.Save();
				using (var brush = new global::System.Drawing.SolidBrush(fillColor))
				{
					graphics.FillRectangle(brush, rectangle);
				}
				graphics.Restore(state);
			}
			/// <summary>
			/// The box is shrunk by one pixel on each side, then outlined and filled; the label is
			/// drawn only if its measured size fits inside, so narrow cells show an empty box.
			/// </summary>
			private static void RenderMultiColumnElement(global::System.Drawing.Graphics graphics, global::System.Drawing.Rectangle rectangle, string text, global::System.Drawing.Font font, global::System.Drawing.Color textColor, global::System.Drawing.Color fillColor, global::System.Drawing.Color borderColor)
			{
				if ((rectangle.Width == 0) || (rectangle.Height == 0))
				{
					return;
				}
				var state = graphics.Save();
				rectangle.Inflate(-1, -1);
				var space = graphics.MeasureString(text, font);
				// Centres the text. For example, a box at X 10 and 100 wide with a 40 wide label
				// gives x = 10 + 50 - 20 = 40.
				var x = (int)(rectangle.X + rectangle.Width / 2 - space.Width / 2f);
				var y = (int)(rectangle.Y + rectangle.Height / 2 - space.Height / 2f);
				var position = new global::System.Drawing.Point(x, y);
				using (var fillBrush = new global::System.Drawing.SolidBrush(fillColor))
				{
					using (var textBrush = new global::System.Drawing.SolidBrush(textColor))
					{
						using (var pen = new global::System.Drawing.Pen(borderColor))
						{
							graphics.DrawRectangle(pen, rectangle);
							graphics.FillRectangle(fillBrush, rectangle);
							if ((space.Width <= rectangle.Width) && (space.Height <= rectangle.Height))
							{
								graphics.DrawString(text, font, textBrush, position);
							}
						}
					}
				}
				graphics.Restore(state);
			}
			/// <summary>
			/// The area after the first cell, inset by half of each border width, so the shading
			/// stays inside the list's border. In Column direction with a 200 pixel body, a 67
			/// pixel first cell and a 2 pixel right border, it starts 67 pixels in and is 200 - 67
			/// - 1 = 132 wide.
			/// </summary>
			private global::System.Drawing.Rectangle GetFillArea()
			{
				var left = this._designer.BorderStyles.GetWidth(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left) / 2;
				var top = this._designer.BorderStyles.GetWidth(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top) / 2;
				var right = this._designer.BorderStyles.GetWidth(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right) / 2;
				var bottom = this._designer.BorderStyles.GetWidth(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom) / 2;
				switch (this._designer.ReportItem.GrowDirection)
				{
				case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Row:
				case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.RowReverse:
					return new global::System.Drawing.Rectangle(this.ControlBounds.X + left + 1, this.ControlBounds.Y + this.ContentBounds.Height, this.ControlBounds.Width - left - right - 1, this.ControlBounds.Height - this.ContentBounds.Height - bottom);
				default:
					return new global::System.Drawing.Rectangle(this.ControlBounds.X + this.ContentBounds.Width, this.ControlBounds.Y + top + 1, this.ControlBounds.Width - this.ContentBounds.Width - right, this.ControlBounds.Height - top - bottom - 1);
				}
			}
			/// <summary>
			/// Splits the fill area into count - 1 equal slots with integer division, then trims
			/// the margin. For example, a 200 wide area with 3 cells gives 100 wide slots, and
			/// position 2 starts 100 + margin.Left from the left. The only caller passes a count
			/// above 1, so the divisor is never zero.
			/// </summary>
			private global::System.Drawing.Rectangle GetElementBounds(global::System.Drawing.Rectangle totalArea, int count, int position, global::System.Windows.Forms.Padding margin)
			{
				switch (this._designer.ReportItem.GrowDirection)
				{
				case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.Row:
				case global::GrapeCity.ActiveReports.PageReportModel.GrowDirection.RowReverse:
				{
					var height = totalArea.Height / (count - 1);
					var y = totalArea.Y + (position - 1) * height + margin.Top;
					return new global::System.Drawing.Rectangle(totalArea.X, y, totalArea.Width, height - margin.Top - margin.Bottom);
				}
				default:
				{
					var width = totalArea.Width / (count - 1);
					return new global::System.Drawing.Rectangle(totalArea.X + (position - 1) * width + margin.Left, totalArea.Y, width - margin.Left - margin.Right, totalArea.Height);
				}
				}
			}
		}
		/// <summary>
		/// Smart-panel action list for a list designer; its command handlers set the designer's
		/// wizard page, open the panel and reset the page.
		/// </summary>
		private sealed class ListActionList : global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionListBase
		{
			private readonly global::GrapeCity.ActiveReports.PageReportModel.List list;
			private readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner designer;
			/// <summary>
			/// A null owner returns before the fields are set; an owner without a List model throws
			/// ArgumentException.
			/// </summary>
			public ListActionList(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner owner) : base(owner)
			{
				if (owner == null)
				{
					return;
				}
				designer = owner;
				list = owner.ReportItem;
				if (list == null)
				{
					throw new global::System.ArgumentException("designer");
				}
			}
			/// <summary>
			/// Builds the panel items in order: the Appearance and Data category headers, each
			/// designer property that applies to List, the designer's general actions, and finally
			/// the commands that InferCommandItems adds.
			/// </summary>
			public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection GetSortedActionItems()
			{
				var designerActionItemCollection = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection();
				designerActionItemCollection.Add(new global::GrapeCity.ActiveReports.Design.Win.Internal.ActionCategoryItem("Appearance"));
				designerActionItemCollection.Add(new global::GrapeCity.ActiveReports.Design.Win.Internal.ActionCategoryItem("Data"));
				foreach (global::System.ComponentModel.PropertyDescriptor propertyDescriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(global::GrapeCity.ActiveReports.PageReportModel.List)))
					{
						// A property declared on ListDesigner is bound to the designer, and any
						// other property to the List model, so each edit reaches the object that
						// owns it.
						designerActionItemCollection.Add(new global::GrapeCity.ActiveReports.Design.Win.Internal.PropertyActionItem(propertyDescriptor, (propertyDescriptor.ComponentType == typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner)) ? (global::System.ComponentModel.IComponent)designer : designer.ReportItem));
					}
				}
				foreach (global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem item in designer.GetGeneralActionList(this))
				{
					designerActionItemCollection.Add(item);
				}
				global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionListBase.InferCommandItems(this, designerActionItemCollection);
				return designerActionItemCollection;
			}
			/// <summary>
			/// One handler serves several commands: IDs 397 and 28 pick the home page and 61463 the
			/// filters page, while any other ID keeps the current page. The panel is then shown and
			/// the page reset to HomePage.
			/// </summary>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463, "UpdateGridItemsPropertiesStatus")]
			private global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CommandStatus OnReportProperties(global::System.Collections.ICollection args, out global::System.Collections.ICollection output)
			{
				output = null;
				// Without a CommandID in the execution context the command is reported as
				// unsupported and nothing else happens.
				var commandID = this.PeekExecutionContext() as global::System.ComponentModel.Design.CommandID;
				if (commandID == null)
				{
					return global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CommandStatus.UnsupportedCommand;
				}
				if (commandID.ID == 397 || commandID.ID == 28)
				{
					designer.SetSmartPanelTarget(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.HomePage);
				}
				else if (commandID.ID == 61463)
				{
					designer.SetSmartPanelTarget(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.FiltersPage);
				}
				if (Component != null && Component.Site != null)
				{
					var designerActionUiService = Component.Site.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
					if (designerActionUiService != null)
					{
						designerActionUiService.ShowUI(Component);
					}
				}
				// Reset after showing, so the next open without a command starts on the home page
				// again.
				designer.SetSmartPanelTarget(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.HomePage);
				return global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CommandStatus.NoError;
			}
			/// <summary>
			/// Opens the panel on the action page, but only for command ID 61472; other IDs return
			/// NoError without doing anything.
			/// </summary>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61472)]
			private global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CommandStatus OnEditAction(global::System.Collections.ICollection args, out global::System.Collections.ICollection output)
			{
				var commandID = this.PeekExecutionContext() as global::System.ComponentModel.Design.CommandID;
				output = null;
				if (commandID == null)
				{
					return global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CommandStatus.UnsupportedCommand;
				}
				if (commandID.ID == 61472)
				{
					designer.SetSmartPanelTarget(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.ActionPage);
					if (Component != null && Component.Site != null)
					{
						var designerActionUiService = Component.Site.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
						if (designerActionUiService != null)
						{
							designerActionUiService.ShowUI(Component);
						}
						designer.SetSmartPanelTarget(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ListDesigner.SmartPanelPage.HomePage);
					}
				}
				return global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.CommandStatus.NoError;
			}
		}
		/// <summary>
		/// The pages CreateWizard can open; HomePage is the default held in _smartPanelTarget.
		/// </summary>
		private enum SmartPanelPage
		{
			HomePage,
			FiltersPage,
			ActionPage
		}
	}
}
