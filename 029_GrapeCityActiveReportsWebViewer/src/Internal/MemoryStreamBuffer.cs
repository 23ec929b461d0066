using System.Collections.Concurrent;
using System.IO;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Keeps a document's rendered streams (pages, resources, exports) in memory by name (written from its callers,
	/// ReportingSettings.StoreTemporaryFilesInMemory; declared nowhere in the tree). A stream is stored when its writer is
	/// closed; reading a name never written gives null.
	/// </summary>
	internal sealed class MemoryStreamBuffer : IStreamBuffer
	{
		private readonly ConcurrentDictionary<string, byte[]> _streams = new ConcurrentDictionary<string, byte[]>();

		public Stream OpenRead(string name)
		{
			return _streams.TryGetValue(name, out var data) ? new MemoryStream(data, false) : null;
		}

		public Stream OpenWrite(string name)
		{
			return new StoringStream(data => _streams[name] = data);
		}

		private sealed class StoringStream : MemoryStream
		{
			private readonly System.Action<byte[]> _store;
			private bool _stored;

			public StoringStream(System.Action<byte[]> store)
			{
				_store = store;
			}

			protected override void Dispose(bool disposing)
			{
				if (!_stored)
				{
					_stored = true;
					_store(ToArray());
				}
				base.Dispose(disposing);
			}
		}
	}
}
