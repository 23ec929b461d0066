using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
    using Drawing = GrapeCity.ActiveReports.Document.Drawing;

    /// <summary>
    /// A unified storage for all types of loaded resources (images...)
    /// </summary>
    internal sealed class ResourceManager : IDisposable
    {
        /// <summary>
        /// Shared pool of distinct resources; several public keys in the resource map may point at
        /// the same inner key, and a pool entry lives while at least one does.
        /// </summary>
        private readonly ConcurrentDictionary<InnerKey, IResource> _memoryPool;
        /// <summary>
        /// Maps every public key handed out to its pool entry; not thread-safe, so adds and removes
        /// must not run concurrently with each other.
        /// </summary>
        private readonly Dictionary<ResourceKey, InnerKey> _resourceMap;
        /// <summary>
        /// Public keys and inner keys are numbered independently; both start at 1 because the
        /// counters are incremented before use.
        /// </summary>
        private long _lastKeyId;
        private long _lastInnerKey;
        private readonly object _readlock = new object();

        /// <summary>
        /// Initializes new instance of the <see cref="ResourceManager"/>
        /// </summary>
        public ResourceManager()
        {
            _memoryPool = new ConcurrentDictionary<InnerKey, IResource>();
            _resourceMap = new Dictionary<ResourceKey, InnerKey>();
        }

        /// <summary>
        /// Stores to resource manager and returns new resource key
        /// </summary>
        /// <returns>Returns unique key for the new resource</returns>
        public ResourceKey Add(Drawing.Image image)
        {
            var imageResource = new ImageResource(image);
            return Add(imageResource);
        }


        /// <summary>
        /// Stores to resource manager and returns new resource key
        /// </summary>
        /// <returns>Returns unique key for the new resource</returns>
        public ResourceKey Add(IResource resource)
        {
            return Add(resource, CreateNewKey());
        }

        /// <summary>
        /// Always records a new public key, even when the resource is already pooled, so each Add
        /// call needs its own matching Remove.
        /// </summary>
        private ResourceKey Add(IResource resource, ResourceKey key)
        {
            //first try to find the same resource by reference
            var inner = LocateResourceByReference(resource, _memoryPool);

            // Reference lookup first because it only compares data arrays by identity; the
            // equality scan afterwards catches identical pictures held in separate arrays.
            if (inner.IsEmpty) //try to lookup the whole storage
            {
                inner = LocateResource(resource, _memoryPool);

                if (inner.IsEmpty) //not found => create new resource
                {
                    // Inner ids come from the same counter that loaded documents raise, so new ids
                    // never collide with ids read from a file.
                    var innerKey = new InnerKey((int)Interlocked.Increment(ref _lastInnerKey));
                    _memoryPool.TryAdd(innerKey, resource);
                    inner = innerKey;
                }
            }

            // Dictionary.Add throws if the key is already mapped, which only happens if a caller
            // reuses a key.
            _resourceMap.Add(key, inner);

            return key;
        }

        /// <summary>
        /// Creates a new unique resource key
        /// </summary>
        /// <returns>Returns new instance of the <see cref="ResourceKey"/></returns>
        private ResourceKey CreateNewKey()
        {
            return ResourceKey.Create((int)Interlocked.Increment(ref _lastKeyId));
        }

        /// <summary>
        /// Gets the content of image resource by the given key
        /// </summary>
        /// <param name="resourceKey">The <see cref="ResourceKey"/> to retrieve the image from resource manager</param>
        public MemoryStream GetImageStream(ResourceKey resourceKey)
        {
            return this.GetImageResourceSync(resourceKey, imageResource => new MemoryStream(imageResource.Image.Data));
        }

        /// <summary>
        /// Gets the content of image resource by the given key
        /// </summary>
        /// <param name="resourceKey">The <see cref="ResourceKey"/> to retrieve the image from resource manager</param>
        public byte[] GetImageBytes(ResourceKey resourceKey)
        {
            return this.GetImageResourceSync(resourceKey, imageResource => imageResource.Image.Data);
        }

        /// <summary>
        /// Runs the getter under the read lock so a clone or read does not see a half-updated entry
        /// while another reader is busy.
        /// </summary>
        private T GetImageResourceSync<T>(ResourceKey resourceKey, Func<ImageResource, T> getter)
        {
            lock (_readlock)
            {
                if (Locate(resourceKey) is ImageResource imageResource)
                {
                    return getter(imageResource);
                }
                else
                {
                    // Reached only when the entry exists but is not an image; an unknown key
                    // throws ArgumentException inside Locate instead.
                    throw new InvalidCastException("Resource is not image.");
                }
            }
        }

        /// <summary>
        /// Gets value indicating whether resource storage is empty
        /// </summary>
        public bool IsEmpty => _resourceMap.Count == 0;

        /// <summary>
        /// Locates resource in storage by the given key
        /// </summary>
        private IResource Locate(ResourceKey resourceKey)
        {
            var innerKey = LocateInnerKey(resourceKey);

            if (innerKey.IsEmpty || !_memoryPool.TryGetValue(innerKey, out var resource))
                throw new ArgumentException("Failed to locate image by given key", nameof(resourceKey));

            return resource;
        }

        /// <summary>
        /// Removes resource by the given resource key
        /// </summary>
        /// <param name="resource">The <see cref="ResourceKey"/> to remove resource by</param>
        public void Remove(ResourceKey resource)
        {
            // Looked up before removal so the inner key is still known after the mapping is gone;
            // an unknown key throws here and nothing is removed.
            var innerKey = LocateInnerKey(resource);
            _resourceMap.Remove(resource);

            // Other public keys still share this entry, so the pooled resource is kept.
            if (GetRefCount(innerKey) > 0)
                return;

            _memoryPool.TryRemove(innerKey, out var _);
        }

        /// <summary>
        /// Gets a count of resources in the memory storage
        /// </summary>
        public int Size => _memoryPool.Count;

        public ICollection<InnerKey> KeysInPool => _memoryPool.Keys;

        internal int GetRefCount_ForTests(InnerKey innerKey) => GetRefCount(innerKey);

        /// <summary>
        /// Removes all resources from the underlaying memory storage
        /// </summary>
        public void Clear()
        {
            _memoryPool.Clear();
            _resourceMap.Clear();

            // Counters restart at zero, so keys issued before Clear must not be used afterwards;
            // they may match new, unrelated entries.
            _lastKeyId = _lastInnerKey = 0;
        }

        /// <summary>
        /// Writes the referenced image data to the specified Binary Writer object
        /// </summary>
        /// <param name="writer">The <see cref="BinaryWriter"/> to write data to</param>
        /// <param name="fileVersion">The version of the file attribute.</param>
        /// <param name="resourceKey">The <see cref="InnerKey"/> to retrieve the image from resource manager</param>
        public void WriteResourceData(BinaryWriter writer, short fileVersion, InnerKey resourceKey)
        {
            // Files older than version 4 carry no resource section, so nothing is written for
            // them.
            if (fileVersion < 4)
                return;
            if (resourceKey.IsEmpty)
                throw new InvalidOperationException("Incorrect resource key, failed to save resource to stream");
            // Counted across all public keys currently mapped to this inner key.
            var refCount = GetRefCount(resourceKey);

            writer.Write((short)0x28);  //Image resource tag
            writer.Write(resourceKey.Id);//resourceKey
            // Readers skip this value; the count is rebuilt from the keys read back.
            writer.Write(refCount);     //reference count (backward compatibility only)
            //write image
            if (_memoryPool.TryGetValue(resourceKey, out var resource))
                ((ImageResource)resource).Write(writer);
        }

        /// <summary>
        /// Reads the referenced resource data from the specified Binary Reader object
        /// </summary>
        /// <param name="reader">The <see cref="BinaryReader"/> to read data from</param>
        public void ReadResourceData(BinaryReader reader)
        {
            // Field order must match WriteResourceData after the tag: id, reference count, then
            // image.
            var resourceKey = reader.ReadInt32();
            reader.ReadInt32(); //skip reference count
            var innerKey = new InnerKey(resourceKey);
            // Raise the inner counter past every loaded id so later Add calls do not reuse one.
            if (resourceKey > _lastInnerKey)
                _lastInnerKey = resourceKey;

            // TryAdd keeps the first entry when an id repeats, and the second image is discarded.
            _memoryPool.TryAdd(innerKey, ImageResource.Read(reader));
        }

        /// <summary>
        /// Reads key stored in binary file, maps a new key to the corresponding resource and returns the new key.
        /// </summary>
        /// <param name="reader">The <see cref="BinaryReader"/> to create resource key from</param>
        public ResourceKey ReadResourceKey(BinaryReader reader)
        {
            // The stored value is an inner key; a fresh public key is issued so keys from several
            // loaded parts can point to one pooled image without clashing.
            var resourceKey = reader.ReadInt32();
            var innerKey = new InnerKey(resourceKey);
            var resourceNewKey = CreateNewKey(); //create new key to avoid duplicates
            if (resourceKey > _lastInnerKey)
                _lastInnerKey = resourceKey;

            // The pool entry may not be loaded yet; the mapping only stores the id, and Locate
            // fails until ReadResourceData adds the entry.
            _resourceMap.Add(resourceNewKey, innerKey);
            return resourceNewKey;
        }

        /// <summary>
        /// Writes the resource key to the specified Binary Writer object
        /// </summary>
        /// <param name="writer">The <see cref="BinaryWriter"/> to write data to</param>
        /// <param name="key">The <see cref="ResourceKey"/> to retrieve the image from resource manager</param>
        public void WriteResourceKey(BinaryWriter writer, ResourceKey key)
        {
            var resourceKey = LocateInnerKey(key);
            writer.Write(resourceKey.Id);
        }

        /// <summary>
        /// Clears all resources in the resource manager
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Clones the resource to another storage by the specified key
        /// </summary>
        /// <param name="key">The <see cref="ResourceKey"/> to retrieve the resource from resource manager</param>
        /// <param name="targetStorage">The <see cref="ResourceManager"/> to clone resource into</param>
        /// <returns>The new <see cref="ResourceKey"/> of cloned resource</returns>
        public ResourceKey CloneResource(ResourceKey key, ResourceManager targetStorage)
        {
            if (targetStorage == null)
                throw new ArgumentNullException(nameof(targetStorage));

            if (targetStorage == this)
                throw new ArgumentException("Cannot copy resource onto itself", nameof(targetStorage));

            // Holding this manager's lock only guards reading the source; the target's map is
            // updated without its own lock.
            lock (_readlock)
            {
                var resource = Locate(key);

                // Locate throws rather than returning null, so the empty key is never returned in
                // practice.
                return resource == null
                    ? ResourceKey.Empty
                    : targetStorage.Add((IResource)resource.Clone());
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

        private static InnerKey LocateResourceByReference(IResource resource, IEnumerable<KeyValuePair<InnerKey, IResource>> list)
        {
            foreach (var pair in list)
            {
                if (pair.Value.ReferenceEquals(resource))
                    return pair.Key;
            }
            return InnerKey.Empty;
        }

        private static InnerKey LocateResource(IResource resource, IEnumerable<KeyValuePair<InnerKey, IResource>> list)
        {
            foreach (var pair in list)
            {
                if (pair.Value.Equals(resource))
                    return pair.Key;
            }
            return InnerKey.Empty;
        }

        /// <summary>
        /// Linear scan over every mapping; cost grows with the number of public keys.
        /// </summary>
        private int GetRefCount(InnerKey resource)
        {
            return _resourceMap.Values.Count(resource.Equals);
        }


        /// <summary>
        /// Represents unified resource interface
        /// </summary>
        internal interface IResource : ICloneable
        {
            bool ReferenceEquals(IResource resource);
        }

        /// <summary>
        /// Wraps a drawing image with the type information stored beside it in the binary format.
        /// </summary>
        internal sealed class ImageResource : IResource, ICloneable, IEquatable<ImageResource>
        {
            public Drawing.Image Image { get; }
            public string AssemblyName { get; }
            public string TypeName { get; }
            public Guid ImageFormatGuid { get; }

            public const string MetafileTypeName = "System.Drawing.Imaging.Metafile";
            public const string BitmapTypeName = "System.Drawing.Bitmap";

            /// <summary>
            /// Decides the write layout: metafiles carry a format header before their bytes,
            /// bitmaps do not.
            /// </summary>
            public bool IsMetafile => TypeName.Equals(MetafileTypeName);

            internal byte[] UniqueIdentifier => Image.UniqueIdentifier;

            public ImageResource(Drawing.Image image)
            {
                Image = image;
                AssemblyName = "System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51";
                ImageFormatGuid = image.RawFormat.Guid;
                // Only WMF and EMF are stored under the metafile type name; every other raw format
                // is saved as a bitmap.
                TypeName = ImageFormatGuid == Drawing.Imaging.ImageFormat.Wmf.Guid || ImageFormatGuid == Drawing.Imaging.ImageFormat.Emf.Guid ? MetafileTypeName : BitmapTypeName;
            }

            public ImageResource(Drawing.Image image, string assemblyName, string typeName, Guid imageFormatGuid)
            {
                Image = image;
                AssemblyName = assemblyName;
                TypeName = typeName;
                ImageFormatGuid = imageFormatGuid;
            }

            /// <summary>
            /// Clone shares the same image object, not a copy of its data.
            /// </summary>
            private ImageResource(ImageResource other)
                : this(other.Image, other.AssemblyName, other.TypeName, other.ImageFormatGuid)
            {
            }

            public void Write(BinaryWriter writer)
            {
                writer.Write(AssemblyName);
                writer.Write(TypeName);
                if (IsMetafile)
                {
                    Core.Document.Utilities.FileHeader.Save(writer, ImageFormatGuid);
                    Core.Document.Utilities.ImageDataWriter.WriteArray(writer, Image.Data);
                }
                else
                {
                    Core.Document.Utilities.ImageDataWriter.WriteData(writer, Image.Data);
                }

            }

            /// <summary>
            /// Reads the layout produced by Write: assembly name, type name, then format-specific
            /// image data.
            /// </summary>
            public static ImageResource Read(BinaryReader reader)
            {
                var assemblyName = reader.ReadString();
                if (string.IsNullOrEmpty(assemblyName))
                    throw new Exception("Invalid assemblyName");

                var typeName = reader.ReadString();
                if (string.IsNullOrEmpty(typeName))
                    throw new Exception("Invalid typeName");

                if (typeName.Equals(MetafileTypeName))
                {
                    var guid = Core.Document.Utilities.FileHeader.Load(reader);
                    var image = Drawing.Image.RdfReadMetafile(reader, guid);
                    return new ImageResource(image, assemblyName, typeName, guid);
                }
                else
                {
                    var image = Drawing.Image.RdfRead(reader, true);
                    return new ImageResource(image, assemblyName, typeName, image.RawFormat.Guid);
                }
            }

            public bool ReferenceEquals(ImageResource otherImage)
            {
                // False when this image has no data, even if the other one has none either.
                return Image?.Data != null ? ReferenceEquals(Image.Data, otherImage?.Image?.Data) : false;
            }

            public bool ReferenceEquals(IResource resource)
            {
                return resource is ImageResource image && ReferenceEquals(image);
            }

            public bool Equals(ImageResource otherImage)
            {
                return Image != null && otherImage != null ? Image.Equals(otherImage.Image) : false;
            }

            public override bool Equals(object obj)
            {
                return obj is ImageResource img && Equals(img);
            }

            public override int GetHashCode()
            {
                // Uses the reference hash, so equal resources hash differently; this type must not
                // be used as a dictionary key expecting value equality.
                return base.GetHashCode();
            }

            public object Clone()
            {
                return new ImageResource(this);
            }
        }
    }
}
