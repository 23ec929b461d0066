using System;

using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	/// <summary>
	/// Defines the provider (instance of class implements ISnapPointsProvider) of snap points that a report item exposes
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	internal sealed class SnapPointProviderAttribute : Attribute
	{
		/// <summary>
		/// Stored type is not checked here to implement ISnapPointsProvider.
		/// </summary>
		private readonly Type _providerType;

		/// <summary>
		/// Initializes a new instance of the SnapPointProviderAttribute class using the specified provider type.
		/// Type should implement ISnapPointsProvider interface
		/// </summary>
		/// <param name="providerType">A Type that represents the type of snap points provider. If type cannot be found System.TypeLoadException exception will be thrown</param>
		public SnapPointProviderAttribute(Type providerType)
		{
			if (providerType == null)
				throw new ArgumentNullException("providerType");
			_providerType = providerType;
		}

		/// <summary>
		/// Gets the type that implements ISnapPointsProvider interface
		/// </summary>
		public Type ProviderType
		{
			get { return _providerType; }
		}
	}
}
