/*
 * Declares a read-only indexed collection contract and a choice between bitmap and metafile cache
 * formats.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Implementation
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IItemCollection<T>
	{
		int Count { get; }
		T this[int index] { get; }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CacheFormat
	{
		Bitmap,
		Metafile
	}
}
