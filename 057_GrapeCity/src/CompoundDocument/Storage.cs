using System.IO;
using System.ComponentModel;

namespace GrapeCity.CompoundDocument
{
	/// <summary>
	/// Wraps a static object that is an implementation of CompoundDocumentImp class
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Storage
	{
		private Storage()
		{
		}
		/// <summary>
		/// One shared implementation serves every call, so all storages go through the same static
		/// instance.
		/// </summary>
		private static readonly CompoundDocumentImp Imp = new ManagedCompoundDocumentImp();

		#region Creation and Opening Functions

		#region CreateStorage
		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public static IStorage CreateStorage(string filename)
		{
			return Imp.CreateStorage(filename);
		}
		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public static IStorage CreateStorage()
		{
			return Imp.CreateStorage();
		}
		#endregion

		#region OpenStorage
		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public static IStorage OpenStorage(string filename)
		{
			return Imp.OpenStorage(filename);
		}
		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public static IStorage OpenStorage(Stream inputStream)
		{
			return Imp.OpenStorage(inputStream);
		}
		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public static IStorage OpenStorage(string filename, bool readOnly)
		{
			return Imp.OpenStorage(filename, readOnly);
		}
		#endregion
		#endregion
	}
}
