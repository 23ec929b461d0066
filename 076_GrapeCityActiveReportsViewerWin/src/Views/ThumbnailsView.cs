/*
 * Shows a strip of page thumbnails for a ThumbnailsViewModel and keeps it in step with the model.
 * The inner ThumbnailViewer gets page images through an ImageCache. On a miss the cache calls
 * GetPage, which renders the page at the model's zoom into a new bitmap, and evicted bitmaps are
 * disposed. Changes to zoom, maximum page size, paper color or the page list purge the cache and
 * repaint the viewer. The selected index and the model's current page index are pushed both ways.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GcSize = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	// The viewer's own conversions (Viewer.Common.Internal's GraphicsConversionExtensions repeats them in this one assembly).
	using static GrapeCity.ActiveReports.Viewer.Win.Internal.GdiConversionExtensions;
    internal sealed class ThumbnailsView : UserControl, IColorableControl
    {
        private const int Megapixel = 1048576;
        private const int ImageCacheCapacity = 2 * Megapixel;
        private ThumbnailsViewModel _model;
        private readonly ImageCache _cache;
        private static readonly GcSize InitSize = new GcSize(5, 5);
        /// <summary>
        /// Starts at 5x5, below the 16x16 floor that UpdateThumbSize enforces, so the first
        /// computed size always differs from it and gets applied.
        /// </summary>
        private GcSize _lastThumbSize = InitSize;
        private IContainer components;
        private ThumbnailViewer thumbnailViewer1;

        public ThumbnailsView(ThumbnailsViewModel model)
        {
            InitializeComponent();
            LocalizeComponent();

            BindToModel(model);
            
            _cache = new ImageCache(ImageCacheCapacity);
            
            // Fills a cache miss by rendering the page whose index is the key; the value is null
            // when rendering fails.
            _cache.FetchItem += (sender, args) =>
            {
                args.Value = GetPage(args.Key);
            };
            // Evicted bitmaps are disposed here, so an image handed out by the cache must not be
            // used after it leaves the cache.
            _cache.PurgeItem += (sender, args) =>
            {
                args.Node.Value.Dispose();
            };
            
            // Page images reach the viewer through the cache, which renders a page only on a miss.
            thumbnailViewer1.PageGetter = _cache.GetValue;
        }

        private void LocalizeComponent()
        {
            this.thumbnailViewer1.Text = GrapeCity.ActiveReports.Viewer.Win.Globalization.ViewerStrings.ThumbnailsView_thumbnailViewer1Text;
        }

        public IEnumerable<ColorableElement> GetElements() => thumbnailViewer1.GetComponentElements();
        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// The page view's size times the zoom is scaled by the screen resolution and rounded to
        /// give the bitmap size. The bitmap is filled with the section's paper color, and then the
        /// page view draws itself on it. Any exception along the way returns null instead of an
        /// image.
        /// </summary>
        private Image GetPage(int pageIndex)
        {
            var pageItem = _model.Pages[pageIndex];

            var screenRes = GraphicsPageView.ScreenResolution;
            
            float ratio = (float)_model.ZoomValue;

            var size = pageItem.View.Size * (double)ratio;
            size = size.Scale(screenRes.X, screenRes.Y);

            var drawSize = size.ToSystemRound();

            try
            {
                // A rounded size of 0 in either dimension still gets a bitmap, for example 0x3
                // becomes 1x3, because Bitmap rejects zero sizes.
                var img = new Bitmap(Math.Max(drawSize.Width, 1), Math.Max(drawSize.Height, 1));

                using (var graphics = Graphics.FromImage(img))
                {
                    using (var brush = new SolidBrush(_model.GetSectionPaperColor(pageIndex)))
                    {
                        graphics.FillRectangle(brush, 0, 0, drawSize.Width, drawSize.Height);
                    }
                    
                    // The transform holds the zoom alone; the screen resolution enters only
                    // through the bitmap size above.
                    graphics.Transform = new Matrix(ratio, 0, 0, ratio, 0, 0);

                    ((IGraphicsRenderer)pageItem.View).Render(graphics);
                }

                return img;
            }
            catch (Exception)
            {
            }

            return null;
        }

        private void BindToModel(ThumbnailsViewModel model)
        {
            _model = model;

            model.Bind(m => m.CurrentPageIndex, thumbnailViewer1,
                (viewer, i) => viewer.SelectedIndex = i);
            thumbnailViewer1.SelectedPageChanged +=
                (sender, args) => model.CurrentPageIndex = args.PageIndex;

            // Remembers which Pages collection is subscribed, so the handler can be moved when the
            // model swaps in a new collection.
            ObservableCollection<ThumbnailItemViewModel> boundPagesCollection = null;
            model.Listen(m => m.ZoomValue, UpdateThumbSize);
            model.Listen(m => m.MaxPageSize, UpdateThumbSize);
            model.Listen(m => m.PaperColor, RefreshCachedData);
            model.Listen(m => m.Pages,
                () =>
                {
                    // A new Pages collection is first handled as a full reset. Then
                    // CollectionChanged is moved from the old collection to the new one, so only
                    // the current collection drives updates.
                    PagesOnCollectionChanged(model, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    if (boundPagesCollection != null)
                        boundPagesCollection.CollectionChanged -= PagesOnCollectionChanged;
                    boundPagesCollection = model.Pages;
                    if (boundPagesCollection != null)
                        boundPagesCollection.CollectionChanged += PagesOnCollectionChanged;
                });
            // Seeds the model with the control's current menu; menus later set on the model flow
            // back, and any that is not a ContextMenuStrip becomes null.
            model.ContextMenu = this.ContextMenuStrip;
            model.Bind(m => m.ContextMenu, this, (c, menu) => c.ContextMenuStrip = menu as ContextMenuStrip);

            model.Bind(m => m.Text, this, (c, text) => c.Text = text);
        }

        /// <summary>
        /// Drops every cached bitmap, each disposed by the PurgeItem handler, and repaints so pages
        /// are rendered again on demand.
        /// </summary>
        private void RefreshCachedData()
        {
            _cache.PurgeAll();
            thumbnailViewer1.Invalidate();
        }

        /// <summary>
        /// The model's maximum page size is scaled by screen resolution and zoom, then floored at
        /// 16 in each dimension, so a computed 10x40 becomes 16x40. The cache is purged only when
        /// the size actually changes.
        /// </summary>
        private void UpdateThumbSize()
        {
            var screenRes = GraphicsPageView.ScreenResolution;
            var newSize = (_model.MaxPageSize.Scale(screenRes.X, screenRes.Y) * _model.ZoomValue);
            newSize = new GcSize(Math.Max(16, newSize.Width), Math.Max(16, newSize.Height));

            if (_lastThumbSize == newSize)
                return;

            RefreshCachedData();

            _lastThumbSize = newSize;
            thumbnailViewer1.ThumbSize = _lastThumbSize.ToSystemRound();
        }

        /// <summary>
        /// Every change updates the page count. On Reset the cache is purged and _lastThumbSize
        /// goes back to InitSize, which forces UpdateThumbSize to reapply the size.
        /// </summary>
        private void PagesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            thumbnailViewer1.PageCount = _model.Pages.Count;

            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                RefreshCachedData();
                _lastThumbSize = InitSize;
            }
            UpdateThumbSize();
            thumbnailViewer1.Invalidate();
        }

        /// <summary>
        /// The modern theme uses its main color behind the selected thumbnail, and every other
        /// theme uses the system highlight color.
        /// </summary>
        public void SetMode(UITheme mode)
        {   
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs even when disposing is false, so cached bitmaps are disposed through the
            // PurgeItem handler on both paths.
            _cache.PurgeAll();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailsView));
            this.thumbnailViewer1 = new GrapeCity.ActiveReports.Viewer.Win.Controls.ThumbnailViewer();
            this.SuspendLayout();
            // 
            // thumbnailViewer1
            // 
            resources.ApplyResources(this.thumbnailViewer1, "thumbnailViewer1");
            this.thumbnailViewer1.Name = "thumbnailViewer1";
            this.thumbnailViewer1.PageCount = 0;
            this.thumbnailViewer1.PageGetter = null;
            this.thumbnailViewer1.SelectedIndex = -1;
            this.thumbnailViewer1.ThumbSize = new System.Drawing.Size(32, 48);
            // 
            // ThumbnailsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.thumbnailViewer1);
            this.Name = "ThumbnailsView";
            this.ResumeLayout(false);
        }
    }
}
