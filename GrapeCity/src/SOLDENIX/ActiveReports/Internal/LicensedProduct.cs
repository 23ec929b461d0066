using System;

namespace GrapeCity.ActiveReports.Internal
{
	internal abstract class LicensedProduct
	{
		public abstract Guid Guid { get; }

		public abstract string Name { get; }

		public abstract Version Version { get; }

		/// <summary>
		/// Gets a value indicating whether to allow the license to exist in a library project.
		/// </summary>
		public virtual bool AllowLicenseInLibrary => false;

		/// <summary>
		/// Products are equal exactly when their Guids match; name and version are ignored.
		/// </summary>
		public override
		bool Equals(object obj)
		{
			return obj is LicensedProduct other && Guid == other.Guid;
		}

		public override
		int GetHashCode()
		{
			return Guid.GetHashCode();
		}
	}
}
