/*
 * Owns one COM reference and releases it once with Marshal.ReleaseComObject, either on Dispose or
 * from the finalizer. After release the field is null, which is what IsDisposed reports.
 */
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal class ComWrapper : IDisposable
	{
		private object _na;

		protected ComWrapper(object unmanagedObject)
		{
			if (unmanagedObject == null)
			{
				throw new ArgumentNullException("unmanagedObject");
			}
			_na = unmanagedObject;
		}

		protected object UnmanagedObject
		{
			get
			{
				return _na;
			}
		}


		protected Type UnmanagedType
		{
			get
			{
				return this.UnmanagedObject.GetType();
			}
		}

		protected bool IsDisposed
		{
			get
			{
				return (_na == null);
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Setting the field to null makes repeated disposal a no-op and prevents a second
			// release.
			if (_na != null)
			{
				Marshal.ReleaseComObject(_na);
				_na = null;
			}
		}

		~ComWrapper()
		{
			Dispose(false);
		}
		#endregion
	}
}
