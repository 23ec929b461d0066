using System;
using System.IO;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Represents a resource that a <see cref="ResourceLocator"/> created.
	/// </summary>
	public struct Resource
	{
		private Stream _value;
		private Uri _parentUri;

		/// <summary>
		/// Gets a value that represents the input stream from which the <see cref="Resource"/>
		/// will be data loaded.
		/// </summary>
		/// <value>The stream this resource gets its value from.</value>
		public Stream Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Gets the parent URI of this resource.
		/// </summary>
		/// <value>The parent URI.</value>
		public Uri ParentUri
		{
			get { return _parentUri; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Resource"/> struct.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="parentUri">The parent URI.</param>
		public Resource(Stream stream, Uri parentUri)
		{
			_value = stream;
			_parentUri = parentUri;
		}
	}
}
