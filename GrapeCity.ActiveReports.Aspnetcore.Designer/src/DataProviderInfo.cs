using System;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer
{
	/// <summary>
	/// Represents information about a data provider.
	/// </summary>
	[Obsolete]
	public struct DataProviderInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataProviderInfo"/> struct.
		/// </summary>
		/// <param name="invariantName">The name that is used to identify a data provider.</param>
		/// <param name="assemblyQualifiedName">
		/// The fully qualified name of a type that represents a data provider.
		/// The type should be derived from <see cref="System.Data.Common.DbProviderFactory"/>.
		/// </param>
		/// <param name="adapterAssemblyQualifiedName">
		/// The fully qualified name of a type that represents a data provider built with old Microsoft syntax.
		/// The type should be derived from <see cref="System.Data.Common.DbProviderFactory"/>.
		/// The parameter is required when the library does not support the data provider; the specified type is then proxying calls to the provider type.
		/// </param>
		public DataProviderInfo(string invariantName, string assemblyQualifiedName, string adapterAssemblyQualifiedName = null)
		{
			// An empty string is rejected the same as null, and both raise ArgumentNullException.
			if (string.IsNullOrEmpty(invariantName))
			{ throw new ArgumentNullException(nameof(invariantName)); }

			// The provider type name is mandatory; the adapter type name may stay null.
			if (string.IsNullOrEmpty(assemblyQualifiedName))
			{ throw new ArgumentNullException(nameof(assemblyQualifiedName)); }

			// The fields are readonly, so a value is fixed once built. A default instance of the
			// struct holds null in every field.
			InvariantName = invariantName;
			AssemblyQualifiedName = assemblyQualifiedName;
			AdapterAssemblyQualifiedName = adapterAssemblyQualifiedName;
		}

		/// <summary>
		/// Gets the name that is used to identify a data provider.
		/// </summary>
		public readonly string InvariantName;
		/// <summary>
		/// Gets the fully qualified name of a type that represents a data provider.
		/// The type should be derived from <see cref="System.Data.Common.DbProviderFactory"/>.
		/// </summary>
		public readonly string AssemblyQualifiedName;
		/// <summary>
		/// Gets the fully qualified name of a type that represents a data provider built with old Microsoft syntax.
		/// The type should be derived from <see cref="System.Data.Common.DbProviderFactory" />.
		/// The parameter is required when the library does not support the data provider; the specified type is then proxying calls to the provider type.
		/// </summary>
		public readonly string AdapterAssemblyQualifiedName;
	}
}
