/*
 * Keeps each distinct picture once, keyed by its ImageCrc, and remembers the order in which
 * pictures were added so they can be read back by index. Adding a duplicate raises the stored
 * picture's RefCount and returns its existing index. A null image or null Crc throws
 * NullReferenceException.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ImageTable
	{
		private Hashtable images = new Hashtable();
		private ArrayList order = new ArrayList();

		public ImageTable()
		{
		}

		public int Add(PictureData image)
		{
			if (image?.Crc == null)
			{
				throw new NullReferenceException("UniqueImageCrc");
			}

			if (images.Contains(image.Crc))
			{
				((PictureData)images[image.Crc]).RefCount++;
				return order.IndexOf(image.Crc);
			}

			images.Add(image.Crc, image);
			return order.Add(image.Crc);
		}

		public int Count => images.Count;

	    public PictureData this[int index]
		{
			get
			{
				if (index < 0 || index >= order.Count)
				{
					throw new IndexOutOfRangeException("ImageIndexTable");
				}

				return images[order[index]] as PictureData;
			}
		}

		public PictureData this[ImageCrc crc] => images[crc] as PictureData;
	}
}
