using System.IO;

namespace GrapeCity.CompoundDocument
{
	/// <summary>
	/// The compound document implementation that <see cref="Storage"/> hands its calls to: creates
	/// and opens the root storage of an OLE compound file. Written from Storage's calls.
	/// </summary>
	internal abstract class CompoundDocumentImp
	{
		/// <summary>A new empty storage that <see cref="IStorage.Close"/> saves to the file.</summary>
		public abstract IStorage CreateStorage(string filename);

		/// <summary>A new empty storage kept in memory; save it with <see cref="IStorage.WriteToStream"/>.</summary>
		public abstract IStorage CreateStorage();

		public abstract IStorage OpenStorage(string filename);

		public abstract IStorage OpenStorage(Stream inputStream);

		public abstract IStorage OpenStorage(string filename, bool readOnly);
	}
}
