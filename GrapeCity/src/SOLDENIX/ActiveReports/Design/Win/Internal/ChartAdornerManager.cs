/*
 * Drives the design-time adorners of a chart report item on a WinForms behavior service. A body
 * glyph renders the chart, or a chart-type selector until a type is picked. Three data strips
 * above, right of and below the chart list values, series and categories and accept dropped report
 * data. Invisible part glyphs make axes, titles, legend and plot area clickable through
 * designer-host descriptor components. Selection changes add or remove these adorners, and clicks
 * on a strip item set SelectedItem, which notifies the designer and repaints.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
	using Resources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

	/// <summary>
	/// Defines the ui and glyphs of the chart.
	/// </summary>
	/// <remarks>
	/// Components of the chart:
	/// - Control body.
	/// - Adorners.
	/// - Other selectable chart objects
	/// </remarks>
	internal sealed class ChartAdornerManager : IDisposable
	{
		#region Fields

		/// <summary>
		/// Mirrors the selector visibility stored on the report item; while true, the control glyph
		/// is the type selector and selection changes are ignored.
		/// </summary>
		private bool _showChartTypeSelector;

		/// <summary>
		/// Created lazily by ControlGlyph and added to the default adorner; removed from the
		/// behavior service when the selector is hidden.
		/// </summary>
		private TypeSelectorGlyph chartTypeSelectorGlyph;

		/// <summary>
		/// Chart body glyph, created lazily by ControlGlyph once the selector is off; GetBounds
		/// returns an empty rectangle while it is null.
		/// </summary>
		private ChartBodyGlyph2 controlGlyph;

		private bool isDisposed;

		private readonly ChartDesigner designer;

		/// <summary>
		/// Holds the values, series and categories glyphs in that order; DataAdornderGlyph and
		/// DropChartData index them by position, so the insertion order in the constructor must not
		/// change.
		/// </summary>
		private readonly Adorner dataAdorner;

		/// <summary>
		/// Holds one SelectedPartGlyph that draws handles around the active part and forwards hit
		/// tests to chartPartsGlyphs.
		/// </summary>
		private readonly Adorner selectedPartAdorner;

		/// <summary>
		/// Holds the invisible part glyphs that make axes, titles, legend and plot area clickable;
		/// rebuilt by CreateSelectablePartsGlyphs.
		/// </summary>
		private readonly Adorner chartPartsAdorner;

		/// <summary>
		/// Part whose descriptor is currently selected, or null; changed only through
		/// SetActiveChartPart.
		/// </summary>
		private ChartPartGlyph _activePartGlyph;

		private readonly ChartBehavior2 behavior;

		/// <summary>
		/// Cached on the first successful lookup by NotificationService.
		/// </summary>
		private CoreNotificationService notificationService;

		/// <summary>
		/// Shared by all instances; 0 means not computed yet, see DataAdornerHeight.
		/// </summary>
		private static int adornerHeight;

		/// <summary>
		/// The brushes, font and pens below are created on first use by their matching properties
		/// and disposed in Dispose.
		/// </summary>
		private Brush backgroundBrush;

		private Brush foregroundBrush;

		private Brush textBrush;

		private Brush itemTextBrush;

		private Font font;

		private Pen borderPen;

		private Pen selectedAdornerPen;

		/// <summary>
		/// Item picked in a data strip: a series, a grouping or the chart component itself. The
		/// strips read it to highlight the matching entry.
		/// </summary>
		private IComponent selectedItem;

		/// <summary>
		/// The same collection instance is handed to SelectedPartGlyph, so it is cleared and
		/// refilled rather than replaced.
		/// </summary>
		private readonly GlyphCollection chartPartsGlyphs = new GlyphCollection();

		#endregion Fields

		#region Construction

		/// <summary>
		/// Builds the three adorners without adding them to the behavior service;
		/// SelectionChangedCallback and the behavior's OnMouseDown insert them later. Throws
		/// ArgumentNullException for a null designer and ArgumentException when its BehaviorService
		/// is null.
		/// </summary>
		public ChartAdornerManager(ChartDesigner designer, IDesignerHost designerHost)
		{
			if (designer == null)
				throw new ArgumentNullException("designer");
			if (designer.BehaviorService == null)
				throw new ArgumentException(@"Behavior service is underfined for the designer", "designer");

			this.designer = designer;
			// The ShowChartTypeSelector setter writes this same setting back to the report item.
			_showChartTypeSelector = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.ChartExtensions.DisplayTypeSelector(this.designer.ReportItem);

			this.selectedItem = null;

			// Must come before the glyphs below, whose constructors pass chartUI.Behavior to their
			// base classes.
			this.behavior = new ChartBehavior2(this);

			// Добавляем адорнер с данными по умолчанию 
			this.dataAdorner = new Adorner(designer.BehaviorService);
			this.dataAdorner.Glyphs.Add(new DataFieldGlyph(this));
			this.dataAdorner.Glyphs.Add(new SeriesAdornerGlyph(this));
			this.dataAdorner.Glyphs.Add(new CategoriesAdornerGlyph(this));

			// Добавляем адорнер для выбранного элемента
			this.selectedPartAdorner = new Adorner(designer.BehaviorService);
			// Receives chartPartsGlyphs by reference, so parts rebuilt later are seen without
			// recreating this glyph.
			this.selectedPartAdorner.Glyphs.Add(new SelectedPartGlyph(this, chartPartsGlyphs));

			this.chartPartsAdorner = new Adorner(designer.BehaviorService);
			// Fills chartPartsGlyphs and creates one designer-host component per part.
			CreateSelectablePartsGlyphs();

			// Makes the first RenderChart call read the part areas from the chart.
			this.UpdateGlypsBounds = true; // первоначальное обновление

			// Подключаем обработчики событий
			this.AttachEvents();
		}

		#endregion Construction

		#region Controls

		/// <summary>
		/// Returns the type selector glyph while the selector is shown, otherwise the chart body
		/// glyph. Each is created once and added to the default adorner on first access.
		/// CanMoveGlyph compares glyphs against this property by reference, and
		/// GetChartGlyphsOutline reads it, so even an invalidation can create a glyph.
		/// </summary>
		public Glyph ControlGlyph
		{
			get
			{
				if (_showChartTypeSelector)
				{
					if (chartTypeSelectorGlyph == null)
					{
						chartTypeSelectorGlyph = CreateTypeSelectorGlyph();
						designer.BehaviorService.AddToDefaultAdorner(chartTypeSelectorGlyph);
					}

					return chartTypeSelectorGlyph;
				}

				if (controlGlyph == null)
				{
					controlGlyph = new ChartBodyGlyph2(this);
					designer.BehaviorService.AddToDefaultAdorner(controlGlyph);
				}

				return controlGlyph;
			}	
		}

		/// <summary>
		/// Offers five chart types, each with its Plain subtype; ChartBehavior2.OnMouseDown casts
		/// the picked TypeInfo values back to ChartType and ChartSubtype.
		/// </summary>
		private TypeSelectorGlyph CreateTypeSelectorGlyph()
		{
			var types = new List<TypeInfo>
			{
				new TypeInfo(Resources.ChartSelectorBar, ImageHelper2.MakeTransparentCopy(Resources.BarChartSelector), ChartType.Bar, ChartSubtype.Plain),
				new TypeInfo(Resources.ChartSelectorColumn, ImageHelper2.MakeTransparentCopy(Resources.ColumnChartSelector), ChartType.Column, ChartSubtype.Plain),
				new TypeInfo(Resources.ChartSelectorScatter, ImageHelper2.MakeTransparentCopy(Resources.ScatterChartSelector), ChartType.Scatter, ChartSubtype.Plain),
				new TypeInfo(Resources.ChartSelectorLine, ImageHelper2.MakeTransparentCopy(Resources.LineChartSelector), ChartType.Line, ChartSubtype.Plain),
				new TypeInfo(Resources.ChartSelectorDotPlot, ImageHelper2.MakeTransparentCopy(Resources.DotPlotChartSelector), ChartType.DotPlot, ChartSubtype.Plain)
			};
			return new TypeSelectorGlyph(designer, this.behavior, types);
		}

		#endregion

		#region Extract chart bounds functions

		/// <summary>
		/// Gets the bounds.
		/// </summary>
		/// <returns>Chart bounds.</returns>
		public Rectangle GetBounds()
		{
			// Inflate grows every side, so the rectangle widens by twice the first data glyph's
			// width and grows by twice its height. With a 200 x 100 body and a 200 x 24 values
			// strip, the result is 600 x 148, centred on the body. The result is empty while only
			// the type selector has been shown.
			if (this.controlGlyph == null)
			{
				return new Rectangle();
			}

			var bounds = this.controlGlyph.Bounds;
			if (this.dataAdorner != null && this.dataAdorner.Glyphs.Count > 0)
			{
				bounds.Inflate(this.dataAdorner.Glyphs[0].Bounds.Width, this.dataAdorner.Glyphs[0].Bounds.Height);
			}

			return bounds;
		}

		#endregion Extract chart bounds functions

		#region Data Adorner

		/// <summary>
		/// Gets a value indicating whether is data adorner visible.
		/// </summary>
		public bool DataAdornersVisible
		{
			// True only while the data adorner is in the behavior service's adorner list, that is
			// between AddDataAdorner and RemoveDataAdorner or Dispose.
			get { return this.designer.BehaviorService.Adorners.Contains(this.dataAdorner); }
		}

		/// <summary>
		/// Gets or sets whether the chart type selector is shown.
		/// </summary>
		internal bool ShowChartTypeSelector
		{
			get
			{
				return this._showChartTypeSelector;
			}
			set
			{
				// Assigning the current value does nothing, so OnComponentChanged can assign false
				// on every Type or Subtype change.
				if (value == this._showChartTypeSelector) return;

				this._showChartTypeSelector = value;

				GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.ChartExtensions.SetTypeSelectorVisibility(this.designer.ReportItem, value);

				// Only hiding touches the behavior service; after that, ControlGlyph hands out the
				// body glyph.
				if (!value)
				{
					this.designer.BehaviorService.RemoveGlyph(chartTypeSelectorGlyph);
				}
			}
		}

		/// <summary>
		/// Hides the selector when a member named Type or Subtype changes; events without a member
		/// are ignored.
		/// </summary>
		public void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e == null || e.Member == null)
				return;
			if ((e.Member.Name == "Type") || (e.Member.Name == "Subtype"))
			{
				this.ShowChartTypeSelector = false;
			}
		}

		public void Dispose()
		{
			// A second call returns at once. The adorners go first, then the part descriptors are
			// destroyed in the designer host, the selection handler is detached, and the lazily
			// created GDI objects are disposed and nulled.
			if (this.isDisposed)
				return;

			if (this.designer != null)
			{
				this.designer.BehaviorService.Adorners.Remove(this.dataAdorner);
				this.designer.BehaviorService.Adorners.Remove(this.selectedPartAdorner);
				this.designer.BehaviorService.Adorners.Remove(this.chartPartsAdorner);
			}

			this.DestroyPartsDescriptors();
			this.DetachEvents();

			if (this.font != null)
			{
				this.font.Dispose();
				this.font = null;
			}

			if (this.backgroundBrush != null)
			{
				this.backgroundBrush.Dispose();
				this.backgroundBrush = null;
			}

			if (this.foregroundBrush != null)
			{
				this.foregroundBrush.Dispose();
				this.foregroundBrush = null;
			}

			if (this.borderPen != null)
			{
				this.borderPen.Dispose();
				this.borderPen = null;
			}

			if (this.textBrush != null)
			{
				this.textBrush.Dispose();
				this.textBrush = null;
			}

			if (this.itemTextBrush != null)
			{
				this.itemTextBrush.Dispose();
				this.itemTextBrush = null;
			}

			if (this.selectedAdornerPen != null)
			{
				this.selectedAdornerPen.Dispose();
				this.selectedAdornerPen = null;
			}

			this.isDisposed = true;
		}

		private ChartBehavior2 Behavior
		{
			get { return this.behavior; }
		}

		private CoreNotificationService NotificationService
		{
			get
			{
				// Looks the service up from the chart component's site on first use and caches it.
				// While the designer or its component is null, it returns null without caching, so
				// a later call can still succeed.
				if (this.notificationService == null)
				{
					// обработчики добавляем один раз
					if (this.designer == null || this.designer.Component == null)
					{
						return null;
					}

					this.notificationService = this.designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				}

				return this.notificationService;
			}
		}

		#region Drawing

		private static int DataAdornerHeight
		{
			get
			{
				// Height of the strips above and below the chart: 1.5 default font heights plus
				// top and bottom padding and one border width. For a font height of 16, the text
				// part is 16 * 3 / 2 = 24 pixels, and the paddings and border are added to that.
				// It is computed once with a temporary font and stored in the static field.
				if (ChartAdornerManager.adornerHeight == 0)
				{
					using (Font f = GetDefaultFont())
					{
						ChartAdornerManager.adornerHeight = (f.Height * 3 / 2) + (ChartAdornerManager.FieldItemsVertPadding * 2) + ChartAdornerManager.AdornerBorderWidth;
					}
				}

				return ChartAdornerManager.adornerHeight;
			}
		}

		/// <summary>
		/// Every call returns a new Font that the caller must dispose; AdornerFont keeps one per
		/// instance, and DataAdornerHeight disposes its copy.
		/// </summary>
		private static Font GetDefaultFont()
		{
			return new Font("Tahoma", 10.0f);
		}

		/// <summary>
		/// Window colour fills the inside of every data strip.
		/// </summary>
		private Brush AdornerBackgroundBrush
		{
			get
			{
				if (this.backgroundBrush == null)
				{
					this.backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
				}

				return this.backgroundBrush;
			}
		}

		/// <summary>
		/// Control colour, used only as the fill of AdornerBorderPen.
		/// </summary>
		private Brush AdornerForegroundBrush
		{
			get
			{
				if (this.foregroundBrush == null)
				{
					this.foregroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control));
				}

				return this.foregroundBrush;
			}
		}

		/// <summary>
		/// ControlDarkDark, used for the caption text of each strip.
		/// </summary>
		private Brush AdornerTextBrush
		{
			get
			{
				if (this.textBrush == null)
				{
					this.textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlDarkDark));
				}

				return this.textBrush;
			}
		}

		/// <summary>
		/// WindowText, used for the labels inside item buttons.
		/// </summary>
		private Brush AdornerItemTextBrush
		{
			get
			{
				if (this.itemTextBrush == null)
				{
					this.itemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
				}

				return this.itemTextBrush;
			}
		}

		private Font AdornerFont
		{
			get
			{
				if (this.font == null)
				{
					this.font = GetDefaultFont();
				}

				return this.font;
			}
		}

		/// <summary>
		/// Width is AdornerBorderWidth, the same constant added once into DataAdornerHeight.
		/// </summary>
		private Pen AdornerBorderPen
		{
			get
			{
				if (this.borderPen == null)
				{
					this.borderPen = new Pen(this.AdornerForegroundBrush, ChartAdornerManager.AdornerBorderWidth);
				}

				return this.borderPen;
			}
		}

		/// <summary>
		/// Two-pixel dark blue outline drawn around the item whose index matches the selected item.
		/// </summary>
		private Pen SelectedAdornerPen
		{
			get
			{
				if (this.selectedAdornerPen == null)
				{
					this.selectedAdornerPen = new Pen(Brushes.DarkBlue, 2.0f);
				}

				return this.selectedAdornerPen;
			}
		}

		/// <summary>
		/// Each access clones GenericDefault and returns a new object, so changing it never affects
		/// the shared instance. Text is centred both ways, trimmed with an ellipsis and may wrap.
		/// </summary>
		private StringFormat TextFormat
		{
			get
			{
				StringFormat format = (StringFormat.GenericDefault.Clone() as StringFormat);

				format.Trimming = StringTrimming.EllipsisCharacter;
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = StringAlignment.Center;

				return format;
			}
		}

		/// <summary>
		/// Same as TextFormat but single-line; it is used both to measure and to draw item labels,
		/// so measured widths match the drawn text.
		/// </summary>
		private StringFormat HorizontalTextFormat
		{
			get
			{
				StringFormat format = (StringFormat.GenericDefault.Clone() as StringFormat);

				format.Trimming = StringTrimming.EllipsisCharacter;
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = StringAlignment.Center;
				format.FormatFlags = StringFormatFlags.NoWrap;

				return format;
			}
		}

		/// <summary>
		/// Returns the summed widths of all labels and, for each label, its measured width plus
		/// ItemTextPadding on both sides. With no labels or no behavior service, the total is 0 and
		/// the out array is empty.
		/// </summary>
		private int MeasureStringsHorizontally(string[] values, out int[] stringWidths)
		{
			stringWidths = new int[] { };

			if (values == null || values.Length == 0)
			{
				return 0;
			}

			if (this.designer.BehaviorService == null)
			{
				return 0;
			}

			stringWidths = new int[values.Length];

			int totalWidth = 0;

			Graphics graphics = this.designer.BehaviorService.AdornerWindowGraphics;
			// The adorner window Graphics is shared, so its state is saved and restored around the
			// temporary switch to pixel units.
			GraphicsState state = graphics.Save();

			try
			{
				graphics.PageUnit = GraphicsUnit.Pixel;

				for (int i = 0; i < values.Length; i++)
				{
					stringWidths[i] = this.MeasureStringHorizontally(graphics, values[i]) + ChartAdornerManager.ItemTextPadding.Width * 2;
					totalWidth += stringWidths[i];
				}
			}
			finally
			{
				graphics.Restore(state);
			}

			return totalWidth;
		}

		private int MeasureStringHorizontally(Graphics graphics, string value)
		{
			if (value == null || graphics == null)
			{
				return 0;
			}

			// Rounded up so an item is never narrower than its text.
			var size = (int)Math.Ceiling(graphics.MeasureString(value, this.AdornerFont, new PointF(), this.HorizontalTextFormat).Width);
			return size;
		}

		private int[] GetItemWidths(string[] values, int width)
		{
			int[] itemWidths;

			// Keeps the measured widths when all items plus gaps and padding fit in width;
			// otherwise every item gets the same share. The width minus gaps and padding is split
			// into values.Length + 1 parts, leaving one part for the strip's caption. For 3
			// labels, width 100, 1-pixel gaps and 3-pixel padding, each item gets (100 - 2 - 3) /
			// 4 = 23. Callers pass a non-empty array.
			if (this.MeasureStringsHorizontally(values, out itemWidths) + ((values.Length - 1) * ChartAdornerManager.FieldItemsHorzSpace) + (ChartAdornerManager.FieldItemsHorzPadding) >= width)
			{
				itemWidths[0] = (width - ((values.Length - 1) * ChartAdornerManager.FieldItemsHorzSpace) - (ChartAdornerManager.FieldItemsHorzPadding)) / (values.Length + 1);

				// If the share rounds down to 0, twice the gap is used as the width instead.
				if (itemWidths[0] == 0)
				{
					itemWidths[0] = ChartAdornerManager.FieldItemsHorzSpace * 2;
				}

				for (int i = 1; i < itemWidths.Length; i++)
				{
					itemWidths[i] = itemWidths[0];
				}
			}
			return itemWidths;
		}

		private int GetItemHeight(int height, int numberOfItems)
		{
			// Returns 1.5 adorner font heights; neither argument affects the result, so all series
			// items have the same height.
			return this.AdornerFont.Height * 3 / 2;
		}

		private void DetachEvents()
		{
			if (this.NotificationService != null)
			{
				this.NotificationService.SelectionChanged -= this.SelectionChangedCallback;
			}
		}

		private void AttachEvents()
		{
			// Subscribes only if the notification service can be resolved; DetachEvents mirrors
			// this in Dispose.
			if (this.NotificationService != null)
			{
				this.NotificationService.SelectionChanged += this.SelectionChangedCallback;
			}
		}

		private void AddDataAdorner()
		{
			// Inserts the data adorner at the front of the adorner list only when it is absent, so
			// repeated clicks do not rerun OnShow, the designer notification or the repaint.
			if (!this.designer.BehaviorService.Adorners.Contains(this.dataAdorner))
			{
				this.designer.BehaviorService.Adorners.Insert(0, this.dataAdorner);

				// notify the data adorner:
				foreach (AdornerGlyphBase glyph in this.dataAdorner.Glyphs)
				{
					glyph.OnShow();
				}

				// force to update panels:
				this.designer.NotificationService.OnDesignerActionSelectionChanged(
					this.designer, this.designer.ReportItem);

				// re-render the chart
				this.InvalidateChart(ChartParts.AllChart);
			}
		}

		internal void RemoveDataAdorner()
		{
			// Clearing SelectedItem comes first, while the adorner is still listed, so its
			// notification and repaint happen before the glyphs are hidden and removed. Nothing
			// happens when the adorner is not shown.
			if (this.designer.BehaviorService.Adorners.Contains(this.dataAdorner))
			{
				// deselect the active other chart object
				this.SelectedItem = null;

				foreach (AdornerGlyphBase glyph in this.dataAdorner.Glyphs)
				{
					glyph.OnHide();
				}

				this.designer.BehaviorService.Adorners.Remove(this.dataAdorner);
				// Repaints only the three strip areas.
				this.InvalidateChart(ChartParts.AllAdornments);
			}
		}

		#endregion Drawing

		#endregion Data Adorner

		#region Other chart objects

		/// <summary>
		/// Represents the currently active object of the embedded chart.
		/// </summary>
		public IComponent SelectedItem
		{
			get { return this.selectedItem; }
			set
			{
				// Assigning the current value does nothing. Otherwise the designer is told about
				// the new selection, and the three strips repaint so their highlighted entry
				// follows it.
				if (this.selectedItem != value)
				{
					this.selectedItem = value;
					this.designer.NotificationService.OnDesignerActionSelectionChanged(this.designer, this.selectedItem);
					this.InvalidateChart(ChartParts.AllAdornments);
				}
			}
		}

		#region Updating UI for the chart

		/// <summary>
		/// Invalidate parts
		/// </summary>
		/// <param name="parts">Parts.</param>
		public void InvalidateChart(ChartParts parts)
		{
			// Repaints only the union of the requested glyph areas, not the whole adorner window.
			this.designer.BehaviorService.Invalidate(this.GetChartGlyphsOutline(parts));
		}

		/// <summary>
		/// Gets the chart glyphs outline.
		/// </summary>
		/// <param name="parts">Parts.</param>
		/// <returns>Chart outline</returns>
		private Region GetChartGlyphsOutline(ChartParts parts)
		{
			// Nothing yields an empty region. Only ControlBody, DataGlyph, SeriesGlyph and
			// CategoriesGlyph add areas, so for other flags alone the result stays null.
			// AllAdornments (0x000E) adds the three strips; AllChart (0x000F) adds the body as
			// well.
			if (parts == ChartParts.Nothing)
			{
				return new Region();
			}

			Region glyphsRegion = null;
			// Reading ControlGlyph here creates the body or selector glyph if it does not exist
			// yet.
			AddIfIncluded(ref glyphsRegion, parts, ChartParts.ControlBody, this.ControlGlyph);
			AddIfIncluded(ref glyphsRegion, parts, ChartParts.DataGlyph, this.dataAdorner.Glyphs[(int)DataAdornderGlyph.Values]);
			AddIfIncluded(ref glyphsRegion, parts, ChartParts.SeriesGlyph, this.dataAdorner.Glyphs[(int)DataAdornderGlyph.Series]);
			AddIfIncluded(ref glyphsRegion, parts, ChartParts.CategoriesGlyph, this.dataAdorner.Glyphs[(int)DataAdornderGlyph.Categories]);

			return glyphsRegion;
		}

		private static void AddIfIncluded(ref Region mainRegion, ChartParts parts, ChartParts thisParts, Glyph thisGlyph)
		{
			// The test requires every bit of thisParts, so a combined value passes only when it
			// contains the whole flag. The bounds grow by ControlBodyGlyph.SelectionFrameSize, so
			// a band of that size around the glyph is repainted too.
			if ((parts & thisParts) == thisParts)
			{
				Rectangle bounds = thisGlyph.Bounds;
				bounds.Inflate(ControlBodyGlyph.SelectionFrameSize);
				// The first included glyph creates the region; later ones are unioned into it.
				if (mainRegion == null)
				{
					mainRegion = new Region(bounds);
				}
				else
				{
					mainRegion.Union(bounds);
				}
			}
		}

		#endregion Updating UI for the chart

		private void SetActiveChartPart(ChartPartGlyph newPartGlyph)
		{
			// Acts only on a change: it points the handle glyph at the new part, or clears it with
			// null, and repaints the whole chart.
			if (this._activePartGlyph != newPartGlyph)
			{
				this._activePartGlyph = newPartGlyph;

				if (this.selectedPartAdorner != null)
				{
					if (this.selectedPartAdorner.Glyphs.Count > 0)
					{
						((SelectedPartGlyph)this.selectedPartAdorner.Glyphs[0]).SetSelectedPartGlyph(this._activePartGlyph);
					}
				}

				this.InvalidateChart(ChartParts.AllChart);
			}
		}

		internal void CreateSelectablePartsGlyphs()
		{
			this.chartPartsAdorner.Glyphs.Clear();
			// Old descriptors are destroyed before new ones are created, because the new glyphs
			// register host components under the same names built from report item, part and
			// index.
			this.DestroyPartsDescriptors();

			// Created first but added last. SelectedPartGlyph hit-tests chartPartsGlyphs in order
			// and takes the first hit, so parts listed earlier win over an overlapping plot area.
			var plotAreaGlyph = new ChartPartGlyph(this, ChartParts.PlotArea, typeof(PlotAreaDescriptor));
			// Adds a label, a line and a title glyph for each value axis, each carrying the axis
			// index. With two value axes this adds six glyphs, and the seven fixed ones below
			// bring the total to thirteen.
			for (int i = 0, n = designer.ReportItem.ChartValueAxes.Count; i < n; i++)
			{
				chartPartsGlyphs.Add(new AxisLabelsGlyph(this, ChartParts.AxisYLabel, typeof(AxisLabelDescriptor), i));
				chartPartsGlyphs.Add(new ChartLineGlyph(this, ChartParts.AxisYLine, typeof(AxisLineDesciptor), i));
				chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.AxisYTitle, typeof(AxisTitleDescriptor), i));
			}
			// Only one X axis and one reference line are tracked, all with index 0.
			chartPartsGlyphs.Add(new AxisLabelsGlyph(this, ChartParts.AxisXLabel, typeof(AxisLabelDescriptor), 0));
			chartPartsGlyphs.Add(new ChartLineGlyph(this, ChartParts.AxisXLine, typeof(AxisLineDesciptor), 0));
			chartPartsGlyphs.Add(new ChartLineGlyph(this, ChartParts.ReferenceLine, typeof(ReferenceLineDescriptor), 0));
			chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.AxisXTitle, typeof(AxisTitleDescriptor), 0));
			chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.ChartTitle, typeof(ChartTitleDescriptor), 0));
			chartPartsGlyphs.Add(new ChartPartGlyph(this, ChartParts.ChartLegend, typeof(LegendAreaDescriptor), 0));
			chartPartsGlyphs.Add(plotAreaGlyph);

			// The adorner holds the same glyph objects, so both collections reflect one set of
			// parts.
			this.chartPartsAdorner.Glyphs.AddRange(this.chartPartsGlyphs);
		}

		private void UpdatePartsGlyphsBounds()
		{
			// Each glyph rereads its area from the chart's part map.
			foreach (ChartPartGlyph glyph in this.chartPartsGlyphs)
			{
				glyph.UpdateBounds();
			}
		}

		public void RenderChart(Graphics graphics, Rectangle baseLocation, Brush backColorBrush, ImageAttributes imageAttributes)
		{
			// Part bounds are refreshed after the render and only while UpdateGlypsBounds is set.
			// The constructor sets the flag, so the first render fills them, and it is cleared
			// here so later renders skip the lookup until it is set again.
			this.designer.DesignTimeChart.Render(graphics, this.designer.FontsFactory, this.designer.MetricsProvider, baseLocation, backColorBrush, imageAttributes);

			if (this.UpdateGlypsBounds)
			{
				this.UpdatePartsGlyphsBounds();
				this.UpdateGlypsBounds = false;
			}
		}

		public bool UpdateGlypsBounds { get; set; }

		private void DestroyPartsDescriptors()
		{
			// Destroys each part's host component and empties the collection. The adorner's own
			// glyph list is left alone, so CreateSelectablePartsGlyphs clears that separately.
			IDesignerHost host = designer.GetDesignerHost();
			foreach (ChartPartGlyph glyph in this.chartPartsGlyphs)
			{
				glyph.DestroyDescriptor(host);
			}
			this.chartPartsGlyphs.Clear();
		}

		/// <summary>
		/// Gets a value indicating whether chart part was selected or not.
		/// </summary>
		/// <returns>true if chart part was selected; otherwise, false.</returns>
		private bool IsChartPartSelected()
		{
			// Besides answering, this syncs the active part: the first glyph whose descriptor the
			// selection service reports as selected becomes active, and with no match the active
			// part is cleared.
			foreach (ChartPartGlyph glyph in this.chartPartsGlyphs)
			{
				if (glyph.PartDescriptor != null &&
					this.designer.SelectionService.GetComponentSelected(glyph.PartDescriptor))
				{
					this.SetActiveChartPart(glyph);
					return true;
				}
			}

			this.SetActiveChartPart(null);
			return false;
		}

		private void AddSelectablePartsAdorner()
		{
			// Both inserts go to the front, so when both are missing, the selected-part adorner
			// ends up ahead of the parts adorner. Each is added only if absent.
			if (!this.designer.BehaviorService.Adorners.Contains(this.chartPartsAdorner))
			{
				this.designer.BehaviorService.Adorners.Insert(0, this.chartPartsAdorner);
			}

			if (!this.designer.BehaviorService.Adorners.Contains(this.selectedPartAdorner))
			{
				this.designer.BehaviorService.Adorners.Insert(0, this.selectedPartAdorner);
			}
		}

		private void RemoveSelectablePartsAdorners()
		{
			// Each adorner is removed only if present; an adorner that is not shown is skipped.
			if (this.designer.BehaviorService.Adorners.Contains(this.chartPartsAdorner))
			{
				this.designer.BehaviorService.Adorners.Remove(this.chartPartsAdorner);
			}

			if (this.designer.BehaviorService.Adorners.Contains(this.selectedPartAdorner))
			{
				this.designer.BehaviorService.Adorners.Remove(this.selectedPartAdorner);
			}
		}

		internal ChartParts ActivePartType
		{
			get
			{
				// Returns Nothing when no part is active.
				if (this._activePartGlyph != null)
				{
					return this._activePartGlyph.PartType;
				}
				return ChartParts.Nothing;
			}
		}
		#endregion Other chart objects

		#region Events

		/// <summary>
		/// Single-bit flags, so InvalidateChart can combine them. Member names also go through
		/// Enum.GetName into part map keys such as AxisYLine_0 and into host component names, and
		/// values are cast to ChartAdornerController.ChartParts. Renaming a member changes those
		/// keys, and renumbering one changes what the cast produces.
		/// </summary>
		[Flags]
		public enum ChartParts
		{
			Nothing = 0,
			ControlBody = 0x0001,
			DataGlyph = 0x0002,
			SeriesGlyph = 0x0004,
			CategoriesGlyph = 0x0008,
			ChartArea = 0x0010,
			ChartTitle = 0x0020,
			ChartLegend = 0x0040,
			AxisXLine = 0x0080,
			AxisXLabel = 0x0100,
			AxisXTitle = 0x0200,
			AxisYLine = 0x0400,
			AxisYLabel = 0x0800,
			AxisYTitle = 0x1000,
			PlotArea = 0x2000,
			ReferenceLine = 0x4000,

			/// <summary>
			/// Combinations used only for invalidation; they have no part glyph of their own.
			/// </summary>
			AllAdornments = DataGlyph | SeriesGlyph | CategoriesGlyph,
			AllChart = ControlBody | DataGlyph | SeriesGlyph | CategoriesGlyph,
		}

		/// <summary>
		/// Handles selection changed event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">EventArgs.</param>
		private void SelectionChangedCallback(object sender, EventArgs e)
		{
			// While the type selector is shown, selection changes leave the adorners untouched.
			if (this._showChartTypeSelector)
			{
				return;
			}

			bool isSelectedChart;
			// Both values come from the designer: the parts adorners need chartIsSelected, and the
			// data adorner needs isSelectedChart as well.
			bool chartIsSelected = this.designer.GetSelectionStatus(out isSelectedChart);
			if (chartIsSelected)
			{
				AddSelectablePartsAdorner();
				if (isSelectedChart)
				{
					AddDataAdorner();
				}
			}
			// Runs on every change, so the handle glyph follows the selected part even when the
			// chart itself is not selected.
			var isChartPartSelected = this.IsChartPartSelected();

			// Adorners are removed only when neither the chart nor any part is selected, so
			// selecting a part keeps them visible.
			if (!chartIsSelected)
			{
				if (!isChartPartSelected)
				{
					RemoveDataAdorner();
					RemoveSelectablePartsAdorners();
				}
			}
		}
		#endregion Events

		#region Constants

		/// <summary>
		/// Physical lengths are converted to display pixels once, at type initialization. This one
		/// is the width of the series column right of the chart.
		/// </summary>
		private static readonly int DataAdornerWidth = ConversionService.ToDisplayWidthUnscaled(new Length("1in"));

		/// <summary>
		/// Also the border pen width; the strips shrink by half of it before drawing inside.
		/// </summary>
		private static readonly int AdornerBorderWidth = ConversionService.ToDisplayWidthUnscaled(new Length("3pt"));

		private static readonly int FieldItemsHorzSpace = ConversionService.ToDisplayWidthUnscaled(new Length("1pt"));

		private static readonly int FieldItemsVertSpace = ConversionService.ToDisplayHeightUnscaled(new Length("1pt"));

		private static readonly int FieldItemsHorzPadding = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));

		private static readonly int FieldItemsVertPadding = ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));

		/// <summary>
		/// Inset between an item button and its text on each side; it is also added twice to each
		/// measured label width.
		/// </summary>
		private static readonly Size ItemTextPadding = new Size(ConversionService.ToDisplayWidthUnscaled(new Length("1pt")), ConversionService.ToDisplayHeightUnscaled(new Length("1pt")));
		#endregion Constants

		#region Nested classes

		/// <summary>
		/// Base for the three data strips. AddDataAdorner and RemoveDataAdorner cast every glyph of
		/// the data adorner to this type to call OnShow and OnHide, so only subclasses may be added
		/// there.
		/// </summary>
		private abstract class AdornerGlyphBase:Glyph
        {
			/// <summary>
			/// Invoked when the adorner should be hidden. All glyphs perform clean-up actions when this method is invoked.
			/// </summary>
			public abstract void OnHide();

			/// <summary>
			/// Invoked when the adorner should be displayed. 
			/// </summary>
			public abstract void OnShow();

			protected AdornerGlyphBase(Behavior behavior) : base(behavior) { }
		}

		/// <summary>
		/// Body glyph that renders the chart itself and then its selection and borders, using the
		/// manager's behavior.
		/// </summary>
		[SuppressMessage(@"StyleCop.CSharp.MaintainabilityRules", @"SA1402:FileMayOnlyContainASingleClass", Justification = @"Limiting class visibility")]
		private sealed class ChartBodyGlyph2 : ControlBodyGlyph, IImageGlyph
		{
			private ChartAdornerManager chartUI;
			private Behavior behavior;

			#region Construction

			public ChartBodyGlyph2(ChartAdornerManager chartUI)
				: base(chartUI.designer.BehaviorService, chartUI.designer, chartUI.Behavior)
			{
				this.chartUI = chartUI;
				this.behavior = chartUI.Behavior;
			}

			#endregion Construction

			public override Behavior Behavior
			{
				get
				{
					return this.behavior;
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				return base.GetHitTest(p);
			}

			internal override object GetObjectAtPoint(Point p)
			{
				// Hit-testing the body also makes the chart component the selected item, which
				// repaints the strips.
				this.chartUI.SelectedItem = this.chartUI.designer.Component;
				return base.GetObjectAtPoint(p);
			}

			#region Drawing

			public override void Paint(PaintEventArgs pe)
			{
				this.Paint(pe, null);
			}

			public void Paint(PaintEventArgs pe, ColorMatrix colorMatrix)
			{
				// The chart is drawn unless only the selection needs painting. The state is
				// restored before RenderSelectionAndBorders, so selection and borders are drawn
				// without the scale transform.
				if (!this.PaintSelectionOnly(pe))
				{
					GraphicsState state = pe.Graphics.Save();

					try
					{
						// The bounds are turned back into unscaled units and the graphics scaled
						// by ScalingFactor, so the chart renders in unscaled coordinates and the
						// transform applies the zoom.
						Rectangle baseLocation = this.chartUI.designer.ConversionService.ReverseScale(this.Bounds);
						float ratio = this.chartUI.designer.ConversionService.ScalingFactor;
						pe.Graphics.ScaleTransform(ratio, ratio);

						ImageAttributes imageAttributes = new ImageAttributes();
						// A colour matrix, when given, applies to bitmap drawing only; without one
						// the attributes change nothing.
						if (colorMatrix != null)
						{
							imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
						}

						this.chartUI.RenderChart(pe.Graphics, baseLocation, BackgroundBrush, imageAttributes);
					}
					finally
					{
						pe.Graphics.Restore(state);
					}
				}

				RenderSelectionAndBorders(pe, colorMatrix);
			}

			#endregion Drawing

			public override Guid UIContext
			{
				get { return UIContexts.ChartUIContext; }
			}
		}

		/// <summary>
		/// Draws dashed edges and corner circles around the active part and routes hits to the part
		/// glyphs. Its Bounds, hit test and Component follow whichever part SetSelectedPartGlyph
		/// last set.
		/// </summary>
		private sealed class SelectedPartGlyph : Glyph
		{
			private const int CORNER_CIRCLE_RADIUS = 3;

			private readonly ChartAdornerManager _chartUI;
			private readonly GlyphCollection _chartPartsGlyphs;
			private ChartPartGlyph _chartPartGlyph;

			/// <summary>
			/// Initializes a new instance of the SelectedPartGlyph class.
			/// </summary>
			/// <param name="chartUI">Analog of adorner, which glyphs contains other chart selectable parts
			/// and current selected part glyph for show handles.</param>
			/// <param name="chartPartsGlyphs">Other chart parts glyphs for checking hit there.</param>
			public SelectedPartGlyph(ChartAdornerManager chartUI, GlyphCollection chartPartsGlyphs)
				: base(chartUI.Behavior)
			{
				this._chartUI = chartUI;
				this._chartPartsGlyphs = chartPartsGlyphs;
			}

			public void SetSelectedPartGlyph(ChartPartGlyph glyph)
			{
				_chartPartGlyph = glyph;
			}

			public override Behavior Behavior
			{
				get
				{
					return this._chartUI.Behavior;
				}
			}

			internal override object GetObjectAtPoint(Point p)
			{
				// Tries the part glyphs in collection order and returns the first hit's
				// descriptor; only when none is hit does the active part answer.
				foreach (Glyph glyph in _chartPartsGlyphs)
				{
					if (glyph.GetHitTest(p) != null)
					{
						return glyph.GetObjectAtPoint(p);
					}
				}
				if (_chartPartGlyph != null)
				{
					return _chartPartGlyph.GetObjectAtPoint(p);
				}
				return null;
			}

			public override Rectangle Bounds
			{
				get {
					if (_chartPartGlyph != null)
					{
						return _chartPartGlyph.Bounds;
					}

					return Rectangle.Empty;
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				if (_chartPartGlyph != null)
				{
					return _chartPartGlyph.GetHitTest(p);
				}
				return null;
			}

			public override void Paint(PaintEventArgs pe)
			{
				// With no active part there is nothing to draw.
				if (Bounds == Rectangle.Empty)
				{
					return;
				}
				// Circles are positioned by their top-left corner, so moving back by the radius
				// centres each 6-pixel circle on its point.
				int leftAdjust = Bounds.X - CORNER_CIRCLE_RADIUS;
				int topAdjust = Bounds.Y - CORNER_CIRCLE_RADIUS;
				using (var blackBrush = new SolidBrush(Color.Black))
				{
					using (var blackPen = new Pen(blackBrush))
					{
						using (var blackDashedPen = new Pen(blackBrush))
						{
							blackDashedPen.DashStyle = DashStyle.Dash;
							// Each edge stops one radius short of both corners, so the dashes end
							// where the circles begin.
							pe.Graphics.DrawLine(blackDashedPen, Bounds.X + CORNER_CIRCLE_RADIUS, Bounds.Y, Bounds.X + Bounds.Width - CORNER_CIRCLE_RADIUS, Bounds.Y);
							pe.Graphics.DrawLine(blackDashedPen, Bounds.X + CORNER_CIRCLE_RADIUS, Bounds.Y + Bounds.Height, Bounds.X + Bounds.Width - CORNER_CIRCLE_RADIUS, Bounds.Y + Bounds.Height);
							pe.Graphics.DrawLine(blackDashedPen, Bounds.X, Bounds.Y + CORNER_CIRCLE_RADIUS, Bounds.X, Bounds.Y + Bounds.Height - CORNER_CIRCLE_RADIUS);
							pe.Graphics.DrawLine(blackDashedPen, Bounds.X + Bounds.Width, Bounds.Y + CORNER_CIRCLE_RADIUS, Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height - CORNER_CIRCLE_RADIUS);

							// Parts narrower or flatter than one circle get two handles at the
							// middle of their long sides instead of four corners. A 100 x 2 line
							// part takes the height branch, with circles centred at the left and
							// right ends of its middle row. The width test runs first, so a 4 x 4
							// part gets top and bottom handles.
							if (Bounds.Width < 2 * CORNER_CIRCLE_RADIUS)
							{
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust + Bounds.Width / 2, topAdjust);
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust + Bounds.Width / 2, topAdjust + Bounds.Height);
							}
							else if (Bounds.Height < 2 * CORNER_CIRCLE_RADIUS)
							{
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust, topAdjust + Bounds.Height / 2);
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust + Bounds.Width, topAdjust + Bounds.Height / 2);
							}
							else
							{
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust, topAdjust);
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust + Bounds.Width, topAdjust);
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust, topAdjust + Bounds.Height);
								DrawCornerCircle(pe.Graphics, blackPen, leftAdjust + Bounds.Width, topAdjust + Bounds.Height);
							}
						}
					}
				}
			}

			private static void DrawCornerCircle(Graphics graphics, Pen bluePen, int left, int top)
			{
				// Filled white first, so the outline sits on an opaque disc over the chart.
				graphics.FillEllipse(Brushes.White, left, top, CORNER_CIRCLE_RADIUS * 2, CORNER_CIRCLE_RADIUS * 2);
				graphics.DrawEllipse(bluePen, left, top, CORNER_CIRCLE_RADIUS * 2, CORNER_CIRCLE_RADIUS * 2);
			}

			public override Control ComponentDesigner
			{
				get
				{
					return this._chartUI.designer;
				}
			}

			public override IComponent Component
			{
				get {
					// Returns the active part's descriptor, or null when no part is set.
					if (_chartPartGlyph != null)
					{
						return _chartPartGlyph.PartDescriptor;
					}

					return null;
				}
			}

			public override Guid UIContext
			{
				get { return UIContexts.ChartUIContext; }
			}
		}

		/// <summary>
		/// Part glyph for lines such as axes and the reference line. It stores two corners of the
		/// line's area in chart pixels and hits only near the straight line between them.
		/// </summary>
		private sealed class ChartLineGlyph : ChartPartGlyph
		{
			/// <summary>
			/// Largest distance in pixels from the line that still counts as a hit.
			/// </summary>
			private const float EPSILON = 2.0f;

			private Point _firstEnd;
			private Point _secondEnd;

			public ChartLineGlyph(ChartAdornerManager chartUI, ChartParts partType, Type PartDescriptorType, int numberGliph = 0)
				: base(chartUI, partType, PartDescriptorType, numberGliph)
			{
			}

			public override Rectangle Bounds
			{
				get
				{
					#region [ Precondition ]
					if (_chartUI.designer == null)
					{
						return Rectangle.Empty;
					}
					#endregion precondition
					Rectangle activeBounds = ReportDesignHelpers.GetClientRectangle(_chartUI.designer);

					// Both ends are offset by the client rectangle's location; ConvertToLTRB then
					// orders them so FromLTRB receives left and top first.
					Point firstEnd = new Point(this._firstEnd.X + activeBounds.X, this._firstEnd.Y + activeBounds.Y);
					Point secondEnd = new Point(this._secondEnd.X + activeBounds.X, this._secondEnd.Y + activeBounds.Y);
					ReportDesignHelpers.ConvertToLTRB(ref firstEnd, ref secondEnd);

					return Rectangle.FromLTRB(firstEnd.X, firstEnd.Y, secondEnd.X, secondEnd.Y);
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				// Points outside Bounds never hit; inside it, the distance to the line through the
				// two ends decides.
				if (this.Bounds.Contains(p))
				{
					#region [ Precondition ]
					if (this._chartUI.designer == null)
					{
						return null;
					}
					#endregion precondition
					Rectangle activeBounds = ReportDesignHelpers.GetClientRectangle(this._chartUI.designer);

					Point firstEnd = new Point(this._firstEnd.X + activeBounds.X, this._firstEnd.Y + activeBounds.Y);
					Point secondEnd = new Point(this._secondEnd.X + activeBounds.X, this._secondEnd.Y + activeBounds.Y);

					int x1 = firstEnd.X;
					int y1 = firstEnd.Y;
					int x2 = secondEnd.X;
					int y2 = secondEnd.Y;
					// The line through the ends is written as A*x + B*y + C = 0, and |A*x + B*y +
					// C| / sqrt(A*A + B*B) is a point's distance to it. Ends (0,0) and (100,0)
					// give A = 0, B = -100, C = 0. Point (50,1) is then 1 pixel away and hits;
					// point (50,3) is 3 pixels away and misses.
					float A = y2 - y1;
					float B = x1 - x2;
					float C = (y1 * x2) - (x1 * y2);

					// sqrt(A * A + B * B)
					double fact = Math.Sqrt(A * A + B * B);
					// When both ends are equal there is no line, so any point inside Bounds counts
					// as a hit instead of dividing by zero.
					if (fact == 0)
					{
						return this.Behavior.Cursor;
					}

					if (Math.Abs((float)((A * p.X + B * p.Y + C) / fact)) < EPSILON)
					{
						return this.Behavior.Cursor;
					}
				}
				return null;
			}

			public override void UpdateBounds()
			{
				// Both ends are reset first, so a missing or unusable part entry leaves a
				// zero-length line at the origin.
				_firstEnd = Point.Empty;
				_secondEnd = Point.Empty;

				#region [ Precondition ]
				if (this._chartUI.designer == null || this._chartUI.designer.DesignTimeChart == null)
				{
					return;
				}
				#endregion precondition

				IDictionary<string, ChartPartArea> parts = this._chartUI.designer.DesignTimeChart.GetChartParts();
				ChartPartArea coordinates;
				// Part map keys are the enum name plus the index, such as AxisXLine_0 or
				// AxisYLine_1.
				if (!parts.TryGetValue(Enum.GetName(typeof(ChartParts), this._partType) + "_" + this._numberGliph, out coordinates))
				{
					return;
				}

				#region [ Precondition ]
				if (coordinates == null)
				{
					return;
				}

				if (coordinates.Shape != ImageMapShape.Rectangle)
				{
					return;
				}

				// Coordinates come in groups of four: left, top, right, bottom. Other shapes, or a
				// count not divisible by four, are ignored.
				float[] coords = coordinates.Coordinates;
				if (coords == null || coords.Length % 4 != 0)
				{
					return;
				}
				#endregion precondition
				RectangleF rect = new RectangleF(); // init empty
				// Unions every rectangle; [10, 20, 110, 22] becomes a 100 x 2 area at (10, 20).
				// Starting empty lets the first area replace the start value instead of being
				// unioned with the origin.
				for (int i = 0; i < coords.Length; i += 4)
				{
					RectangleF area = new RectangleF(coords[i], coords[i + 1], coords[i + 2] - coords[i], coords[i + 3] - coords[i + 1]);
					rect = rect.IsEmpty ? area : RectangleF.Union(rect, area);
				}

				// Scaled to the current zoom and rounded to whole pixels. The two ends are the
				// top-left and bottom-right corners, so the hit line is the diagonal of this
				// rectangle.
				Rectangle bounds = Rectangle.Round(this._chartUI.designer.ConversionService.Scale(rect));
				this._firstEnd = bounds.Location;
				// The second end holds the opposite corner. Bounds adds the client offset to both
				// ends and ConvertToLTRB reorders them.
				this._secondEnd = new Point(bounds.Right, bounds.Bottom);
			}
		}

		/// <summary>
		/// Part glyph for axis labels that keeps every label rectangle separately, so clicks
		/// between labels do not hit.
		/// </summary>
		private sealed class AxisLabelsGlyph : ChartPartGlyph
		{
			private readonly List<Rectangle> _labelsBounds = new List<Rectangle>();

			public AxisLabelsGlyph(ChartAdornerManager chartUI, ChartParts PartType, Type PartDescriptorType, int numberGliph = 0)
				: base(chartUI, PartType, PartDescriptorType, numberGliph)
			{
			}

			public override Rectangle Bounds
			{
				get
				{
					Rectangle[] bounds = this.GetAdjustedBounds();
					if (bounds.Length == 0)
					{
						return Rectangle.Empty;
					}
					// Unites only the first and last label rectangles, which covers the labels
					// between them when they lie in order along the axis.
					return Rectangle.Union(bounds[0], bounds[bounds.Length - 1]);
				}
			}

			private Rectangle[] GetAdjustedBounds()
			{
				#region [ Precondition ]
				// An unavailable designer gives an empty array, which makes Bounds empty and the
				// hit test miss; otherwise each stored rectangle is shifted by the client
				// rectangle's location.
				if (this._chartUI.designer == null)
				{
					return new Rectangle[] { };
				}
				#endregion precondition
				Rectangle locationLimit = ReportDesignHelpers.GetClientRectangle(this._chartUI.designer);
				Rectangle[] bounds = new Rectangle[_labelsBounds.Count];
				for (int i = 0; i < _labelsBounds.Count; i++)
				{
					Rectangle r = this._labelsBounds[i];
					bounds[i] = new Rectangle(r.X + locationLimit.X, r.Y + locationLimit.Y, r.Width, r.Height);
				}
				return bounds;
			}

			public override void UpdateBounds()
			{
				#region [ Precondition ]
				if (this._chartUI.designer == null || this._chartUI.designer.DesignTimeChart == null)
				{
					return;
				}
				#endregion precondition

				IDictionary<string, ChartPartArea> parts = this._chartUI.designer.DesignTimeChart.GetChartParts();
				ChartPartArea coordinates;
				if (!parts.TryGetValue(Enum.GetName(typeof(ChartParts), this._partType) + "_" + this._numberGliph, out coordinates))
				{
					return;
				}
				#region [ Precondition ]
				if (coordinates == null)
				{
					return;
				}

				if (coordinates.Shape != ImageMapShape.Rectangle)
				{
					return;
				}

				float[] coords = coordinates.Coordinates;
				if (coords == null || coords.Length % 4 != 0)
				{
					return;
				}
				#endregion

				// Cleared only after the lookup and checks pass, so an early return keeps the
				// rectangles of the previous update.
				this._labelsBounds.Clear();
				for (int i = 0; i < coords.Length; i += 4)
				{
					RectangleF area = new RectangleF(coords[i], coords[i + 1], coords[i + 2] - coords[i], coords[i + 3] - coords[i + 1]);
					// Each group of four coordinates becomes one scaled, rounded label rectangle.
					this._labelsBounds.Add(Rectangle.Round(this._chartUI.designer.ConversionService.Scale(area)));
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				foreach (Rectangle r in GetAdjustedBounds())
				{
					if (r.Contains(p))
					{
						return this.Behavior.Cursor;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Invisible clickable area for one chart part. It owns a designer-host component, the part
		/// descriptor, which a click returns. It also keeps the part's area in chart pixels,
		/// refreshed by UpdateBounds.
		/// </summary>
		private class ChartPartGlyph : Glyph
		{
			protected readonly ChartAdornerManager _chartUI;

			protected readonly ChartParts _partType;

			private readonly Type _descriptorType;

			private readonly string _name;

			/// <summary>
			/// Index of the axis the part belongs to; 0 for parts that occur once.
			/// </summary>
			protected readonly int _numberGliph;

			private ChartPartDescriptor _partDescriptor;

			/// <summary>
			/// Area in chart pixels before the client offset; Empty until UpdateBounds finds the
			/// part.
			/// </summary>
			private Rectangle _bounds = Rectangle.Empty;

			public ChartPartGlyph(ChartAdornerManager chartUI, ChartParts PartType, Type DescriptorType, int numberGliph = 0)
				: base(chartUI.Behavior)
			{
				this._numberGliph = numberGliph;
				this._chartUI = chartUI;
				this._partType = PartType;
				this._descriptorType = DescriptorType;
				// Component name from report item, part and index: for report item Chart1, part
				// AxisYTitle and index 0 this is Chart1_AxisYTitle_0. Names stay unique only as
				// long as old descriptors are destroyed before the parts are rebuilt.
				this._name = chartUI.designer.ReportItem.Name + "_" + Enum.GetName(typeof(ChartParts), PartType) + "_" + numberGliph;

				IDesignerHost host = this._chartUI.designer.GetDesignerHost();
				// Without a designer host no descriptor is created; the area still shows the
				// cursor, but GetObjectAtPoint returns null.
				if (host != null)
				{
					this._partDescriptor = host.CreateComponent(this._descriptorType, this._name) as ChartPartDescriptor;
					this._partDescriptor.Initialize(this._chartUI.designer, (ChartAdornerController.ChartParts)this._partType, numberGliph);
				}
			}

			internal ChartParts PartType
			{
				get
				{
					return this._partType;
				}
			}

			public override Rectangle Bounds
			{
				get
				{
					// An empty area is returned as is, so a part missing from the chart is never
					// offset to the client location and never hit.
					if (this._bounds == Rectangle.Empty)
					{
						return this._bounds;
					}

					#region [ Precondition ]
					if (this._chartUI.designer == null)
					{
						return Rectangle.Empty;
					}
					#endregion precondition

					// Adds the client rectangle's location, giving the same coordinates the other
					// glyph bounds use.
					Rectangle localicationLimit = ReportDesignHelpers.GetClientRectangle(this._chartUI.designer);
					Rectangle summary = new Rectangle(this._bounds.Left, this._bounds.Top, this._bounds.Width, this._bounds.Height);
					summary.X += localicationLimit.X;
					summary.Y += localicationLimit.Y;
					return summary;
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				if (!this.Bounds.Contains(p))
				{
					return null;
				}

				return this.Behavior.Cursor;
			}

			/// <summary>
			/// Draws nothing; the handles of the selected part come from SelectedPartGlyph.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
			}

			public override Control ComponentDesigner
			{
				get
				{
					return this._chartUI.designer;
				}
			}

			public override IComponent Component
			{
				get
				{
					// Reports the chart component, while a click returns the descriptor from
					// GetObjectAtPoint.
					return this._chartUI.designer.Component;
				}
			}

			internal override object GetObjectAtPoint(Point p)
			{
				#region [ Precondition ]
				if (PartDescriptor == null)
				{
					return null;
				}
				#endregion precondition
				return this.PartDescriptor;
			}

			public ChartPartDescriptor PartDescriptor
			{
				get { return this._partDescriptor; }
			}

			public virtual void UpdateBounds()
			{
				// Clearing the area first makes a part that vanished from the chart stop being
				// hit.
				this._bounds = Rectangle.Empty;

				#region [ Precondition ]
				if (this._chartUI.designer == null || this._chartUI.designer.DesignTimeChart == null)
				{
					return;
				}
				#endregion precondition

				IDictionary<string, ChartPartArea> parts = this._chartUI.designer.DesignTimeChart.GetChartParts();
				ChartPartArea coordinates;
				if (!parts.TryGetValue(Enum.GetName(typeof(ChartParts), this._partType) + "_" + this._numberGliph, out coordinates))
				{
					return;
				}

				#region [ Precondition ]
				if (coordinates == null)
				{
					return;
				}

				if (coordinates.Shape != ImageMapShape.Rectangle)
				{
					return;
				}

				float[] coords = coordinates.Coordinates;
				if (coords == null || coords.Length % 4 != 0)
				{
					return;
				}
				#endregion precondition

				RectangleF rect = new RectangleF(); // init empty
				for (int i = 0; i < coords.Length; i += 4)
				{
					RectangleF area = new RectangleF(coords[i], coords[i + 1], coords[i + 2] - coords[i], coords[i + 3] - coords[i + 1]);
					rect = rect.IsEmpty ? area : RectangleF.Union(rect, area);
				}

				this._bounds = Rectangle.Round(this._chartUI.designer.ConversionService.Scale(rect));
			}

			public void DestroyDescriptor(IDesignerHost host)
			{
				// The reference is dropped in every case; the component is destroyed only when
				// there is a host, a descriptor and a designer that is not disposed.
				if (host == null || this._partDescriptor == null || this._chartUI.designer.IsDisposed)
				{
					this._partDescriptor = null;
					return;
				}
				host.DestroyComponent(this._partDescriptor);
				this._partDescriptor = null;
			}
		}

		/// <summary>
		/// Behavior shared by every glyph of the manager. It handles clicks (type selection,
		/// focusing, showing the data strips) and dragging report data onto the strips.
		/// </summary>
		private sealed class ChartBehavior2 : NonSurfaceDropBehavior
		{
			/// <summary>
			/// Chart UI.
			/// </summary>
			private readonly ChartAdornerManager chartUI;

			#region Construction

			public ChartBehavior2(ChartAdornerManager chartUI)
			{
				if (chartUI == null)
				{
					throw new ArgumentNullException("chartUI");
				}

				this.chartUI = chartUI;
			}

			#endregion Construction

			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
			{
				// In selector mode the glyph is the TypeSelectorGlyph; a click outside any type
				// falls through to the base behaviour.
				if (this.chartUI.ShowChartTypeSelector)
				{
					var typeGlyph = (TypeSelectorGlyph) g;
					TypeInfo type = typeGlyph.GetTypeAtPoint(mouseLoc);
					if (type == null)
						return base.OnMouseDown(g, button, mouseLoc);

					// The selector is hidden and the new type set within one ComponentUpdate scope
					// on the report item.
					using (new ComponentUpdate(chartUI.designer.ReportItem))
					{
						this.chartUI.ShowChartTypeSelector = false;
						var chartType = (ChartType) type.Type;
						var chartSubtype = (ChartSubtype) type.Subtype;
						this.chartUI.designer.SetChartType(chartType, chartSubtype);
					}
					return true;
				}

				if (!(g.ComponentDesigner is ChartDesigner))
				{
					return base.OnMouseDown(g, button, mouseLoc);
				}

				// A first click on an unfocused chart only focuses it.
				if (!g.ComponentDesigner.Focused)
				{
					g.ComponentDesigner.Focus();

					return base.OnMouseDown(g, button, mouseLoc);
				}

				Cursor cursor = g.GetHitTest(mouseLoc);

				// When the point allows neither resizing nor moving, the click shows the data
				// strips; clicks on size or move spots leave them hidden.
				if ((g.Behavior.GetSizeMoveCapabilities(g, mouseLoc, cursor) &
					(SizeMoveCapabilities.CanSizeVertically |
					SizeMoveCapabilities.CanSizeHorizontally |
					SizeMoveCapabilities.CanMoveHorizontally |
					SizeMoveCapabilities.CanMoveVertically)) == 0)
				{
					//can't resize or move control
					this.chartUI.AddDataAdorner();
				}

				// Once the chart is focused, the click is always reported as handled.
				return true;
			}

            public override bool CanMoveGlyph(Glyph g)
            {
				// Only the control glyph can be moved, and only while the data strips are hidden.
				return base.CanMoveGlyph(g) 
					&& g == this.chartUI.ControlGlyph 
					&& !this.chartUI.designer.BehaviorService.Adorners.Contains(this.chartUI.dataAdorner);
            }

            private static bool GlyphIsDataPart(Glyph g)
            {
				// True for the three data strips, the only drop targets.
				return g is SeriesAdornerGlyph || g is CategoriesAdornerGlyph || g is DataFieldGlyph;
			}

			public override void OnDragOver(Glyph g, DragEventArgs e)
            {
				// Each rejection sets the effect to None, so no drop is offered.
				if (this.chartUI._showChartTypeSelector)
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				if (!this.TrackingInfo.TrackMove || !GlyphIsDataPart(g) || e == null || e.Data == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

				// Only report data items are accepted; the info is stored so OnDragDrop can check
				// that a drag is in progress.
				var dragDropInfo = new DragDropInfo(this, g, e);
                if (dragDropInfo.DataObjectNavigator == null ||
                    dragDropInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                this.DragDrop = dragDropInfo;
                e.Effect = this.DragDrop.Effects;
            }

            public override void OnDragDrop(Glyph g, DragEventArgs e)
            {
				DragDropInfo lastDrop = this.DragDrop;
				// A drop proceeds only after an accepted drag over, with move tracking on and Copy
				// or Move allowed; otherwise the base behaviour handles it.
				if (!lastDrop.Dragging || !this.TrackingInfo.TrackMove || e == null || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
                {
                    base.OnDragDrop(g, e);
                    return;
                }

                // Drops on the body, or with no glyph or data, are left to the base behaviour.
                if (g == null || g is ChartBodyGlyph2 || e.Data == null)
                {
                    base.OnDragDrop(g, e);
                    return;
                }

                // Rebuilt from the drop event so DropChartData works with the drop's own data and
                // location.
                this.DragDrop = new DragDropInfo(this, g, e);

                this.DropChartData();

                // Tracking and drag info are reset before calling base, so the next drag starts
                // from empty state.
                this.TrackingInfo = new MouseTrackingInfo();
				this.DragDrop = new DragDropInfo();

                base.OnDragDrop(g, e);
            }

			#region Actions

			private void DropChartData()
			{
				// Adds the dropped field to values, series or categories, depending on which strip
				// contains the drop location. The strips are tested in that order by the fixed
				// glyph indexes 0, 1 and 2. Other data categories and incompatible datasets are
				// ignored.
				if (this.DragDrop.DataObjectNavigator == null ||
					this.DragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
					return;

				if (!this.chartUI.designer.IsDataSetCompatible(this.DragDrop.DataObjectNavigator.GetObject() as IDataSet))
					return;

				if (this.chartUI.dataAdorner.Glyphs[0].Bounds.Contains(this.DragDrop.Location))
				{
					this.chartUI.designer.AddDataToValues(this.DragDrop.DataObjectNavigator);
				}
				else if (this.chartUI.dataAdorner.Glyphs[1].Bounds.Contains(this.DragDrop.Location))
				{
					this.chartUI.designer.AddDataToSeries(this.DragDrop.DataObjectNavigator);
				}
				else if (this.chartUI.dataAdorner.Glyphs[2].Bounds.Contains(this.DragDrop.Location))
				{
					this.chartUI.designer.AddDataToCategories(this.DragDrop.DataObjectNavigator);
				}
			}

			#endregion Actions
		}

		/// <summary>
		/// Strip above the chart listing the static series labels left to right; clicking one
		/// selects that series, and clicking elsewhere selects the chart.
		/// </summary>
		private sealed class DataFieldGlyph : AdornerGlyphBase
		{
			public DataFieldGlyph(ChartAdornerManager chartUI): base(chartUI.Behavior)
			{
				this.chartUI = chartUI;
				this.text = Resources.ChartDataText;
				this.itemWidths = new int[] { };
			}

			#region Glyph members

			public override Rectangle Bounds
			{
				get
				{
					if (this.chartUI.designer == null)
					{
						return new Rectangle();
					}

					Rectangle activeBounds = ReportDesignHelpers.GetClientRectangle(this.chartUI.designer);
					// Full client width and DataAdornerHeight tall, moved up by its own height so
					// it sits just above the chart.
					Rectangle bounds = new Rectangle(activeBounds.Left, activeBounds.Top, activeBounds.Width, ChartAdornerManager.DataAdornerHeight);
					bounds.Y -= bounds.Height;
					return bounds;
				}
			}

			public override Control ComponentDesigner
			{
				get
				{
					return this.chartUI.designer;
				}
			}

			public override IComponent Component
			{
				get
				{
					return this.chartUI.designer.Component;
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				if (this.Bounds.Contains(p))
				{
					return this.Behavior.Cursor;
				}
				return null;
			}

			internal override object GetObjectAtPoint(Point p)
			{
				// Rebuilds the item layout from the widths cached by the last Paint, so before the
				// first paint every click selects the chart.
				int hitIndex = -1;
				Rectangle bounds = Bounds;
				bounds.Inflate(-ChartAdornerManager.AdornerBorderWidth / 2, -ChartAdornerManager.AdornerBorderWidth / 2);
				int itemX = bounds.Left + ChartAdornerManager.FieldItemsHorzPadding;
				int itemY = bounds.Top + ChartAdornerManager.FieldItemsVertPadding;
				int itemHeight = bounds.Height - (2 * ChartAdornerManager.FieldItemsVertPadding);
				for (int i = 0; i < this.itemWidths.Length; i++)
				{
					Rectangle item = new Rectangle(itemX, itemY, this.itemWidths[i], itemHeight);
					if (item.Contains(p))
					{
						hitIndex = i;
						break;
					}
					itemX += this.itemWidths[i] + ChartAdornerManager.FieldItemsHorzSpace;
				}

				if (hitIndex >= 0)
				{
					this.chartUI.SelectedItem = this.chartUI.designer.GetDesignChartSeriesAt(hitIndex);
				}
				else
				{
					this.chartUI.SelectedItem = this.chartUI.designer.Component;
				}


				// Always returns the chart component; the picked series is reported only through
				// SelectedItem.
				return chartUI.designer.Component;
			}

			public override void Paint(PaintEventArgs pe)
			{
				Rectangle bounds = Bounds;
				// The border is stroked on the bounds, then the inside shrinks by half its width
				// because the stroke is centred on the edge.
				pe.Graphics.DrawRectangle(this.chartUI.AdornerBorderPen, bounds);
				bounds.Inflate(-ChartAdornerManager.AdornerBorderWidth / 2, -ChartAdornerManager.AdornerBorderWidth / 2);

				int selectedValueIndex;
				// The selected index marks which label matches SelectedItem; an index matching no
				// label draws no highlight.
				string[] currentValues = this.chartUI.designer.GetStaticSeriesLabels(this.chartUI.SelectedItem, out selectedValueIndex);

				pe.Graphics.FillRectangle(this.chartUI.AdornerBackgroundBrush, bounds);

				Rectangle restBounds = bounds;

				if (currentValues != null && currentValues.Length != 0)
				{
					// Widths are cached for GetObjectAtPoint, which must reproduce this layout
					// exactly.
					this.itemWidths = this.chartUI.GetItemWidths(currentValues, bounds.Width);

					// Items run left to right from the padded left edge, separated by
					// FieldItemsHorzSpace. With left edge 10, padding 3, gap 1 and widths 40 and
					// 30, the items start at 13 and 54, and the caption starts at 85.
					int itemX = bounds.Left + ChartAdornerManager.FieldItemsHorzPadding;
					int itemY = bounds.Top + ChartAdornerManager.FieldItemsVertPadding;
					int itemHeight = bounds.Height - (2 * ChartAdornerManager.FieldItemsVertPadding);
					for (int i = 0; i < this.itemWidths.Length; i++)
					{
						Rectangle item = new Rectangle(itemX, itemY, this.itemWidths[i], itemHeight);

						ControlPaint.DrawButton(pe.Graphics, item, ButtonState.Flat);

						if (selectedValueIndex == i)
						{
							pe.Graphics.DrawRectangle(this.chartUI.SelectedAdornerPen, item);
						}

						item.Inflate(-ChartAdornerManager.ItemTextPadding.Width, -ChartAdornerManager.ItemTextPadding.Height);
						pe.Graphics.DrawString(currentValues[i], this.chartUI.AdornerFont, this.chartUI.AdornerItemTextBrush, item, this.chartUI.HorizontalTextFormat);
						itemX += this.itemWidths[i] + ChartAdornerManager.FieldItemsHorzSpace;
					}

					// The caption gets whatever width is left to the right of the items.
					restBounds.X = itemX;
					restBounds.Width = bounds.Width - (restBounds.Left - bounds.Left);
				}
				else
				{
					// With no labels the cached widths are cleared, so clicks select the chart.
					this.itemWidths = new int[] { };
				}

				// The caption is shrunk by the padding and drawn centred in the remaining space.
				restBounds.Width -= ChartAdornerManager.FieldItemsHorzPadding;
				restBounds.Y += ChartAdornerManager.FieldItemsVertPadding;
				restBounds.Height -= ChartAdornerManager.FieldItemsVertPadding * 2;
				pe.Graphics.DrawString(this.text, this.chartUI.AdornerFont, this.chartUI.AdornerTextBrush, restBounds, this.chartUI.TextFormat);
			}

			public override Guid UIContext
			{
				get { return UIContexts.ChartDataAdornerUIContext; }
			}

			#endregion Glyph Members

			#region Fields

			private readonly ChartAdornerManager chartUI;

			private readonly string text;

			private int[] itemWidths;

			#endregion Fields

			#region Implementation of AdornerGlyphBase

			public override void OnHide() { }

			public override void OnShow() { }

			#endregion
		}

		/// <summary>
		/// Column right of the chart listing series grouping names top to bottom; clicking one
		/// selects that dynamic series.
		/// </summary>
		private sealed class SeriesAdornerGlyph : AdornerGlyphBase
		{
			public SeriesAdornerGlyph(ChartAdornerManager chartUI) : base(chartUI.Behavior)
			{
				this.chartUI = chartUI;
				this.text = Resources.ChartSeriesText;
				this.numberOfItems = 0;
			}

			#region Glyph members

			public override Rectangle Bounds
			{
				get
				{
					if (this.chartUI.designer == null)
					{
						return new Rectangle();
					}

					Rectangle activeBounds = ReportDesignHelpers.GetClientRectangle(this.chartUI.designer);
					// DataAdornerWidth wide and as tall as the chart, shifted right by the chart
					// width.
					Rectangle bounds = new Rectangle(activeBounds.Left, activeBounds.Top, ChartAdornerManager.DataAdornerWidth, activeBounds.Height);
					bounds.X += activeBounds.Width;

					return bounds;
				}
			}

			public override Control ComponentDesigner
			{
				get
				{
					return this.chartUI.designer;
				}
			}

			public override IComponent Component
			{
				get
				{
					return this.chartUI.designer.Component;
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				if (this.Bounds.Contains(p))
				{
					return this.Behavior.Cursor;
				}
				return null;
			}

			public override void Paint(PaintEventArgs pe)
			{
				Rectangle bounds = Bounds;
				pe.Graphics.DrawRectangle(this.chartUI.AdornerBorderPen, bounds);
				bounds.Inflate(-ChartAdornerManager.AdornerBorderWidth / 2, -ChartAdornerManager.AdornerBorderWidth / 2);

				int selectedValueIndex;
				string[] currentValues = this.chartUI.designer.GetSeriesGroupingNames(this.chartUI.SelectedItem, out selectedValueIndex);

				pe.Graphics.FillRectangle(this.chartUI.AdornerBackgroundBrush, bounds);

				Rectangle restBounds = bounds;

				if (currentValues != null && currentValues.Length != 0)
				{
					// The item count is cached for GetObjectAtPoint, which recomputes positions
					// from it.
					this.numberOfItems = currentValues.Length;
					int itemHeight = this.chartUI.GetItemHeight(bounds.Height, currentValues.Length);

					int itemX = bounds.Left + ChartAdornerManager.FieldItemsHorzPadding;
					int itemY = bounds.Top + ChartAdornerManager.FieldItemsVertPadding;
					int itemWidth = bounds.Width - (2 * ChartAdornerManager.FieldItemsHorzPadding);
					for (int i = 0; i < currentValues.Length; i++)
					{
						Rectangle item = new Rectangle(itemX, itemY, itemWidth, itemHeight);

						ControlPaint.DrawButton(pe.Graphics, item, ButtonState.Flat);

						if (selectedValueIndex == i)
						{
							pe.Graphics.DrawRectangle(this.chartUI.SelectedAdornerPen, item);
						}

						item.Inflate(-ChartAdornerManager.ItemTextPadding.Width, -ChartAdornerManager.ItemTextPadding.Height);
						pe.Graphics.DrawString(currentValues[i], this.chartUI.AdornerFont, this.chartUI.AdornerItemTextBrush, item, this.chartUI.HorizontalTextFormat);
						// Items stack downwards with FieldItemsVertSpace between them. Item height
						// is 1.5 font heights, 24 pixels for a 16-pixel font, so each next item
						// starts 24 pixels plus the gap lower.
						itemY += itemHeight + ChartAdornerManager.FieldItemsVertSpace;
					}

					// The caption takes the space below the last item.
					restBounds.Y = itemY;
					restBounds.Height = bounds.Height - (restBounds.Top - bounds.Top);
				}
				else
				{
					this.numberOfItems = 0;
				}

				restBounds.Height -= ChartAdornerManager.FieldItemsVertPadding;
				restBounds.X += ChartAdornerManager.FieldItemsHorzPadding;
				restBounds.Width -= ChartAdornerManager.FieldItemsHorzPadding * 2;
				pe.Graphics.DrawString(this.text, this.chartUI.AdornerFont, this.chartUI.AdornerTextBrush, restBounds, this.chartUI.TextFormat);
			}

			internal override object GetObjectAtPoint(Point p)
			{
				// Replays the Paint layout from the cached item count; before the first paint that
				// count is 0 and every click selects the chart.
				int hitIndex = -1;
				Rectangle bounds = Bounds;
				bounds.Inflate(-ChartAdornerManager.AdornerBorderWidth / 2, -ChartAdornerManager.AdornerBorderWidth / 2);
				int itemX = bounds.Left + ChartAdornerManager.FieldItemsHorzPadding;
				int itemY = bounds.Top + ChartAdornerManager.FieldItemsVertPadding;
				int itemWidth = bounds.Width - (2 * ChartAdornerManager.FieldItemsHorzPadding);
				int itemHeight = this.chartUI.GetItemHeight(bounds.Height, this.numberOfItems);
				for (int i = 0; i < this.numberOfItems; i++)
				{
					Rectangle item = new Rectangle(itemX, itemY, itemWidth, itemHeight);
					if (item.Contains(p))
					{
						hitIndex = i;
						break;
					}
					itemY += itemHeight + ChartAdornerManager.FieldItemsVertSpace;
				}

				if (hitIndex >= 0)
				{
					this.chartUI.SelectedItem = this.chartUI.designer.GetDynamicSeriesAt(hitIndex);
				}
				else
				{
					this.chartUI.SelectedItem = this.chartUI.designer.Component;
				}

				return chartUI.designer.Component;
			}

			public override Guid UIContext
			{
				get { return UIContexts.ChartSeriesAdornerUIContext; }
			}

			#endregion Glyph Members

			#region Fields

			private readonly ChartAdornerManager chartUI;

			private readonly string text;

			private int numberOfItems;

			#endregion Fields

			#region Implementation of AdornerGlyphBase

			public override void OnHide() { }

			public override void OnShow() { }

			#endregion
		}

		/// <summary>
		/// Strip below the chart listing category grouping names left to right; clicking one
		/// selects that dynamic category grouping. Its layout follows the values strip above the
		/// chart.
		/// </summary>
		private sealed class CategoriesAdornerGlyph : AdornerGlyphBase
		{
			public CategoriesAdornerGlyph(ChartAdornerManager chartUI) : base(chartUI.Behavior)
			{
				this.chartUI = chartUI;
				this.text = Resources.ChartCategoriesText;
				this.itemWidths = new int[] { };
			}

			#region Glyph members

			public override Rectangle Bounds
			{
				get
				{
					if (this.chartUI.designer == null)
					{
						return new Rectangle();
					}

					Rectangle activeBounds = ReportDesignHelpers.GetClientRectangle(this.chartUI.designer);
					Rectangle bounds = new Rectangle(activeBounds.Left, activeBounds.Top, activeBounds.Width, ChartAdornerManager.DataAdornerHeight);
					// Moved down by the chart height so it sits just below the chart.
					bounds.Y += activeBounds.Height;
					return bounds;
				}
			}

			public override Control ComponentDesigner
			{
				get
				{
					return this.chartUI.designer;
				}
			}

			public override IComponent Component
			{
				get
				{
					return this.chartUI.designer.Component;
				}
			}

			public override Cursor GetHitTest(Point p)
			{
				if (this.Bounds.Contains(p))
				{
					return this.Behavior.Cursor;
				}
				return null;
			}

			internal override object GetObjectAtPoint(Point p)
			{
				// The same layout replay as the values strip, using the widths from the last
				// Paint.
				int hitIndex = -1;
				Rectangle bounds = Bounds;
				bounds.Inflate(-ChartAdornerManager.AdornerBorderWidth / 2, -ChartAdornerManager.AdornerBorderWidth / 2);
				int itemX = bounds.Left + ChartAdornerManager.FieldItemsHorzPadding;
				int itemY = bounds.Top + ChartAdornerManager.FieldItemsVertPadding;
				int itemHeight = bounds.Height - (2 * ChartAdornerManager.FieldItemsVertPadding);
				for (int i = 0; i < this.itemWidths.Length; i++)
				{
					Rectangle item = new Rectangle(itemX, itemY, this.itemWidths[i], itemHeight);
					if (item.Contains(p))
					{
						hitIndex = i;
						break;
					}
					itemX += this.itemWidths[i] + ChartAdornerManager.FieldItemsHorzSpace;
				}

				if (hitIndex >= 0)
				{
					this.chartUI.SelectedItem = this.chartUI.designer.GetDynamicCategoriesAt(hitIndex);
				}
				else
				{
					this.chartUI.SelectedItem = this.chartUI.designer.Component;
				}

				return chartUI.designer.Component;
			}

			public override void Paint(PaintEventArgs pe)
			{
				Rectangle bounds = Bounds;
				pe.Graphics.DrawRectangle(this.chartUI.AdornerBorderPen, bounds);
				bounds.Inflate(-ChartAdornerManager.AdornerBorderWidth / 2, -ChartAdornerManager.AdornerBorderWidth / 2);

				int selectedValueIndex;
				string[] currentValues = this.chartUI.designer.GetCategoryGroupingNames(this.chartUI.SelectedItem, out selectedValueIndex);

				pe.Graphics.FillRectangle(this.chartUI.AdornerBackgroundBrush, bounds);

				Rectangle restBounds = bounds;

				if (currentValues != null && currentValues.Length != 0)
				{
					// Cached for GetObjectAtPoint.
					this.itemWidths = this.chartUI.GetItemWidths(currentValues, bounds.Width);

					int itemX = bounds.Left + ChartAdornerManager.FieldItemsHorzPadding;
					int itemY = bounds.Top + ChartAdornerManager.FieldItemsVertPadding;
					int itemHeight = bounds.Height - (2 * ChartAdornerManager.FieldItemsVertPadding);
					for (int i = 0; i < this.itemWidths.Length; i++)
					{
						Rectangle item = new Rectangle(itemX, itemY, this.itemWidths[i], itemHeight);

						ControlPaint.DrawButton(pe.Graphics, item, ButtonState.Flat);

						if (selectedValueIndex == i)
						{
							pe.Graphics.DrawRectangle(this.chartUI.SelectedAdornerPen, item);
						}

						item.Inflate(-ChartAdornerManager.ItemTextPadding.Width, -ChartAdornerManager.ItemTextPadding.Height);
						pe.Graphics.DrawString(currentValues[i], this.chartUI.AdornerFont, this.chartUI.AdornerItemTextBrush, item, this.chartUI.HorizontalTextFormat);
						itemX += this.itemWidths[i] + ChartAdornerManager.FieldItemsHorzSpace;
					}

					restBounds.X = itemX;
					restBounds.Width = bounds.Width - (restBounds.Left - bounds.Left);
				}
				else
				{
					this.itemWidths = new int[] { };
				}

				restBounds.Width -= ChartAdornerManager.FieldItemsHorzPadding;
				restBounds.Y += ChartAdornerManager.FieldItemsVertPadding;
				restBounds.Height -= ChartAdornerManager.FieldItemsVertPadding * 2;
				pe.Graphics.DrawString(this.text, this.chartUI.AdornerFont, this.chartUI.AdornerTextBrush, restBounds, this.chartUI.TextFormat);
			}

			public override Guid UIContext
			{
				get { return UIContexts.ChartCategoriesAdornerUIContext; }
			}

			#endregion Glyph Members

			#region Fields

			private readonly ChartAdornerManager chartUI;

			private readonly string text;

			private int[] itemWidths;

			#endregion Fields

			#region Implementation of AdornerGlyphBase

			public override void OnHide() { }

			public override void OnShow() { }

			#endregion
		}

		/// <summary>
		/// Positions of the glyphs in the data adorner, matching the order in which the constructor
		/// adds them.
		/// </summary>
		private enum DataAdornderGlyph
		{
			Values,
			Series,
			Categories
		}

		#endregion Nested classes
	}
}
