/*
 * Shows page thumbnails in a ThumbnailViewer bound to a ThumbnailsViewModel, drawing each page
 * into a bitmap only when the viewer asks for it. The viewer's PageGetter reads from an image
 * cache. The cache's fetch handler renders pages through GetPage, and its purge handler disposes
 * the evicted bitmaps. Changes to zoom or maximum page size recompute the thumbnail size and empty
 * the cache when that size differs. Paper color changes and page collection resets also empty it.
 * Selection flows both ways between the viewer's selected index and the model's current page
 * index.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class ThumbnailsView : UserControl, IColorableControl
	{
		/// <summary>
		/// Placeholder smaller than the 16-pixel floor in UpdateThumbSize, so resetting
		/// _lastThumbSize to it makes the next size comparison fail and the size is reapplied.
		/// </summary>
		private static readonly Size InitSize = new Size(5, 5);
		private const int Megapixel = 1024 * 1024;
		/// <summary>
		/// Capacity handed to ImageCache: 2 * 1024 * 1024 = 2,097,152.
		/// </summary>
		private const int ImageCacheCapacity = 2 * Megapixel;
		private Size _lastThumbSize = InitSize;
		private ThumbnailsViewModel _model;
		private readonly ImageCache _cache;
		private System.ComponentModel.IContainer components;
		private ThumbnailViewer thumbnailViewer1;

		public ThumbnailsView(ThumbnailsViewModel model)
		{
			InitializeComponent();
			LocalizeComponent();

			BindToModel(model);

			_cache = new ImageCache(ImageCacheCapacity);
			// Cache keys are page indexes; a missing key is rendered on demand, and each evicted
			// bitmap is disposed by the purge handler.
			_cache.FetchItem += (sender, args) => args.Value = GetPage(args.Key);
			_cache.PurgeItem += (sender, args) => args.Node.Value.Dispose();
			thumbnailViewer1.PageGetter = _cache.GetValue;
		}

		private void LocalizeComponent()
		{
			thumbnailViewer1.Text = Globalization.strings.ThumbnailsView_thumbnailViewer1Text;
		}

		public System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement> GetElements()
		{
			return thumbnailViewer1.GetComponentElements();
		}

		public System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl> GetChildControls()
		{
			return System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl>();
		}

		public System.Action<GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// Renders one page at the model's zoom into a new bitmap whose pixel size comes from the
		/// view size times zoom, scaled by screen resolution and rounded.
		/// </summary>
		private Image GetPage(int pageIndex)
		{
			ThumbnailItemViewModel thumbnailModel = _model.Pages[pageIndex];

			var scale = (float)_model.ZoomValue;
			var resolution = GraphicsPageView.ScreenResolution;
			var size = (thumbnailModel.View.Size * scale).Scale(resolution.X, resolution.Y).ToSystemRound();

			try
			{
				// Each dimension is clamped to at least 1, because a Bitmap cannot have a zero
				// width or height.
				var image = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));

				var view = (GraphicsPageView) thumbnailModel.View;
				using (var graphics = Graphics.FromImage(image))
				{
					using (var bgBrush = new SolidBrush(_model.GetSectionPaperColor(pageIndex)))
					{
						// The paper background is filled before the transform is set, so it covers
						// the whole bitmap in plain pixels.
						graphics.FillRectangle(bgBrush, 0, 0, size.Width, size.Height);
					}

					// The transform carries only the zoom factor, so Render draws at page scale
					// and the output shrinks uniformly into the bitmap.
					graphics.Transform = new Matrix(scale, 0, 0, scale, 0, 0);

					view.Render(graphics);
				}

				return image;
			}
			// Any exceptions in thumbnail rendering should not break the main report viewer.
			catch (Exception)
			{
				return null;
			}
		}

		private void BindToModel(ThumbnailsViewModel model)
		{
			_model = model;

			// view control binding to model
			model.Bind(m => m.CurrentPageIndex, thumbnailViewer1, (viewer, i) => viewer.SelectedIndex = i);

			thumbnailViewer1.SelectedPageChanged += (sender, args) =>
				{
					model.CurrentPageIndex = args.PageIndex;
				};

			// Captured by the Pages listener so the handler can be detached from the old
			// collection before it is attached to a replacement one.
			ObservableCollection<ThumbnailItemViewModel> boundPagesCollection = null;

			// model's properties changes view state
			model.Listen(m => m.ZoomValue, UpdateThumbSize);
			model.Listen(m => m.MaxPageSize, UpdateThumbSize);
			model.Listen(m => m.PaperColor, RefreshCachedData);

			model.Listen(m => m.Pages, () =>
				{
					// The reset runs first, so the page count and cache match the newly assigned
					// collection before subscriptions move.
					PagesOnCollectionChanged(model, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

					if (boundPagesCollection != null)
					{
						boundPagesCollection.CollectionChanged -= PagesOnCollectionChanged;
					}

					boundPagesCollection = model.Pages;

					if (boundPagesCollection != null)
					{
						boundPagesCollection.CollectionChanged += PagesOnCollectionChanged;
					}
				});

			// Seeds the model with the control's current menu; later model changes flow back
			// through the Bind below.
			model.ContextMenu = ContextMenuStrip;
			model.Bind(m => m.ContextMenu, this, (c, menu) => c.ContextMenuStrip = menu as ContextMenuStrip);
			model.Bind(m => m.Text, this, (c, text) => c.Text = text);
		}

		private void RefreshCachedData()
		{
			// Purging disposes every cached bitmap, and the invalidate makes the viewer fetch
			// fresh ones on repaint.
			_cache.PurgeAll();
			thumbnailViewer1.Invalidate();
		}

		private void UpdateThumbSize()
		{
			var resolution = GraphicsPageView.ScreenResolution;
			var size = _model.MaxPageSize.Scale(resolution.X, resolution.Y) * _model.ZoomValue;
			// Each dimension is floored at 16, e.g. a computed 10 x 40 becomes 16 x 40.
			size = new Size(Math.Max(16, size.Width), Math.Max(16, size.Height));

			// no need to update view
			if (_lastThumbSize == size)
			{
				return;
			}

			// The cache is emptied before the new size is stored and pushed, so no bitmap drawn at
			// the old size is reused.
			RefreshCachedData();

			_lastThumbSize = size;

			thumbnailViewer1.ThumbSize = _lastThumbSize.ToSystemRound();
		}

		private void PagesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			thumbnailViewer1.PageCount = _model.Pages.Count;

			// Only a Reset drops cached bitmaps and forces the size to be resent; other actions
			// only update the count and size.
			if (args.Action == NotifyCollectionChangedAction.Reset)
			{
				RefreshCachedData();
				_lastThumbSize = InitSize; // Force updating
			}

			UpdateThumbSize();
			thumbnailViewer1.Invalidate();
		}
		
		public void SetMode(UITheme mode)
		{
			// Under the Modern theme the selected thumbnail uses the theme's main color, otherwise
			// the system highlight color.
			if (mode == UITheme.Modern)
			{
				thumbnailViewer1.SelectedBackColor = ModernColors.Main;
			}
			else
			{
				thumbnailViewer1.SelectedBackColor = SystemColors.Highlight;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			// The cache is purged whether or not disposing is true, which disposes the bitmaps it
			// still holds.
			_cache.PurgeAll();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailsView));
			thumbnailViewer1 = new ThumbnailViewer();
			SuspendLayout();
			// 
			// thumbnailViewer1
			// 
			resources.ApplyResources(thumbnailViewer1, "thumbnailViewer1");
			thumbnailViewer1.Name = "thumbnailViewer1";
			thumbnailViewer1.PageCount = 0;
			thumbnailViewer1.PageGetter = null;
			thumbnailViewer1.SelectedIndex = -1;
			thumbnailViewer1.ThumbSize = new System.Drawing.Size(32, 48);
			// 
			// ThumbnailsView
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(thumbnailViewer1);
			Name = "ThumbnailsView";
			ResumeLayout(false);
		}
	}
}
