/*
 * Turns an observable list of thumbnail view models into an observable list of page models that
 * render their pages as quarter-scale bitmaps. ConvertCollection creates a count tracker and an
 * image cache with a capacity of 50 for each source collection. It then wraps the source in an
 * adapter whose factory builds a ThumbnailPageModel from each item and its index. A page model's
 * Image goes through the cache, whose factory lambda calls ConvertPageViewToBitmap. A
 * CollectionChanged handler keeps the tracker's count equal to the source count.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.ViewModel;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Converters
{
	/// <summary>
	/// Converts collection of thumbnails view models to collection of page models.
	/// </summary>
	public class ThumbnailItemCollectionConverter :
		AdapterConverter<ObservableCollection<ThumbnailItemViewModel>, ObservableCollection<IPageModel>>
	{
		private const int CacheCapacity = 50;


		/// <summary>
		/// Initializes a new instance of the <see cref="ThumbnailItemCollectionConverter"/> class.
		/// </summary>
		public ThumbnailItemCollectionConverter() :
			base(ConvertCollection)
		{
			// no initialization needed
		}

		private static ObservableCollection<IPageModel> ConvertCollection(
			ObservableCollection<ThumbnailItemViewModel> viewModels)
		{
			// Starts at the current item count; the handler below updates only this count and
			// ignores which items changed.
			var pagesSeq = new SequenceCollection(viewModels.Count);
			// The factory looks up the view model by index when it runs, so a cached bitmap
			// belongs to a position, not to a particular item. The second lambda ignores its
			// arguments.
			var imagesCache = new CachedMap<SequenceCollection, BitmapImage>(CacheCapacity, pagesSeq,
				i => ConvertPageViewToBitmap(viewModels[i].View),
				(i, value) => { });
			viewModels.CollectionChanged += (sender, args) => pagesSeq.Count = viewModels.Count;
			return new ObservableCollectionAdapter<ThumbnailItemViewModel, IPageModel>(viewModels,
				(s, i) => new ThumbnailPageModel(imagesCache, i, s));
		}

		private static BitmapImage ConvertPageViewToBitmap(PageView pageView)
		{
			pageView = DpiPageRenderer.Unwrap(pageView);
			const float scale = 0.25f;
			// Example: if Size is 8.5 by 11 and ScreenDpi is 96, this gives 204 by 264 pixels;
			// fractional sizes are truncated by the int casts.
			var thumbnailSize = pageView.Size * scale * ScreenInfo.ScreenDpi;
			var image = new Bitmap((int)thumbnailSize.Width, (int)thumbnailSize.Height);
			using (var g = Graphics.FromImage(image))
			{
				using (var brush = new System.Drawing.SolidBrush(Color.Transparent))
				{
					g.FillRectangle(brush, 0, 0, image.Width, image.Height);
				}
				// Drawing uses the same 0.25 scale, so the whole page fits the quarter-size
				// bitmap.
				g.ScaleTransform(scale, scale);
				// Assumes every unwrapped PageView implements IGraphicsRenderer; otherwise an
				// InvalidCastException escapes.
				IGraphicsRenderer pageGraphicsRenderer = (IGraphicsRenderer)pageView;
				pageGraphicsRenderer.Render(g);
			}
			var bitmap = new BitmapImage();
			using (var ms = new MemoryStream())
			{
				image.Save(ms, ImageFormat.Png);
				// Rewinds the stream after Save; otherwise decoding would start at the end of the
				// PNG data.
				ms.Position = 0;
				bitmap.BeginInit();
				bitmap.StreamSource = ms;
				// OnLoad makes EndInit read all bytes, so the stream can be disposed right after.
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.EndInit();
			}
			image.Dispose();
			return bitmap;
		}

		/// <summary>
		/// Exposes one thumbnail by position. Image reads through the shared cache on every access,
		/// while PageView and Caption come straight from the view model.
		/// </summary>
		internal class ThumbnailPageModel : IPageModel
		{
			private readonly CachedMap<SequenceCollection, BitmapImage> _imagesCache;
			private readonly int _index;
			private readonly ThumbnailItemViewModel _model;

			public double Zoom { get; set; } = 1;

			public ThumbnailPageModel(CachedMap<SequenceCollection, BitmapImage> imagesCache, int index,
				ThumbnailItemViewModel model)
			{
				_imagesCache = imagesCache;
				_index = index;
				_model = model;
			}

			public BitmapImage Image => _imagesCache[_index];

			public PageView PageView => _model.View;

			public string? Caption => _model.Caption;
		}
	}
}
