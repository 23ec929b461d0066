/*
 * Keeps two parallel ImageLists and a list of the added images, all at matching indexes. Images
 * are deduplicated by pixel content, so adding a picture equal to a stored one returns the
 * existing index. FindOrAddImage and the index setter update all three lists under one lock. After
 * the first Dispose call releases both ImageLists, every public member throws
 * ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	/// <summary>
	/// Storage for images. Allows to find already added images.
	/// For not added images before return index,adds image
	/// </summary>
	internal class IndexedImageList : IDisposable
	{
		private ImageList _imageList = new ImageList();
		private ImageList _sourceImageList = new ImageList();

		private readonly IList<Image> _index = new List<Image>();
		private readonly object _lock = new object();
		/// <summary>
		/// 0 while the object is live and 1 once it is disposed; Interlocked changes it, so only
		/// the first Dispose call does any work.
		/// </summary>
		private int _disposedFlag;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (Interlocked.Exchange(ref _disposedFlag, 1) == 1)
				return;

			if (disposing)
			{
				lock (_lock)
				{
					_imageList?.Dispose();
					_sourceImageList?.Dispose();
					_imageList = null;
					_sourceImageList = null;
					_index.Clear();
				}
			}
		}

		private void ThrowIfDisposed()
		{
			if (Volatile.Read(ref _disposedFlag) == 1)
				throw new ObjectDisposedException(nameof(IndexedImageList));
		}

		/// <summary>
		/// Find index of existing image, or add image and return it's index
		/// </summary>
		public int FindOrAddImage(Image image)
		{
			if (image == null) throw new ArgumentNullException(nameof(image));
			ThrowIfDisposed();

			lock (_lock)
			{
				// A linear scan that compares pixels against every stored image, so with 3 images
				// stored and no match, 3 full comparisons run.
				var index = FindImageIndexByContent(image);
				if (index != -1) return index;

				_imageList.Images.Add(image);
				_sourceImageList.Images.Add(image);
				_index.Add(image);
				// A new image goes to the end of all three lists at once, so the count minus one
				// is the same index in each of them.
				return _index.Count - 1;
			}
		}

		private int FindImageIndexByContent(Image image)
		{
			for (var i = 0; i < _index.Count; i++)
			{
				if (AreImagesEqual(_index[i], image))
					return i;
			}
			return -1;
		}

		public ImageList Images
		{
			get
			{
				ThrowIfDisposed();
				return _imageList;
			}
		}

		public ImageList SourceImages
		{
			get
			{
				ThrowIfDisposed();
				return _sourceImageList;
			}
		}

		public Image this[int index]
		{
			get
			{
				ThrowIfDisposed();
				// The bounds are checked against the display list, which holds the same number of
				// images as the other two.
				if (index < 0 || index >= _imageList.Images.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return _imageList.Images[index];
			}
			set
			{
				ThrowIfDisposed();
				if (index < 0 || index >= _imageList.Images.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				lock (_lock)
				{
					_index[index] = value;
					_imageList.Images[index] = value;
					_sourceImageList.Images[index] = value;
				}
			}
		}

		public Image this[string key]
		{
			get
			{
				ThrowIfDisposed();
				if (key == null)
				{
					throw new ArgumentNullException("key");
				}
				return Images.Images[key];
			}
			set
			{
				ThrowIfDisposed();
				if (key == null)
				{
					throw new ArgumentNullException("key");
				}

				// The key is resolved to an index in the display list, and the index setter is
				// then used, so all three lists change together.
				var index = Images.Images.IndexOfKey(key);
				if (index == -1)
				{
					throw new ArgumentException("Key not found", "key");
				}
				this[index] = value;
			}
		}

		private static bool AreImagesEqual(Image a, Image b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (a == null || b == null)
				return false;

			try
			{
				using (var bitmapA = To32bppBitmap(a))
				using (var bitmapB = To32bppBitmap(b))
				{
					// Images of different sizes are never equal, and after the size check the row
					// strides must also match before any bytes are compared.
					if (bitmapA.Width != bitmapB.Width || bitmapA.Height != bitmapB.Height)
						return false;
					var rect = new Rectangle(0, 0, bitmapA.Width, bitmapA.Height);

					BitmapData dataA = null;
					BitmapData dataB = null;
					try
					{
						dataA = bitmapA.LockBits(rect,ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
						dataB = bitmapB.LockBits(rect,ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);

						var stride = dataA.Stride;
						if (stride != dataB.Stride)
							return false;

						// The stride can be negative, hence Math.Abs. For example, a 16x16 ARGB
						// image has a stride of 64, giving 1024 bytes to compare.
						var byteCount = Math.Abs(stride) * bitmapA.Height;
						var bufferA = new byte[byteCount];
						var bufferB = new byte[byteCount];

						Marshal.Copy(dataA.Scan0,bufferA,0,byteCount);
						Marshal.Copy(dataB.Scan0,bufferB,0,byteCount);

						for (var i = 0; i < byteCount; i++)
							if (bufferA[i] != bufferB[i])
								return false;

						return true;
					}
					finally
					{
						if (dataA != null) bitmapA.UnlockBits(dataA);
						if (dataB != null) bitmapB.UnlockBits(dataB);
					}
				}
			}
			catch
			{
				// Any failure while converting or locking counts as not equal, so FindOrAddImage
				// then adds the image as a new one.
				return false;
			}
		}

		private static Bitmap To32bppBitmap(Image src)
		{

			// A bitmap already in 32bpp ARGB is copied, and anything else is drawn onto a new
			// 32bpp ARGB bitmap, so both sides of a comparison share one layout. In either case
			// the caller owns and disposes the result.
			if (src is Bitmap bmp &&
				bmp.PixelFormat == PixelFormat.Format32bppArgb)

				return new Bitmap(bmp);

			var dst = new Bitmap(src.Width,src.Height,PixelFormat.Format32bppArgb);
				using (var g = Graphics.FromImage(dst))
					g.DrawImage(src,0,0,src.Width,src.Height);
				return dst;
		}
	}
}
