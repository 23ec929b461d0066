/*
 * Keeps decoded images in a per-instance cache keyed by a string id, and exposes that cache to
 * other code through GetImage. CacheImage works out the id first: an empty id becomes a hash of
 * the stream's contents and is passed back through the ref parameter, so the caller must keep it
 * for GetImage. On a cache miss, the image is run through the optional converter service, read to
 * bytes and decoded. Dispose disposes every cached image that is disposable and empties the cache.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Drawing.Core;

/// <summary>
/// Provides methods to manage image resources
/// </summary>
public class ImageManager : IDisposable
{
    /// <summary>
    /// Concurrent dictionary, so individual lookups, adds and clears can run from several threads.
    /// </summary>
    private readonly ConcurrentDictionary<string, IImage> _images = new();
    private readonly IImageConverterService _converterService;

    /// <summary>
    /// Creates an instance of the ImageManager class
    /// </summary>
    public ImageManager(IImageConverterService? converterService = null)
    {
        // May stay null, in which case LoadGcImage decodes the input unchanged.
        _converterService = converterService;
    }

    /// <summary>
    /// Destroys the manager and all the resources it holds.
    /// </summary>
    public virtual void Dispose()
    {
        // Images that don't implement IDisposable are not disposed; Clear only drops them.
        foreach (var kvp in _images)
        {
            (kvp.Value as IDisposable)?.Dispose();
        }
        _images.Clear();
    }

    internal void CacheImage(ImageInfo image, ref string cacheId)
    {
        EnsureId(image.Stream, ref cacheId);

        // An existing entry wins, so the same content hashed to the same id is decoded only once.
        if (_images.ContainsKey(cacheId))
        {
            return;
        }

        // When loading throws NotSupportedException, nothing is cached, and GetImage later returns
        // null for this id.
        try
        {
            var img = LoadGcImage(image, cacheId);
            _images.TryAdd(cacheId, img);
        }
        catch (NotSupportedException)
        {
            var format = image.MimeType;
        }
    }

    internal IImage? GetImage(string cacheId)
    {
        if (!_images.TryGetValue(cacheId, out var img))
            return null;
        return img;
    }

    /// <summary>
    /// Converts image from ImageInfo format to GrapeCity image format <see cref="IImage"/>
    /// </summary>
    /// <param name="image">Image</param>
    /// <param name="cacheId">Image cache key</param>
    protected virtual IImage LoadGcImage(ImageInfo image, string cacheId)
    {
        // The converted image replaces the input only when the service exists and returns
        // non-null.
        image = _converterService?.Convert(image) ?? image;
        return Image.FromBytes(ReadBytes(image.Stream));
    }

    private static byte[] ReadBytes(Stream stream)
    {
        // ToArray copies the whole buffer whatever Position is; other streams are copied from
        // their current position.
        if (stream is MemoryStream ms)
        {
            return ms.ToArray();
        }

        var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }

    private static void EnsureId(Stream image, ref string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            return;
        }

        // Rewinds first so the hash covers the whole stream, then again so a later read starts at
        // the beginning; a caller-supplied id skips both rewinds.
        image.Position = 0L;
        id = HashCalculator.ComputeSimpleStringHash(image);
        image.Position = 0L;
    }
}
