namespace GrapeCity.CompoundDocument
{
	/// <summary>
	/// Interface that represents a Sharp Compound Document Storage.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IStorage : System.IDisposable
	{
		#region New Compound Document Code
		/// <summary>
		/// Creates a <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <param name="name">Name of the stream to create.</param>
		/// <returns>New instance of a stream.</returns>
		System.IO.Stream CreateStream(string name);

		/// <summary>
		/// Opens a <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <param name="name">Name of the stream to open.</param>
		/// <returns>New instance of a stream.</returns>
		System.IO.Stream OpenStream(string name);

		/// <summary>
		/// Opens a <see cref= "System.IO.Stream" />.
		/// </summary>
		/// <param name="name">Name of the stream to open.</param>
		/// <param name="readOnly">If set to true the user can only read the stream.</param>
		/// <returns>New instance of a <see cref= "System.IO.Stream" />.</returns>
		System.IO.Stream OpenStream(string name, bool readOnly);

		/// <summary>
		/// Creates a storage.
		/// </summary>
		/// <param name="name">Name of the storage to create.</param>
		/// <returns>New instance of a child storage.</returns>
		IStorage CreateStorage(string name);

		/// <summary>
		/// Opens a storage.
		/// </summary>
		/// <param name="name">Name of the storage to open.</param>
		/// <returns>New instance of a child storage.</returns>
		IStorage OpenStorage(string name);

		/// <summary>
		/// Opens a storage.
		/// </summary>
		/// <param name="name">Name of the storage to open.</param>
		/// <param name="readOnly">If set to true the user can only read the storage.</param>
		/// <returns>New instance of a child storage.</returns>
		IStorage OpenStorage(string name, bool readOnly);

		/// <summary>
		/// Gets the stream names.
		/// </summary>
		/// <returns>Array with all the stream names in the current storage.</returns>
		string[] GetStreams();

		/// <summary>
		/// Gets the storage names.
		/// </summary>
		/// <returns>Array with all the storage names in the current storage.</returns>
		string[] GetStorages();

		/// <summary>
		/// Closes the current storage.
		/// </summary>
		void Close();

		/// <summary>
		/// Writes the current storage to a stream.
		/// </summary>
		/// <param name="stream">The stream to use for the writing.</param>
		void WriteToStream(System.IO.Stream stream);
		#endregion
	}
}
