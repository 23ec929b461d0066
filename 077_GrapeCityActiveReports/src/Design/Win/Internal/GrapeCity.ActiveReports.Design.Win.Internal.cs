/*
 * Sequence and TreeView helpers, plus an image cache. The cache keeps two ImageLists in step with
 * a list of Image references, so each distinct image gets one index that is valid in both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class EnumerableExtensions2
	{
		/// <summary>
		/// This is not an extension method, so it must be called as
		/// EnumerableExtensions2.ForEach(source, action).
		/// </summary>
		internal static void ForEach<T>(IEnumerable<T> source, Action<T> action)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			foreach (T item in source)
			{
				action(item);
			}
		}

		internal static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> source)
		{
			return source.SelectMany(x => x);
		}

		internal static T NthOrDefault<T>(this IEnumerable<T> items, int index)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			if (index < 0)
			{
				throw new ArgumentException("index < 0");
			}

			// Returns the item at a zero-based position, or default(T) past the end: index 2 of
			// {a, b} gives default.
			return items.Skip(index).FirstOrDefault();
		}

		/// <summary>
		/// Lazily yields the item before position index, or at the end if the sequence is shorter.
		/// Inserting X into {a, b, c} at 1 gives a, X, b, c; at 3 or 5 it gives a, b, c, X. A
		/// negative index never matches, so X is left out.
		/// </summary>
		internal static IEnumerable<T> InsertOrAppend<T>(this IEnumerable<T> items, T item, int index)
		{
			int i = 0;

			foreach (var it in items)
			{
				if (i == index)
				{
					yield return item;
				}

				yield return it;

				i++;
			}

			if (i <= index)
			{
				yield return item;
			}
		}

		internal static TreeView UpdateContent(this TreeView treeView, Action contentUpdater)
		{
			// Redrawing is suspended while contentUpdater changes the nodes, then resumed once it
			// returns.
			treeView.BeginUpdate();
			contentUpdater();
			treeView.EndUpdate();
			return treeView;
		}
	}

	internal class ImageCache2 : IDisposable
	{
		public void Dispose()
		{
			_imageList?.Dispose();
			_sourceImageList?.Dispose();
			_imageList = null;
			_sourceImageList = null;

			if (_index.Count > 0)
			{
				_index.Clear();
			}
		}

		public int FindOrAddImage(Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException();
			}

			// List.IndexOf compares Image references, so two equal-looking bitmaps that are
			// separate objects get separate slots.
			int existing = _index.IndexOf(image);
			if (existing == -1)
			{
				_imageList.Images.Add(image);
				_sourceImageList.Images.Add(image);
				_index.Add(image);

				// All three lists grow together, so the new slot's position is Count - 1; for
				// example, the third distinct image gets 2.
				return _index.Count - 1;
			}
			else
			{
				return existing;
			}
		}

		public ImageList Images => _imageList;

		public ImageList SourceImages => _sourceImageList;

		public Image this[int index]
		{
			get => _imageList.Images[index];
			// Only _imageList is changed; SourceImages keeps the image originally added at that
			// index.
			set => _imageList.Images[index] = value;
        }

		public Image this[string key]
		{
			get => Images.Images[key];
			set => this[Images.Images.IndexOfKey(key)] = value;
        }

		private ImageList _imageList = new ImageList();
		private ImageList _sourceImageList = new ImageList();

		private readonly IList<Image> _index = new List<Image>();
	}
}
