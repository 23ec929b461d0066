using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents an <see cref="ImageList"/> that keeps track of loaded images and may return the index of the already existing image if the same image is being added.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Unlike regular <see cref="ImageList"/> class, this implementation will bring up the index of the existing image that is equal pixel-wise to the one that is being added.
	/// </para>
	/// <para>
	/// Use <see cref="WithImageSize(Size)"/> to re-render the <see cref="ImageList"/> with different size.
	/// </para>
	/// <para>
	/// Also, this type of image list supports the <see cref="DisplayTransform"/> which allows to modify the image for the display reusing the image list of the same semantics (image sizes, source images, index correspondence).
	/// This can be used, for example, to display a dimmed version of an images based on some condition, therefore not having to add a complete additional image list with same semantics manually.
	/// </para>
	/// </remarks>
	internal class IndexedImageList : IDisposable
	{
		private static readonly Size DefaultImageSize = new Size(16, 16);
		private ImageList _imageList;
		private readonly List<Bitmap> _keys = new List<Bitmap>();
		private readonly List<Image> _displayed = new List<Image>();
		private readonly ConditionalWeakTable<Image, object> _indexByReference = new ConditionalWeakTable<Image, object>();
		private readonly object _lock = new object();
		private Func<Image, Image> _displayTransform;
		private int _disposedFlag;

		/// <summary>
		/// Creates and initializes a new instance of <see cref="IndexedImageList"/>.
		/// </summary>
		public IndexedImageList() : this(DefaultImageSize)
		{
		}

		/// <summary>
		/// Creates and initializes a new instance of <see cref="IndexedImageList"/> with specified image size.
		/// </summary>
		/// <param name="imageSize">
		/// The size of the images in the image list.
		/// </param>
		/// <remarks>
		/// Use <see cref="WithImageSize(Size)"/> to re-render the <see cref="ImageList"/> with different size.
		/// </remarks>
		public IndexedImageList(Size imageSize)
		{
			_imageList = new ImageList { ImageSize = imageSize };
		}

		/// <inheritdoc />
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged
		/// resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Ensure idempotence.
			if (Interlocked.Exchange(ref _disposedFlag, 1) == 1)
				return;

			if (disposing)
			{
				lock (_lock)
				{
					_imageList?.Dispose();
					_imageList = null;
					_displayed.ForEach(image => image?.Dispose());
					_displayed.Clear();
					// Keys are the list's own 32bpp copies, so only they are disposed here; caller
					// images are not.
					_keys.ForEach(key => key.Dispose());
					_keys.Clear();
				}
			}
		}

		private void ThrowIfDisposed()
		{
			if (Volatile.Read(ref _disposedFlag) == 1)
				throw new ObjectDisposedException(nameof(IndexedImageList));
		}

		/// <summary>
		/// Finds the specified image in the list, adding it there if not found.
		/// </summary>
		/// <param name="image">The image to find or add.</param>
		/// <returns>The index of the specified image.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="image"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentException">The image is disposed or invalid.</exception>
		/// <remarks>
		/// <para>
		/// The passed in image is not owned by the list: it is converted to a separate 32-bit ARGB copy, and only that copy is owned.
		/// </para>
		/// </remarks>
		public int FindOrAddImage(Image image)
		{
			if (image is null)
				throw new ArgumentNullException(nameof(image));

			// Checked before taking the lock.
			ThrowIfDisposed();

			lock (_lock)
			{
				// 1) Referential equality first: the same image instance was added/found before.
				if (_indexByReference.TryGetValue(image, out var indexObj))
					return (int)indexObj;

				// 2) Convert to 32bpp ARGB with alpha preserved.
				if (!IsValid(image))
					throw new ArgumentException("The image is disposed or invalid.", nameof(image));

				var normalized = To32bppBitmap(image);

				// 3) Fallback pixel-equality scan: picks the "original" instance for value-equal images.
				var index = FindKeyIndex(normalized);

				if (index == -1)
				{
					var displayed = _displayTransform?.Invoke(normalized);
					// Keys, display images and ImageList entries are appended together, so one
					// index addresses all three.
					_imageList.Images.Add(displayed ?? normalized);
					_keys.Add(normalized);
					// Null marks a display image that is the key itself or absent, so Dispose and
					// the DisplayTransform setter never dispose a key through this list.
					_displayed.Add(ReferenceEquals(displayed, normalized) ? null : displayed);
					index = _keys.Count - 1;
				}
				else
				{
					// A pixel-equal key already exists; the fresh copy is dropped and the first
					// key keeps its index.
					normalized.Dispose();
				}

				// 4) Cache for future lookups by reference.
				_indexByReference.Add(image, index);
				return index;
			}
		}

		private static bool IsValid(Image image)
		{
			try
			{
				// This is the way to determine whether the image behind the reference is still managed and alive.
				return image.Width > 0;
			}
			catch (ArgumentException)
			{
				// An image whose Width throws ArgumentException is reported as invalid rather than
				// propagating the exception.
				return false;
			}
		}

		private int FindKeyIndex(Bitmap key)
		{
			for (int i = 0; i < _keys.Count; i++)
			{
				if (ArePixelsEqual(_keys[i], key))
					return i;
			}

			return -1;
		}

		/// <summary>
		/// The <see cref="ImageList"/> that is the subject of this <see cref="IndexedImageList"/>.
		/// </summary>
		public ImageList Images
		{
			get
			{
				ThrowIfDisposed();
				return _imageList;
			}
		}

		/// <summary>
		/// The array of unique keys of the <see cref="IndexedImageList"/> in index order.
		/// </summary>
		public IReadOnlyList<Image> Keys
		{
			get
			{
				ThrowIfDisposed();

				lock (_lock)
				{
					// The array is a snapshot, but its bitmaps stay owned by this list and are
					// disposed with it.
					return _keys.ToArray();
				}
			}
		}

		/// <summary>
		/// Gets a new image list of the specified size with all previously added unique images rendered in it as scaled versions of themselves, preserving the <see cref="DisplayTransform"/>.
		/// </summary>
		/// <param name="imageSize">
		/// The new size of the images in the image list.
		/// </param>
		/// <returns>The new image list image-wise match of the current image list in size and <see cref="DisplayTransform"/>.</returns>
		public IndexedImageList WithImageSize(Size imageSize)
		{
			ThrowIfDisposed();

			// The field is set directly, bypassing the setter; the new list is still empty, so
			// nothing needs re-rendering yet.
			var result = new IndexedImageList(imageSize)
			{
				_displayTransform = _displayTransform
			};

			lock (_lock)
			{
				// Keys are pairwise pixel-distinct and added in order, so index i here becomes
				// index i in the new list, with the transform applied to the key, not to the old
				// display image.
				foreach (var key in _keys)
					result.FindOrAddImage(key);
				// We intentionally don't copy the transformed images from here since we may want to use the original ones (eg, dimmed icon follows the resize of the original one and allows to bypass multiplying the dimming logic).
			}

			return result;
		}

		/// <summary>
		/// Gets or sets a transform to display images in arbitrary size as the original specified.
		/// Useful for adding variations of images, such as using dimmed variation of the image during disabled state of something.
		/// </summary>
		public Func<Image, Image> DisplayTransform
		{
			get => _displayTransform;
			set
			{
				ThrowIfDisposed();

				lock (_lock)
				{
					// Re-assigning the same non-null transform still re-renders every entry.
					if (value is null && _displayTransform is null)
						return;

					_displayTransform = value;

					// With no keys there is nothing to re-render; later additions pick up the
					// stored transform.
					if (_keys.Count == 0)
						return;

					// Initialize the handle of the ImageList before replacing its images in place.
					var _ = _imageList.Handle;

					for (int i = 0; i < _keys.Count; i++)
					{
						// Update displayed image in-place.
						var displayed = value?.Invoke(_keys[i]);
						_imageList.Images[i] = displayed ?? _keys[i];
						// Releases the previous transformed image before replacing it; null
						// entries skip this, so keys are left alone.
						_displayed[i]?.Dispose();
						_displayed[i] = ReferenceEquals(displayed, _keys[i]) ? null : displayed;
					}
				}
			}
		}

		private static bool ArePixelsEqual(Bitmap a, Bitmap b)
		{
			// Equal sizes let both bitmaps be locked with one rectangle and compared over one byte
			// count.
			if (a.Width != b.Width || a.Height != b.Height)
				return false;

			var rect = new Rectangle(0, 0, a.Width, a.Height);
			BitmapData da = null, db = null;

			try
			{
				da = a.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				db = b.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				// Total byte count of the locked 32bpp data.
				int rowBytes = Math.Abs(da.Stride) * a.Height;
				// Covers the whole stride times height, e.g. 16x16 at 4 bytes per pixel gives a
				// stride of 64 and 1024 bytes.
				var ba = new byte[rowBytes];
				var bb = new byte[rowBytes];

				Marshal.Copy(da.Scan0, ba, 0, rowBytes);
				Marshal.Copy(db.Scan0, bb, 0, rowBytes);

				// Alpha and colors are included.
				for (int i = 0; i < rowBytes; i++)
				{
					if (ba[i] != bb[i])
						return false;
				}

				return true;
			}
			finally
			{
				// Only locked data is released, so a failure in the second LockBits still unlocks
				// the first bitmap.
				if (da != null) a.UnlockBits(da);
				if (db != null) b.UnlockBits(db);
			}
		}

		private static Bitmap To32bppBitmap(Image src)
		{
			// 32-bit RGBA preserving the original image dimensions. BCL ImageList will upsample/downsample as-needed.
			var bmp = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
			using var g = Graphics.FromImage(bmp);
			// Source alpha is written as is instead of being blended onto the transparent target.
			g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;      // preserve alpha
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor; // 1:1 blit mode
			g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;        // avoid filtering at edges
			g.DrawImage(src, 0, 0, src.Width, src.Height); // exact size out
			return bmp;
		}
	}
}
