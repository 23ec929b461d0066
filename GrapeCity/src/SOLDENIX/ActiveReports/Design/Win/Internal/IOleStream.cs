/*
 * COM import of the structured-storage stream interface for reading, writing, seeking, resizing,
 * copying, locking regions, committing, reverting and cloning. A failing HRESULT becomes an
 * exception, and the member order must follow the vtable.
 */
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[ComImport]
	[Guid("0000000c-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IOleStream
	{
		/// <summary>
		/// SizeParamIndex 1 tells the marshaler that count gives the buffer length for both Read
		/// and Write.
		/// </summary>
		void Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, uint count, out uint bytesRead);

		void Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, uint count, out uint bytesWritten);

		void Seek(long offset, uint origin, out long newPosition);

		void SetSize(long newSize);

		void CopyTo(IOleStream destination, long count, out long bytesRead, out long bytesWritten);

		void Commit(uint commitFlags);

		void Revert();

		void LockRegion(long offset, long count, uint lockType);

		void UnlockRegion(long offset, long count, uint lockType);

		void Stat(out STATSTG statistics, uint statFlag);

		void Clone(out IOleStream stream);
	}
}
