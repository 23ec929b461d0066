using System;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Tells whether an ADO.NET object comes from a data provider's assembly (declared nowhere; written from its
	/// callers, DbDataSource and ChartControl, which take a command only from the provider they name).
	/// </summary>
	internal static class AssemblyMatcher
	{
		public static bool IsFromAssemblyOf(object instance, DataProviderInfo dataProvider)
		{
			if (instance == null || string.IsNullOrEmpty(dataProvider.AssemblyQualifiedName))
				return false;
			var providerType = Type.GetType(dataProvider.AssemblyQualifiedName, false);
			return providerType != null && providerType.Assembly == instance.GetType().Assembly;
		}
	}
}
