/*
 * Stores each image once in a pool keyed by InnerKey and hands out ResourceKey handles that map
 * onto pool entries, so several handles can share one stored image. Add reuses a pooled entry that
 * holds the same data array or an equal image; otherwise it stores the resource under the next
 * inner id. Remove drops a handle and evicts the pooled entry once no handle maps to it. On save,
 * pooled entries are written with their inner id and handles are written as inner ids. On load,
 * entries are re-pooled under those ids, each read id is mapped to a newly created handle, and the
 * inner counter is raised past every loaded id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
    /// <summary>
    /// Container for resources, i.e. images, fonts, etc.
    /// </summary>
    internal sealed class ResourceManager : IDisposable
    {
        // We store reference to each loaded image along with its unique identifier
        // in memory pool to re-use image that was already loaded.
        private readonly ConcurrentDictionary<InnerKey, IResource> _memoryPool;

        // The map between image ids—keys in this map are generic identifiers which
        // are never deleted or re-assigned—and locations of images in the memory pool.
        // Same image may appear several times with different keys (this is desirable).
        // Items can be deleted from the map. This is not an issue since these
        // generic identifiers serve as handles for logical objects.
        private readonly Dictionary<ResourceKey, InnerKey> _resourceMap;

        /// <summary>
        /// Store counter of resource keys.
        /// </summary>
        private long _lastKeyId;

        /// <summary>
        /// Highest inner id issued or read from a stream. Interlocked.Increment makes the first
        /// issued id 1, and Clear resets the counter to 0.
        /// </summary>
        private long _lastInnerKey;

        /// <summary>
        /// Taken only by the image getters and CloneResource; Add, Remove and the stream methods do
        /// not lock it.
        /// </summary>
        private readonly object _readlock = new object();

        public ResourceManager()
        {
            _memoryPool = new ConcurrentDictionary<InnerKey, IResource>();
            _resourceMap = new Dictionary<ResourceKey, InnerKey>();
        }

        /// <summary>
        /// Adds a new image to the pool and returns its resource key or
        /// returns a key of the image if it exists in the collection already.
        /// </summary>
        /// <remarks>
        /// There can be several identical images in the collection added with different keys.
        /// </remarks>
        public ResourceKey Add(GrapeCity.ActiveReports.Document.Drawing.Image image)
        {
            var imageResource = new ImageResource(image);
            return Add(imageResource);
        }

        public ResourceKey Add(IResource resource)
        {
            var key = CreateNewKey();
            return Add(resource, key);
        }

        /// <summary>
        /// The reference check (same Data array) runs first, then the value comparison. Only when
        /// both miss does the resource get a new inner id. The handle is always new, so adding one
        /// image twice yields two keys mapped to one pool entry.
        /// </summary>
        private ResourceKey Add(IResource resource, ResourceKey key)
        {
            var innerKey = LocateResourceByReference(resource, _memoryPool); // try to locate by object reference
            if (innerKey.IsEmpty)
            {
                innerKey = LocateResource(resource, _memoryPool); // try to locate an equal image
                if (innerKey.IsEmpty)
                {
                    innerKey = new InnerKey((int)Interlocked.Increment(ref _lastInnerKey)); // assign a new inner key
                    _memoryPool.TryAdd(innerKey, resource);
                }
            }

            // Dictionary.Add throws on a duplicate key. CreateNewKey's counter only grows until
            // Clear, which also empties this map.
            _resourceMap.Add(key, innerKey);
            return key;
        }

        /// <summary>
        /// Create new resource key
        /// </summary>
        private ResourceKey CreateNewKey()
        {
            var key = ResourceKey.Create((int)Interlocked.Increment(ref _lastKeyId));

            return key;
        }

        public MemoryStream GetImageStream(ResourceKey resourceKey)
        {
            return GetImageResourceSync(resourceKey, resource => new MemoryStream(resource.Image.Data));
        }

        public byte[] GetImageBytes(ResourceKey resourceKey)
        {
            return GetImageResourceSync(resourceKey, resource => resource.Image.Data);
        }

        /// <summary>
        /// Locate throws ArgumentException for an unknown handle. A handle whose pooled resource is
        /// not an ImageResource throws InvalidCastException instead.
        /// </summary>
        private T GetImageResourceSync<T>(ResourceKey resourceKey, Func<ImageResource, T> getter)
        {
            lock (_readlock)
            {
                if (Locate(resourceKey) is ImageResource imageResource)
                {
                    return getter(imageResource);
                }

                throw new InvalidCastException("Resource is not image.");
            }
        }

        public bool IsEmpty => _resourceMap.Count == 0;

        /// <summary>
        /// Resolves handle to inner key to pooled resource. LocateInnerKey already throws for a
        /// missing handle, so this exception covers an empty inner key or one absent from the pool.
        /// </summary>
        private IResource Locate(ResourceKey resourceKey)
        {
            var innerKey = LocateInnerKey(resourceKey);
            if (innerKey.IsEmpty || !_memoryPool.TryGetValue(innerKey, out var res))
            {
                throw new ArgumentException("Failed to locate image by given key", nameof(resourceKey));
            }

            return res;
        }

        /// <summary>
        /// Example: handles K1 and K2 both map to inner key 5. Remove(K1) leaves one reference, so
        /// the image stays; Remove(K2) drops the count to 0 and evicts it. An unknown handle throws
        /// before anything is removed.
        /// </summary>
        public void Remove(ResourceKey resource)
        {
            var innerKey = LocateInnerKey(resource);
            _resourceMap.Remove(resource);

            // The count is taken after this handle's entry is gone, so 0 means no other handle
            // uses the pooled resource.
            if (GetRefCount(innerKey) > 0)
            {
                // no need to remove because this resource is used by other instances
                return;
            }

            _memoryPool.TryRemove(innerKey, out var _);
        }

        public int Size => _memoryPool.Count;

        public ICollection<InnerKey> KeysInPool => _memoryPool.Keys;

        internal int GetRefCount_ForTests(InnerKey innerKey) => GetRefCount(innerKey);

        /// <summary>
        /// Both counters return to 0, so keys created afterwards start again at 1 and can equal
        /// keys issued before the clear.
        /// </summary>
        public void Clear()
        {
            _memoryPool.Clear();
            _resourceMap.Clear();
            _lastKeyId = _lastInnerKey = 0;
        }

        public void WriteResourceData(
            BinaryWriter writer,
            short fileVersion,
            InnerKey resourceKey)
        {
            // Streams below version 4 get no resource record, so nothing is written.
            if (fileVersion < 4)
            {
                return;
            }

            if (resourceKey.IsEmpty)
            {
                throw new InvalidOperationException("Incorrect resource key, failed to save resource to stream");
            }

            // Record layout: the resource canvas tag as a short, the inner id, the number of
            // handles mapped to it, then the image payload if the id is still pooled.
            var refCount = GetRefCount(resourceKey);
            writer.Write((short)GrapeCity.ActiveReports.Document.Section.CanvasType.Resource);
            writer.Write(resourceKey.Id);
            writer.Write(refCount);
            if (_memoryPool.TryGetValue(resourceKey, out var resource))
            {
                ((ImageResource)resource).Write(writer);
            }
        }

        /// <summary>
        /// Reading starts at the inner id. The short tag that WriteResourceData writes first is not
        /// read here.
        /// </summary>
        public void ReadResourceData(BinaryReader reader)
        {
            var innerKeyId = reader.ReadInt32();
            var refCount = reader.ReadInt32();

            var innerKey = new InnerKey(innerKeyId);
            // Raising the counter to the largest loaded id keeps later Add calls from issuing an
            // id a loaded entry already holds.
            if (innerKeyId > _lastInnerKey)
            {
                _lastInnerKey = innerKeyId;
            }

            // The image bytes are consumed even when TryAdd finds the id already pooled; in that
            // case the existing entry is kept.
            _memoryPool.TryAdd(innerKey, ImageResource.Read(reader));
        }

        /// <summary>
        /// Only the inner id is in the stream. The returned handle is freshly created, so handle
        /// values differ from the ones used when saving.
        /// </summary>
        public ResourceKey ReadResourceKey(BinaryReader reader)
        {
            var innerKeyId = reader.ReadInt32();
            var innerKey = new InnerKey(innerKeyId);

            var key = CreateNewKey();
            // The counter is raised here too, so it also covers ids seen only through key records.
            if (innerKeyId > _lastInnerKey)
            {
                _lastInnerKey = innerKeyId;
            }

            _resourceMap.Add(key, innerKey);
            return key;
        }

        /// <summary>
        /// Throws for an unknown handle. Two handles sharing an image write the same inner id,
        /// which ReadResourceKey maps back to one pool entry.
        /// </summary>
        public void WriteResourceKey(BinaryWriter writer, ResourceKey key)
        {
            var innerKey = LocateInnerKey(key);
            writer.Write(innerKey.Id);
        }

        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Copies the instance of IResource resource from current storage to the targetStorage
        /// </summary>
        /// <param name="key">Key of the resource to be copied onto targetStorage</param>
        /// <param name="targetStorage">Target storage where resource to be copied to.</param>
        public ResourceKey CloneResource(ResourceKey key, ResourceManager targetStorage)
        {
            if (targetStorage == null)
            {
                throw new ArgumentNullException(nameof(targetStorage));
            }

            if (targetStorage == this)
            {
                throw new ArgumentException("Cannot copy resource onto itself", nameof(targetStorage));
            }

            // Locate throws for an unknown key. The clone shares the source's Image object, so the
            // target deduplicates it like any other Add and returns a new handle. Only this
            // manager's lock is held, not the target's.
            lock (_readlock)
            {
                var resource = Locate(key);
                return resource == null ? ResourceKey.Empty : targetStorage.Add((IResource)resource.Clone());
            }
        }

        internal InnerKey LocateInnerKey(ResourceKey key)
        {
            if (_resourceMap.TryGetValue(key, out var innerKey))
            {
                return innerKey;
            }

            throw new ArgumentException("Specified resource is not found", nameof(key));
        }

        /// <summary>
        /// Linear scan of the pool. If several entries match, whichever the enumeration reaches
        /// first is returned.
        /// </summary>
        private static InnerKey LocateResourceByReference(IResource resource, IEnumerable<KeyValuePair<InnerKey, IResource>> list)
        {
            foreach (var kvp in list)
            {
                if (kvp.Value.ReferenceEquals(resource))
                {
                    return kvp.Key;
                }
            }

            return InnerKey.Empty;
        }

        private static InnerKey LocateResource(IResource resource, IEnumerable<KeyValuePair<InnerKey, IResource>> list)
        {
            foreach (var kvp in list)
            {
                if (kvp.Value.Equals(resource))
                {
                    return kvp.Key;
                }
            }

            return InnerKey.Empty;
        }

        /// <summary>
        /// Counts map values equal to the inner key by scanning every handle, so Remove and
        /// WriteResourceData cost grows with the number of handles.
        /// </summary>
        private int GetRefCount(InnerKey resource)
        {
            return _resourceMap.Values.Count(resource.Equals);
        }

        /// <summary>
        /// Store image and use content byte array as a unique identifier for the image
        /// </summary>
        internal sealed class ImageResource : IResource, ICloneable, IEquatable<ImageResource>
        {
            /// <summary>
            /// TypeName holds one of these two names, and it selects the serialized layout used in
            /// Write and Read.
            /// </summary>
            public const string MetafileTypeName = "System.Drawing.Imaging.Metafile";

            public const string BitmapTypeName = "System.Drawing.Bitmap";

            public GrapeCity.ActiveReports.Document.Drawing.Image Image { get; }

            public string AssemblyName { get; }

            public string TypeName { get; }

            public Guid ImageFormatGuid { get; }

            public bool IsMetafile => TypeName.Equals(MetafileTypeName);

            internal byte[] UniqueIdentifier => Image.UniqueIdentifier;

            public ImageResource(GrapeCity.ActiveReports.Document.Drawing.Image image)
            {
                Image = image;
                // Every image built through this constructor gets this fixed assembly name.
                // TypeName becomes the metafile name for WMF and EMF formats and the bitmap name
                // for every other format.
                AssemblyName = "System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51";
                ImageFormatGuid = image.RawFormat.Guid;
                TypeName = ImageFormatGuid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Wmf.Guid ||
                           ImageFormatGuid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf.Guid
                    ? MetafileTypeName
                    : BitmapTypeName;
            }

            public ImageResource(GrapeCity.ActiveReports.Document.Drawing.Image image, string assemblyName, string typeName, Guid imageFormatGuid)
            {
                Image = image;
                AssemblyName = assemblyName;
                TypeName = typeName;
                ImageFormatGuid = imageFormatGuid;
            }

            // copy constructor
            private ImageResource(ImageResource other)
                : this(other.Image, other.AssemblyName, other.TypeName, other.ImageFormatGuid)
            {
            }

            public void Write(BinaryWriter writer)
            {
                writer.Write(AssemblyName);
                writer.Write(TypeName);

                // Metafiles carry their format guid ahead of the data because Read needs it to
                // load them. Bitmaps are written as data alone, and Read takes their format from
                // the loaded image.
                if (IsMetafile)
                {
                    GuidSerializer.Save(writer, ImageFormatGuid);
                    BinaryStreamExtensions.WriteArray(writer, Image.Data);
                }
                else
                {
                    BinaryStreamExtensions.WriteData(writer, Image.Data);
                }
            }

            public static ImageResource Read(BinaryReader reader)
            {
                var assemblyName = reader.ReadString();
                // An empty or null name throws a plain Exception before any image data is read.
                if (string.IsNullOrEmpty(assemblyName))
                {
                    throw new Exception("Invalid assemblyName");
                }

                var typeName = reader.ReadString();
                if (string.IsNullOrEmpty(typeName))
                {
                    throw new Exception("Invalid typeName");
                }

                if (typeName.Equals(MetafileTypeName))
                {
                    var formatGuid = GuidSerializer.Load(reader);
                    var image = GrapeCity.ActiveReports.Document.Drawing.Image.RdfReadMetafile(reader, formatGuid);
                    return new ImageResource(image, assemblyName, typeName, formatGuid);
                }

                var img = GrapeCity.ActiveReports.Document.Drawing.Image.RdfRead(reader, true);
                return new ImageResource(img, assemblyName, typeName, img.RawFormat.Guid);
            }

            public bool ReferenceEquals(ImageResource otherImage)
            {
                // == on byte arrays compares references, so this is true only when both images
                // hold the very same array, not merely equal contents. A null Data on either side
                // gives false.
                return Image?.Data != null && otherImage?.Image?.Data != null &&
                       Image.Data == otherImage.Image.Data;
            }

            public bool ReferenceEquals(IResource resource)
            {
                var other = resource as ImageResource;
                return other != null && ReferenceEquals(other);
            }

            /// <summary>
            /// Compare If Images are the same
            /// </summary>
            /// <param name="otherImage"></param>
            public bool Equals(ImageResource otherImage)
            {
                // Value comparison is delegated to Image.Equals; Add uses it as its second lookup
                // step.
                return Image != null && otherImage != null &&
                       Image.Equals(otherImage.Image);
            }

            /// <summary>
            /// Compare If Objects are the same
            /// </summary>
            /// <param name="obj"></param>
            public override bool Equals(object obj)
            {
                var other = obj as ImageResource;
                return other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Standard ICloneable implementation
            /// </summary>
            public object Clone()
            {
                // The copy carries the same Image instance and metadata as the source.
                return new ImageResource(this);
            }
        }

        internal interface IResource : ICloneable
        {
            /// <summary>
            /// Add calls this on each pooled entry with the incoming resource as its first lookup
            /// step.
            /// </summary>
            bool ReferenceEquals(IResource resource);
        }
    }
}
