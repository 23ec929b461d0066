/*
 * Provides the design-time surface of a map report item. While the item is in wizard mode, the
 * control glyph is a template selector that lists three map templates. A left click on one runs
 * the designer's template processing inside a ComponentUpdate (rolled back on failure) and
 * switches to a content glyph that asks the designer to render the map. Once the map is focused, a
 * click that is not on a size or move area inserts an adorner holding the view (zoom and pan) and
 * layers glyphs. That adorner is removed when the designer loses selection. The selector lays
 * itself out with a measure-then-arrange pass over elements placed in a grid of equally sized
 * cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

using Image = System.Drawing.Image;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using SizeF = System.Drawing.SizeF;
using Graphics = System.Drawing.Graphics;
using StringFormat = System.Drawing.StringFormat;
using Imaging = System.Drawing.Imaging;
using Drawing2D = System.Drawing.Drawing2D;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using Behavior = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior;

	internal sealed class MapUi
	{
		private readonly MapDesigner _designer;
		private readonly Adorner _adorner;
		private readonly MapBehavior _behavior;
		/// <summary>
		/// Created lazily by ControlGlyph once wizard mode is off, then reused.
		/// </summary>
		private MapContentGlyph _contentGlyph;
		private readonly MapViewGlyph _viewGlyph;
		private readonly MapLayersGlyph _layersGlyph;
		private CoreNotificationService _notificationService;
		private readonly PropertyItemProvider _properties;
		/// <summary>
		/// The component picked in the layers glyph; changes are reported through the setter.
		/// </summary>
		private IComponent _selectedItem;
		/// <summary>
		/// Created lazily by ControlGlyph while wizard mode is on.
		/// </summary>
		private MapTemplateSelectorGlyph _templateSelectorGlyph;

		public MapUi(MapDesigner designer)
		{
			// Both the designer and its ReportItem must be non-null; the property provider and all
			// glyphs depend on them.
			if (designer == null)
				throw new ArgumentNullException("designer");

			_designer = designer;

			if (designer.ReportItem == null)
				throw new InvalidOperationException();

			_properties = PropertyItemProvider.Create(designer.ReportItem);
			// The behavior must exist before ControlGlyph builds the content or selector glyph,
			// because both copy _behavior in their constructors.
			_behavior = new MapBehavior(this);
			_viewGlyph = new MapViewGlyph(this);
			_layersGlyph = new MapLayersGlyph(this);
			// The adorner is only built here; it is not shown until AddAdorner inserts it into the
			// behavior service.
			_adorner = new Adorner(_designer.BehaviorService);
			_adorner.Glyphs.Add(_viewGlyph);
			_adorner.Glyphs.Add(_layersGlyph);
			AttachEvents();
		}

		/// <summary>
		/// In wizard mode, the first call creates the selector glyph, registers it with the default
		/// adorner and returns null; later calls return that glyph. Outside wizard mode, the
		/// content glyph is created and registered once, then returned each time. Reading this
		/// property can therefore register a glyph as a side effect.
		/// </summary>
		public Glyph ControlGlyph
		{
			get
			{
				if (ShowTemplateSelector)
				{
					if (_templateSelectorGlyph == null)
					{
						_templateSelectorGlyph = new MapTemplateSelectorGlyph(this);
						_designer.BehaviorService.AddToDefaultAdorner(_templateSelectorGlyph);
						return null;
					}
					return _templateSelectorGlyph;
				}
				if (_contentGlyph == null)
				{
					_contentGlyph = new MapContentGlyph(this);
					_designer.BehaviorService.AddToDefaultAdorner(_contentGlyph);
				}
				return _contentGlyph;
			}
		}

		/// <summary>
		/// Wizard state lives on the report item, so it persists with the item rather than with
		/// this object.
		/// </summary>
		private bool ShowTemplateSelector
		{
			get { return _designer.ReportItem.InWizardMode; }
			set { _designer.ReportItem.InWizardMode = value; }
		}

		internal Adorner Adorner
		{
			get { return _adorner; }
		}

		internal void InvalidateViewAdorner()
		{
			_viewGlyph.Invalidate();
		}

		internal void InvalidateLayersAdorner()
		{
			var bounds = _layersGlyph.Bounds;
			// Inflating by the selection frame size also repaints the frame drawn around selected
			// layer items, not just the glyph body.
			bounds.Inflate(ControlBodyGlyph.SelectionFrameSize);
			_designer.BehaviorService.Invalidate(new Region(bounds));
		}

		internal MapDesigner Designer
		{
			get { return _designer; }
		}

		public IComponent SelectedItem
		{
			get { return _selectedItem; }
			// Only a real change notifies the designer-action selection and repaints the layers
			// glyph, so assigning the same component does nothing.
			set
			{
				if (_selectedItem != value)
				{
					_selectedItem = value;
					_designer.NotificationService.OnDesignerActionSelectionChanged(_designer, _selectedItem);
					InvalidateLayersAdorner();
				}
			}
		}
		
		private void AttachEvents()
		{
			// Selection tracking is optional: if the site provides no CoreNotificationService, the
			// adorner is never removed by selection changes.
			if (NotificationService != null)
			{
				NotificationService.SelectionChanged += SelectionChangedCallback;
			}

			// Zoom and pan requests from the view glyph are forwarded to the designer's viewport.
			_viewGlyph.CenterMoved += ViewGlyphOnCenterMoved;
			_viewGlyph.ZoomChanged += ViewGlyphOnZoomChanged;
		}

		private void ViewGlyphOnZoomChanged(double value)
		{
			_designer.ChangeViewportZoom(value);
		}

		void ViewGlyphOnCenterMoved(MapDesigner.MoveDirection direction)
		{
			_designer.ChangeViewportCenter(direction);
		}

		private void AddAdorner()
		{
			if (!_designer.BehaviorService.Adorners.Contains(_adorner))
			{
				// The adorner is inserted at the front of the Adorners collection, and the report
				// item is announced as the designer-action selection. The Contains check keeps
				// repeated clicks from inserting it twice.
				_designer.BehaviorService.Adorners.Insert(0, _adorner);
				_designer.NotificationService.OnDesignerActionSelectionChanged(_designer, _designer.ReportItem);
				InvalidateMap();
			}
		}
		private void RemoveAdorner()
		{
			if (_designer.BehaviorService.Adorners.Contains(_adorner))
			{
				_designer.BehaviorService.Adorners.Remove(_adorner);
				InvalidateMap();
			}
		}
		internal Boolean AdornerVisible
		{
			get { return _designer.BehaviorService.Adorners.Contains(_adorner); }
		}

		private void InvalidateMap()
		{
			_designer.BehaviorService.Invalidate();
		}

		/// <summary>
		/// Dropping the adorner when selection moves elsewhere means it reappears only after a
		/// later mouse down on the focused map.
		/// </summary>
		private void SelectionChangedCallback(object sender, EventArgs e)
		{
			if (!_designer.IsSelected()) RemoveAdorner();
		}

		private CoreNotificationService NotificationService
		{
			// The service is looked up on the component's site and cached. A null result is not
			// cached, so the lookup repeats on each access until it succeeds.
			get { return _notificationService ?? (_notificationService = _designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService); }
		}

		#region MapContentGlyph

		private class MapContentGlyph : ControlBodyGlyph, IImageGlyph
		{

			private readonly MapUi _mapUi;
			private readonly MapBehavior _behavior;

			public MapContentGlyph(MapUi mapUi) : base(mapUi._designer.BehaviorService, mapUi._designer)
			{
				_mapUi = mapUi;
				_behavior = mapUi._behavior;
			}

			public override Behavior Behavior
			{
				get { return _behavior; }
			}

			public override void Paint(PaintEventArgs e)
			{
				Paint(e, null);
			}

			/// <summary>
			/// Unless only the selection must be painted, the graphics state is saved, the optional
			/// color matrix is applied to bitmaps only, and the designer renders the map into
			/// Bounds at the current scaling factor. The state is restored afterwards so changes
			/// Render makes do not leak. Selection and borders are always drawn last, on top of the
			/// map.
			/// </summary>
			public void Paint(PaintEventArgs e, Imaging.ColorMatrix colorMatrix)
			{
                if (!PaintSelectionOnly(e))
			    {
			        var oldState = e.Graphics.Save();
			        try
			        {
			            var graphics = e.Graphics;
			            var rectangle = Bounds;
			            var scale = _mapUi._designer.ConversionService.ScalingFactor;
			            var imageAttributes = new Imaging.ImageAttributes();
			            if (colorMatrix != null)
			            {
			                imageAttributes.SetColorMatrix(colorMatrix, Imaging.ColorMatrixFlag.Default,
			                    Imaging.ColorAdjustType.Bitmap);
			            }

			            _mapUi._designer.Render(graphics, rectangle, scale, BackgroundBrush, imageAttributes);
			        }
			        finally
			        {
			            e.Graphics.Restore(oldState);
			        }
			    }

			    RenderSelectionAndBorders(e, colorMatrix);
			}
		}

        #endregion

        #region MapBehavior

		private sealed class MapBehavior : NonSurfaceDropBehavior
		{
			private readonly MapUi _mapUi;
			/// <summary>
			/// Snapshot of the base value taken at each mouse down; the getter returns this
			/// snapshot, not the live base value.
			/// </summary>
			private bool _disableAllCommands;

			public MapBehavior(MapUi mapUi)
			{
				_mapUi = mapUi;
			}

			public override bool DisableAllCommands
			{
				get { return _disableAllCommands; }
			}

			/// <summary>
			/// In wizard mode, g is the selector glyph. A miss or a non-left click falls through to
			/// the base behavior. A left click on a template removes the selector, applies the
			/// template and returns true. Otherwise, a click on an unfocused map only focuses it. A
			/// click on the focused map shows the adorner if it is not already shown.
			/// </summary>
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
			{
				_disableAllCommands = base.DisableAllCommands;

				if (_mapUi.ShowTemplateSelector)
				{
					var selectedtemplatedInfo = ((MapTemplateSelectorGlyph)g).GetMapTemplateAtPoint(mouseLoc);
					if (selectedtemplatedInfo == null || button != MouseButtons.Left)
					{
						return base.OnMouseDown(g, button, mouseLoc);
					}

					using (var update = new ComponentUpdate(_mapUi._designer.ReportItem))
					{
						// This clears wizard mode first, so the ControlGlyph read below yields the
						// content glyph.
						_mapUi.RemoveTemplateSelectorGlyph(g);

						if (!_mapUi._designer.ProcessTemplate(selectedtemplatedInfo.TemplateType))
						{
							// A failed template run undoes all changes made inside this update,
							// including the wizard-mode flag.
							update.Rollback();
						}

						// Read only for its side effect: it creates and registers the content
						// glyph now that wizard mode is off.
						var _ = _mapUi.ControlGlyph;
					}

					return true;
				}

				if (!(g.ComponentDesigner is MapDesigner))
				{
					return base.OnMouseDown(g, button, mouseLoc);
				}

				if (g.ComponentDesigner.Focused == false)
				{
					g.ComponentDesigner.Focus();
					return base.OnMouseDown(g, button, mouseLoc);
				}

				var hitTest = g.GetHitTest(mouseLoc);
				// A zero result under this mask means the point is not a size or move area. Only
				// then does the click open the view and layers adorner.
				if ((g.Behavior.GetSizeMoveCapabilities(g, mouseLoc, hitTest) &
						(SizeMoveCapabilities.CanSizeVertically | SizeMoveCapabilities.CanSizeHorizontally | SizeMoveCapabilities.CanMoveHorizontally | SizeMoveCapabilities.CanMoveVertically)) == 0 &&
					!_mapUi.AdornerVisible)
				{
					_mapUi.AddAdorner();
				}

				return true;
			}

			public override bool CanMoveGlyph(Glyph glyph)
			{
				// Only the control glyph can be dragged, and only while the adorner is hidden, so
				// clicks inside the zoom and layers UI never move the item.
				return base.CanMoveGlyph(glyph) && glyph == _mapUi.ControlGlyph && !_mapUi._designer.BehaviorService.Adorners.Contains(_mapUi._adorner);
			}
		}
		#endregion

		#region MapTemplateSelector

		/// <summary>
		/// Holds the title and the three template entries. Layout centers them in the glyph bounds;
		/// Paint draws the background, borders, title and items.
		/// </summary>
		private sealed class MapTemplateSelector
		{
			private const float SpaceBetweenTitleAndList = 10f;
			private readonly MapUi _mapUi;
			private readonly ListContainer _templatesList;
			private readonly string _title;
			private readonly List<MapTemplateInfo> _mapTemplateInfos;
			private RectangleF _titleArea;
			/// <summary>
			/// Fonts are static and created on first use. Sizes are parsed with the invariant
			/// culture so the resource string's decimal point parses under any current culture.
			/// </summary>
			private static Font _titleFont;
			private bool _hasItemsToRender;

			public static readonly Brush ForeColorBrush;

			private static Font TitleFont
			{
				get { return _titleFont ?? (_titleFont = new Font(MapUI.TitleFont, Single.Parse(MapUI.TitleFontSize, CultureInfo.InvariantCulture), FontStyle.Bold)); }
			}

			private static Brush CreateBackgroundBrush(Rectangle backgroundRectangle)
			{
				// The two colors passed here are replaced by the three-stop ColorBlend below,
				// which runs top to bottom at positions 0, 0.5 and 1.
				var gradientBrush = new Drawing2D.LinearGradientBrush(backgroundRectangle,
					Color.FromArgb(0xa0, 0xc9, 0xda),
					Color.FromArgb(0xa0, 0xc9, 0xda),
					Drawing2D.LinearGradientMode.Vertical);
				var colorBlend = new Drawing2D.ColorBlend();
				colorBlend.Positions = new[] { 0.0f, 0.5f, 1.0f };
				colorBlend.Colors = new[] 
					{ 
						Color.FromArgb(0xb0, 0xd4, 0xe3), 
						Color.FromArgb(0xa1, 0xca, 0xdb), 
						Color.FromArgb(0x88, 0xba, 0xcf) 
					};
				gradientBrush.InterpolationColors = colorBlend;
				return gradientBrush;
			}

			static MapTemplateSelector()
			{
				ForeColorBrush = new SolidBrush(Color.FromArgb(105, 105, 105));
				// The static constructor runs before the instance constructor reads MapWizard
				// titles and images.
				EmbeddedResourceManager.InjectTo(typeof(MapWizard));
			}

			public MapTemplateSelector(MapUi mapUi)
			{
				_mapUi = mapUi;
				_title = MapWizard.MapTemplateSelectorTitle;
				_templatesList = new ListContainer();
				_mapTemplateInfos = new List<MapTemplateInfo>
				{
					new MapTemplateInfo(MapWizard.MapTemplateTitleEmpty, ImageHelper2.MakeTransparentCopy(MapWizard.EmptyMap), MapTemplateType.Empty),
					new MapTemplateInfo(MapWizard.MapTemplateTitleEmbeddedMap, ImageHelper2.MakeTransparentCopy(MapWizard.USAMap), MapTemplateType.Embedded),
					new MapTemplateInfo(MapWizard.MapTemplateTitleEsriFile, ImageHelper2.MakeTransparentCopy(MapWizard.ESRIFile), MapTemplateType.EsriFile)
				};
				_templatesList.Items.AddRange(_mapTemplateInfos);
			}

			/// <summary>
			/// Worked example: bounds 400x300 at the origin, title 200x30 (40 with spacing), list
			/// 300x120. The final block is 300x160. The title is placed at (100,70), centered on
			/// its own width in both branches. The list is placed at (50,110). If the list measures
			/// empty, nothing is arranged and items are neither painted nor hit-tested.
			/// </summary>
			public void Layout(RectangleF bounds)
			{
				using( var graphics = _mapUi._designer.CreateGraphics())
				{
					var titleSize = graphics.MeasureString(_title, TitleFont, bounds.Size);
					titleSize.Height += SpaceBetweenTitleAndList;
					var listsize = _templatesList.Measure(graphics, new SizeF(bounds.Width, (bounds.Height - titleSize.Height)));
					_hasItemsToRender = !listsize.IsEmpty;

					if (listsize.IsEmpty)
						return;
					
					var finalSize = new SizeF(Math.Max(titleSize.Width, listsize.Width), titleSize.Height + listsize.Height);

					_titleArea = titleSize.Width > listsize.Width ? 
						new RectangleF(bounds.Left + ((bounds.Width - finalSize.Width)/2), bounds.Top + ((bounds.Height - finalSize.Height)/2), titleSize.Width, titleSize.Height) : 
						new RectangleF(bounds.Left + ((bounds.Width - titleSize.Width)/2), bounds.Top + ((bounds.Height - finalSize.Height)/2), titleSize.Width, titleSize.Height);

					var listArea = new RectangleF( bounds.Left + ((bounds.Width - finalSize.Width) / 2), bounds.Top + ((bounds.Height - finalSize.Height) / 2) + titleSize.Height, listsize.Width, listsize.Height);

					_templatesList.Arrange(listArea, graphics);
				}

			}

			public MapTemplateInfo HitTest(PointF location)
			{
				// Returns the first template whose image or title area contains the point, or null
				// when layout found no room for the list.
				return _hasItemsToRender ? _mapTemplateInfos.FirstOrDefault(by => by.HitTest(location)) : null;
			}

			public void Paint(PaintEventArgs e)
			{
                // The clip rectangle is treated as the whole drawing area; the glyph passes its
                // Bounds as the clip.
                var clientRectangle = e.ClipRectangle;
                using (var backgroundBrush = CreateBackgroundBrush(clientRectangle))
				{
                    e.Graphics.FillRectangle(backgroundBrush, clientRectangle);
				}

				ReportDesignHelpers.RenderBorders(e.Graphics, _mapUi._designer);

				if (!_hasItemsToRender)
					return;

                using (var format = new StringFormat(StringFormat.GenericDefault))
				{
					format.Alignment = StringAlignment.Center;
                    e.Graphics.DrawString(_title, TitleFont, ForeColorBrush, _titleArea, format);
				}

				foreach (var templateInfo in _mapTemplateInfos)
				{
					templateInfo.Paint(e.Graphics);
				}
			}
		}

		/// <summary>
		/// Carries the template type in Tag; TemplateType casts it back.
		/// </summary>
		internal sealed class MapTemplateInfo : ImageLabelElement
		{
			public MapTemplateInfo(string title, Image image, MapTemplateType tag) : base(title, image, tag)
			{
			}

			public MapTemplateType TemplateType
			{
				get { return (MapTemplateType)Tag; }
			}
		}

		internal sealed class MapTemplateSelectorGlyph : ControlBodyGlyph
		{
			private readonly MapTemplateSelector _mapTemplateSelector;
			private readonly Behavior _behavior;

			public override Behavior Behavior
			{
				get { return _behavior; }
			}

			public MapTemplateSelectorGlyph(MapUi mapUi) : base(mapUi._designer.BehaviorService, mapUi._designer)
			{
				_mapTemplateSelector = new MapTemplateSelector(mapUi);
				_behavior = mapUi._behavior;
			}

			/// <summary>
			/// Layout creates a Graphics object and measures strings, so it reruns only when Bounds
			/// differ from the last laid-out bounds.
			/// </summary>
			RectangleF _lastBoundsLayout;

			internal override bool CanBeTransparent
			{
				get { return false; }
			}

			public override void Paint(PaintEventArgs e)
			{
				base.Paint(e);
                if (PaintSelectionOnly(e))
					return;

				if (_lastBoundsLayout != Bounds)
				{
					_mapTemplateSelector.Layout(Bounds);
					_lastBoundsLayout = Bounds;
				}

				// The selector is not painted at zero width or height.
				if (Bounds.Width > 0 && Bounds.Height > 0)
				{
					_mapTemplateSelector.Paint(new PaintEventArgs(e.Graphics, Bounds));
				}
			}

			internal MapTemplateInfo GetMapTemplateAtPoint(Point mouseLoc)
			{
				if (Bounds.Contains(mouseLoc))
				{
					var mapInfo = _mapTemplateSelector.HitTest(mouseLoc);
					if (mapInfo != null)
					{
						return mapInfo;
					}
				}

				return null;
			}

			public override Cursor GetHitTest(Point p)
			{
				// Shows a hand cursor over a template entry; elsewhere the base cursor is used.
				return GetMapTemplateAtPoint(p) == null ? base.GetHitTest(p) : Cursors.Hand;
			}
		}
		#endregion

		/// <summary>
		/// Clears wizard mode, then removes the glyph from the first adorner that contains it and
		/// stops searching.
		/// </summary>
		private void RemoveTemplateSelectorGlyph(Glyph glyph)
		{
			ShowTemplateSelector = false;
			foreach (Adorner adorner in _designer.BehaviorService.Adorners)
			{
				if (adorner.Glyphs.Contains(glyph))
				{
					adorner.Glyphs.Remove(glyph);
					return;
				}
			}
		}

		#region ListContainer

		/// <summary>
		/// Lays out child elements in a grid of equally sized cells.
		/// </summary>
		private sealed class ListContainer : IElement
		{
			public List<IElement> Items { get; private set; }

			public ListContainer()
			{
				Items = new List<IElement>();
			}

			public void Arrange(RectangleF c, Graphics graphics)
			{
				// Every cell takes the largest measured width and height. Items must be non-empty,
				// because Max throws on an empty sequence.
				var measures = Items.Select(by => by.Measure(graphics, c.Size)).ToArray();
				var maxSize = new SizeF(measures.Max(cs => cs.Width), measures.Max(cx => cx.Height));

				var gridSize = CalculateGridSize(maxSize, c.Size, Items.Count);
				var rows = gridSize.Height;
				var columns = gridSize.Width;

				// Placement is column-major: each column's rows are filled before moving to the
				// next column.
				for (int itemIndex = 0, columnIndex = 0; columnIndex < columns && itemIndex < Items.Count; columnIndex++)
				{
					for (int rowindex = 0; rowindex < rows && itemIndex < Items.Count; rowindex++, itemIndex++)
					{
						var control = new RectangleF(c.X + (columnIndex * maxSize.Width), c.Y + (rowindex * maxSize.Height), maxSize.Width, maxSize.Height);
						Items[itemIndex].Arrange(control, graphics);
					}
				}
			}

			public SizeF Measure(Graphics graphics, SizeF availableSize)
			{
				var measures = Items.Select(by => by.Measure(graphics, availableSize)).ToArray();
				var maxSize = new SizeF(measures.Max(cs => cs.Width), measures.Max(cs => cs.Height));
				var gridSize = CalculateGridSize(maxSize, availableSize, Items.Count);
				// A zero row or column count means not even one cell fits, and the empty size
				// tells Layout to skip the list.
				if (gridSize.Height == 0 || gridSize.Width == 0)
				{
					return SizeF.Empty;
				}

				return new SizeF(gridSize.Width * maxSize.Width, gridSize.Height * maxSize.Height);
			}

			/// <summary>
			/// With 3 items, cell 200x60 and 500x150 available: rows = min(3, floor(150/60)=2) = 2,
			/// and columns = min(floor(500/200)=2, ceil(180/150)=2) = 2. The grid is 2x2, measuring
			/// 400x120. Items 0 and 1 fill column 0, and item 2 goes in column 1.
			/// </summary>
			private static Size CalculateGridSize(SizeF maxSize, SizeF availableSize, int count)
			{
				var dimentionOfSquareBiggerThenCount = (int)Math.Ceiling(((maxSize.Height * count) / availableSize.Height));

				var columns = Math.Min((int)(availableSize.Width / maxSize.Width), dimentionOfSquareBiggerThenCount);
				var rows = Math.Min(count, (int)(availableSize.Height / maxSize.Height));

				return new Size(columns, rows);
			}
		}

		#endregion

		internal enum MapTemplateType
		{
			Empty = 0,
			Embedded = 1,
			EsriFile = 2
		}

		/// <summary>
		/// Elements are measured against an available size first, then arranged into a concrete
		/// rectangle.
		/// </summary>
		internal interface IElement
		{
			void Arrange(RectangleF bounds, Graphics graphics);
			SizeF Measure(Graphics graphics, SizeF availableSize);
		}

		/// <summary>
		/// Draws an image with a title to its right and hit-tests both areas.
		/// </summary>
		internal class ImageLabelElement : IElement
		{
			private const float RightAndLeftImageMargin = 10f;
			private const float TopAndBottomMargin = 5f;
			private const float SpaceBetweenImageAndText = 5f;
			private static Font _mapTemplateFont;
			private readonly string _title;
			private readonly Image _image;
			private RectangleF _titleArea;
			private RectangleF _imageArea;

			private static Font MapTemplateFont
			{
				get { return _mapTemplateFont ?? (_mapTemplateFont = new Font(MapUI.TemplateFont, Single.Parse(MapUI.TemplateFontSize, CultureInfo.InvariantCulture))); }
			}

			public object Tag { get; private set; }

			public ImageLabelElement(string title, Image image, object tag)
			{
				_image = image;
				_title = title;
				Tag = tag;
			}

			public void Arrange(RectangleF bounds, Graphics graphics)
			{
				
				// The image is vertically centered, shifted down by the 5 top margin, with its top
				// truncated to an integer. Example: bounds Y 110, height 60, image height 50 gives
				// 110+5+5 = 120.
				_imageArea = new RectangleF(new PointF(bounds.X + RightAndLeftImageMargin, (int)(bounds.Y + TopAndBottomMargin + ((bounds.Height - _image.Height)/2))), _image.Size);
				// The text box starts 5 past the image's right edge and extends to the bounds'
				// right edge.
				var textBounds = new Rectangle((int)(_imageArea.Right + SpaceBetweenImageAndText), (int)bounds.Y, (int)(bounds.Right - _imageArea.Right - SpaceBetweenImageAndText), (int)bounds.Height);
				var textSize = graphics.MeasureString(_title, MapTemplateFont, textBounds.Size);

				// The title starts at the text box's vertical midpoint, and its size is clipped to
				// the text box.
				_titleArea = new RectangleF(textBounds.Left, textBounds.Top + (textBounds.Height / 2),
					Math.Min(textBounds.Width, textSize.Width),
					Math.Min(textBounds.Height, textSize.Height));
			}

			public SizeF Measure(Graphics graphics, SizeF availableSize)
			{
				var title = graphics.MeasureString(_title, MapTemplateFont, availableSize);
				// Example: image 48x48 with title width 80 gives width 72+80+20+5 = 177 and height
				// 48+10 = 58.
				return new SizeF(_image.Width * 1.5f + title.Width + RightAndLeftImageMargin * 2 + SpaceBetweenImageAndText, _image.Height + RightAndLeftImageMargin);
			}

			public void Paint(Graphics graphics)
			{
				graphics.DrawImage(_image, _imageArea);
				using (var format = new StringFormat(StringFormat.GenericDefault))
				{
					format.Alignment = StringAlignment.Near;
					graphics.DrawString(_title, MapTemplateFont, MapTemplateSelector.ForeColorBrush, _titleArea, format);
				}
			}

			/// <summary>
			/// Uses the areas set by the last Arrange; before any Arrange both are empty
			/// rectangles.
			/// </summary>
			public bool HitTest(PointF location)
			{
				return _imageArea.Contains(location) || _titleArea.Contains(location);
			}
		}

	}
}
