/*
 * Caches decoded images under string ids so each image is loaded once and fetched later by id.
 * CacheImage derives a content hash id when none is given, runs the optional converter, decodes
 * and stores the image; Dispose releases every disposable cached image.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Drawing.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ImageManager : IDisposable
	{
		private readonly ConcurrentDictionary<string, IImage> _images = new ConcurrentDictionary<string, IImage>();
		private readonly IImageConverterService _converterService;

		public ImageManager(IImageConverterService converterService = null)
		{
			_converterService = converterService;
		}

		public virtual void Dispose()
		{
			foreach (var image in _images)
			{
				switch (image.Value)
				{
					case IDisposable disposable:
						disposable.Dispose();
						break;
				}
			}
			_images.Clear();
		}

		internal void CacheImage(ImageInfo image, ref string cacheId)
		{
			// The id is written back through ref, so the caller can pass the hash to GetImage
			// later.
			EnsureId(image.Stream, ref cacheId);
			if (_images.ContainsKey(cacheId))
				return;

			try
			{
				var img = LoadGcImage(image, cacheId);
				_images.TryAdd(cacheId, img);
			}
			catch (NotSupportedException)
			{
				// Unsupported images stay out of the cache, so GetImage returns null for that id.
				Trace.TraceWarning($"Image {cacheId} is not supported with type {image.MimeType} and cannot be displayed");
			}
		}

		internal IImage GetImage(string cacheId)
		{
			if (!_images.TryGetValue(cacheId, out var image))
				return null;
			return image;
		}

		protected virtual IImage LoadGcImage(ImageInfo image, string cacheId)
		{
			image = _converterService?.Convert(image) ?? image;
			return GrapeCity.Documents.Drawing.Image.FromBytes(ReadBytes(image.Stream));
		}

		private static byte[] ReadBytes(Stream stream)
		{
			switch (stream)
			{
				case MemoryStream ms:
					// ToArray copies the whole buffer regardless of Position, while other streams
					// are read from their current position.
					return ms.ToArray();
				default:
					var memoryStream = new MemoryStream();
					stream.CopyTo(memoryStream);
					return memoryStream.ToArray();
			}
		}

		private static void EnsureId(Stream image, ref string id)
		{
			if (!string.IsNullOrEmpty(id))
				return;
			// Rewinding before and after hashing lets the hash cover the full stream and leaves it
			// ready for loading.
			image.Position = 0;
			id = HashCalculator.ComputeSimpleStringHash(image);
			image.Position = 0;
		}
	}
}
