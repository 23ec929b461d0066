using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a unique identifier that refers to a node of data.
	/// </summary>
	public readonly record struct ScopeKey
	{
		/// <summary>
		/// Initializes a new instance of<see cref="ScopeKey"/> struct.
		/// </summary>
		/// <param name="Path">The path of this scope key.</param>
		public ScopeKey(string Path)
		{
			_path = Path;
		}

		private readonly string _path;
		/// <summary>
		/// Returns the scope path.
		/// </summary>
		public string Path
		{
			get => _path;
			init => _path = value;
		}

		/// <summary>
		/// Creates a <see cref="ScopeKey"/> struct from the string.
		/// </summary>
		/// <param name="scopeString">The string to create scope key from.</param>
		/// <returns>A new <see cref="ScopeKey"/> created from the string.</returns>
		public static implicit operator ScopeKey(string scopeString)
		{
			// Conversion from a null string throws, while the constructor accepts null.
			return new ScopeKey(scopeString ?? throw new ArgumentNullException(nameof(scopeString)));
		}

		/// <summary>
		/// Creates a sub key from the index and the parent key.
		/// </summary>
		/// <param name="scopeKey">The parent key.</param>
		/// <param name="index">The index of the sub node.</param>
		/// <returns>A sub key created from the index and the parent key.</returns>
		public static ScopeKey operator +(ScopeKey scopeKey, int index)
		{
			// A null or empty parent gives just the index; otherwise indexes are joined by commas.
			// Parent "0,2" plus 5 gives "0,2,5".
			return new ScopeKey(string.IsNullOrEmpty(scopeKey.Path) ? index.ToString() : $"{scopeKey.Path},{index}");
		}

		/// <summary>
		/// Creates a sub key from the index and the parent key.
		/// </summary>
		/// <param name="scopeKey">The parent key.</param>
		/// <param name="index">The index of the sub node.</param>
		/// <returns>A sub key created from the index and the parent key, or null if <paramref name="scopeKey"/> is null.</returns>
		public static ScopeKey? operator +(ScopeKey? scopeKey, int index) => scopeKey.HasValue ? scopeKey.Value + index : null;

		/// <summary>
		/// Returns the scope path string.
		/// </summary>
		public override string ToString()
		{
			// A default key has a null path, so this returns an empty string instead.
			return Path ?? string.Empty;
		}

		/// <summary>
		/// Deconstructs the scope key into its path.
		/// </summary>
		/// <param name="Path">The scope path.</param>
		public void Deconstruct(out string Path)
		{
			Path = this.Path;
		}

		/// <summary>
		/// Replaces the record's own member printing so ToString-style output lists only the Path.
		/// </summary>
		private bool PrintMembers(System.Text.StringBuilder builder)
		{
			builder.Append("Path = ");
			builder.Append(Path);
			return true;
		}
	}
}
