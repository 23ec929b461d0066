using System.IO;
using System.IO.Compression;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Stores each stream deflate-compressed in another buffer (written from its callers, ReportingSettings with
	/// UseCompression, and ReportHandlers.BufferResponse / PageRenderTask, which send the compressed bytes as they are to
	/// a client that accepts deflate; declared nowhere in the tree).
	/// </summary>
	internal sealed class DeflateStreamBuffer : IStreamBuffer, System.IDisposable
	{
		private readonly IStreamBuffer _inner;

		public DeflateStreamBuffer(IStreamBuffer inner)
		{
			_inner = inner;
		}

		public Stream OpenRead(string name)
		{
			var stream = _inner.OpenRead(name);
			return stream == null ? null : new DeflateStream(stream, CompressionMode.Decompress);
		}

		/// <summary>The stored (compressed) bytes, or null.</summary>
		public Stream OpenReadDeflate(string name)
		{
			return _inner.OpenRead(name);
		}

		public Stream OpenWrite(string name)
		{
			return new DeflateStream(_inner.OpenWrite(name), CompressionLevel.Fastest);
		}

		public void Dispose()
		{
			(_inner as System.IDisposable)?.Dispose();
		}
	}
}
