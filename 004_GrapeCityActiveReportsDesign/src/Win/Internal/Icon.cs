using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Icon with any size images
	/// </summary> 
	internal class Icon : Dictionary<int, Func<Image>>, IDisposable
	{
        /// <summary>
        /// Keyed by the requested size, not the stored size, so two nearby requests may each cache
        /// their own loaded copy of the same source image.
        /// </summary>
        private IDictionary<int, Image> _imagesCache = new Dictionary<int, Image>();
        /// <summary>
        /// Gets <see cref="Image"/> for specified size.
        /// The nearest image with size not less than specified value will be returned
        /// (or maximum available image when there is no images with such size) 
        /// </summary>
        /// <param name="size">Size of image</param>
        /// <returns>Image</returns>
        public Image GetNearestImage(int size)
        {
            lock(_imagesCache)
            {
                if (_imagesCache.TryGetValue(size, out var image))
                {
                    return (Image)image.Clone();
                }

                var bestSizeForHighDpi = this.FindBestSizeForHighDpi(size);
                // Returns null when no loaders are registered.
                if (bestSizeForHighDpi == 0 || !TryGetValue(bestSizeForHighDpi, out var loader))
                    return null;

                var clone = loader();
                _imagesCache[size] = clone;

                return (Image)clone.Clone();
            }
        }

        /// <summary>
        /// Returns the smallest key that is at or above the target. When every key is smaller, it
        /// returns the largest key. For example, with keys 16, 32 and 48, a target of 20 gives 32
        /// and a target of 64 gives 48.
        /// </summary>
        private int FindBestSizeForHighDpi(int targetSize)
        {
            if (this.Keys.Count == 0)
            {
                return 0;
            }

            var leastHigherSize = this.Keys.Where(s => s >= targetSize).OrderBy(s => s).FirstOrDefault();

            // FirstOrDefault yields 0 when no key reaches the target.
            if (leastHigherSize == 0)
            {
                return this.Keys.Max();
            }

            if (leastHigherSize == targetSize)
            {
                return leastHigherSize;
            }

            return leastHigherSize;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // This releases only the cached images. The loaders stay registered, so later calls
            // can reload them.
            lock(_imagesCache)
            {
                foreach(var img in _imagesCache.Values)
                {
                    img.Dispose();
                }
                _imagesCache.Clear();
            }
        }
    }
}
