using System;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
	/// <summary>
	/// Key that identifies particular resource within pool.
	/// </summary>
	internal struct ResourceKey : IEquatable<ResourceKey>
	{
		/// <summary>
		/// The value -1 marks Empty; default(ResourceKey) holds 0 and is a valid, non-empty key.
		/// </summary>
		public static readonly ResourceKey Empty = new ResourceKey(-1);

		private readonly int _key;

		private ResourceKey(int key)
		{
			_key = key;
		}

		/// <summary>
		/// Whether this resource key is empty (<c>false</c> by default.)
		/// </summary>
		public bool IsEmpty => _key == -1;

		/// <summary>
		/// Create a new key.
		/// </summary>
		public static ResourceKey Create(int id)
		{
			// Create(-1) produces a key equal to Empty.
			return new ResourceKey(id);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ResourceKey))
				return false;
			var key = (ResourceKey)obj;
			return _key == key._key;
		}

		public bool Equals(ResourceKey other)
		{
			return other._key == _key;
		}

		public override int GetHashCode()
		{
			// Hash codes are taken directly from the id, which matches Equals comparing only the
			// id.
			return _key;
		}

		public override string ToString()
		{
			return IsEmpty ? "Empty" : _key.ToString();
		}
	}
}
