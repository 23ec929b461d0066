using System;
using System.IO;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	/// Member order sets the values 0 to 3. Reordering changes any value stored or compared as a
	/// number.
	/// </summary>
	public enum DocumentFormat
	{
		// ReSharper disable once InconsistentNaming
		Rpx,
		// ReSharper disable once InconsistentNaming
		Rdf,
		// ReSharper disable once InconsistentNaming
		Rdlx,
		// ReSharper disable once InconsistentNaming
		RdlxSnapshot
	}

	public interface ILoadableFromFileAndStream
	{
		void LoadFromFile(FileInfo f);
		void LoadFromStream(Stream s);
		void LoadFromStream(Stream s, Uri baseUri);
	}

	public interface IDocumentLoader
	{
		/// <summary>
		/// The loader pushes content into obj rather than returning a document. DocumentFormat
		/// reports which format it handles.
		/// </summary>
		void Load(ILoadableFromFileAndStream obj);
		DocumentFormat DocumentFormat { get; }
	}
}
