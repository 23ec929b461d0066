/*
 * Finds a data provider description by invariant name and turns it into a DbProviderFactory
 * through reflection. GetFactory returns null for an empty name or an entry without an invariant
 * name. GetDataProviderFactory resolves the assembly-qualified type name, loading the named
 * assembly once if the type is not yet visible. It then prefers a static Instance value over
 * creating a new object.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	static public class DataProviderFactories
	{
		/// <see cref="Core.Rendering.Data.DataBaseTools.GetFactory(string)"/>
		static public DbProviderFactory GetFactory(string providerName, DataProviderInfo[] dataProviders)
		{
			if (string.IsNullOrEmpty(providerName))
				return null;

			var providerInfo = dataProviders.Get(providerName);
			// An entry with no invariant name yields no factory.
			if (providerInfo.InvariantName == null)
				return null;

			return providerInfo.GetDataProviderFactory();
		}

		static internal DbProviderFactory GetDataProviderFactory(this DataProviderInfo info)
		{
			var typeName = info.AssemblyQualifiedName;
			// the provider type could not be resolved
			if (string.IsNullOrEmpty(typeName))
				return null;

			// Passing false makes an unresolved name return null instead of throwing, which lets
			// the assembly load below get its one retry.
			var factoryType = Type.GetType(typeName, false);
			if (factoryType == null)
			{
				// For "Type, Assembly, Version=..." the text between the first and second commas
				// is taken as the assembly name. Assembly.Load throws if that assembly cannot be
				// found.
				Assembly.Load(new AssemblyName(typeName.Split(',')[1]));
				factoryType = Type.GetType(typeName, false);
				if (factoryType == null)
					return null;
			}

			// null when the provider type could not be initialized or is not a DbProviderFactory
			return StaticValueReflection.GetStaticVal<DbProviderFactory>(factoryType, "Instance")
				?? Activator.CreateInstance(factoryType) as DbProviderFactory;
		}

		static public DataProviderInfo Get(this IEnumerable<DataProviderInfo> dataProviders, string name)
		{
			// The match is exact and case-sensitive, and the first of several entries with the
			// same name wins.
			return dataProviders.FirstOrDefault(x => string.Equals(name, x.InvariantName, StringComparison.InvariantCulture));
		}
	}
}
