using System;

namespace CalroRenamics.JaldaFen.PdfEngine.PdfUtil
{
	/// <summary>
	/// Written for this tree from its caller (GdiTtfReader): owns a GDI object handle (such as the HFONT of
	/// Font.ToHfont) and deletes it when disposed or finalized.
	/// </summary>
	internal sealed class SafeGdiObject : IDisposable
	{
		private IntPtr _handle;

		private SafeGdiObject(IntPtr handle)
		{
			_handle = handle;
		}

		public static explicit operator SafeGdiObject(IntPtr handle)
		{
			return new SafeGdiObject(handle);
		}

		public static explicit operator IntPtr(SafeGdiObject gdiObject)
		{
			return gdiObject == null ? IntPtr.Zero : gdiObject._handle;
		}

		public void Dispose()
		{
			Release();
			GC.SuppressFinalize(this);
		}

		~SafeGdiObject()
		{
			Release();
		}

		private void Release()
		{
			if (_handle != IntPtr.Zero)
			{
				PdfUnsafe.DeleteObject(_handle);
				_handle = IntPtr.Zero;
			}
		}
	}
}
