using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// Provides class for data provider info.
	/// </summary>
	public static class DataProviderTypeExtension
	{
		/// <summary>
		/// Gets static property or field value.
		/// </summary>
		/// <typeparam name="T">Type</typeparam>
		/// <param name="dataProviderFactoryType">Data provider factory type.</param>
		/// <param name="propFldName">Name of property or field.</param>
		/// <returns>Value of property or field.</returns>
		public static T GetStaticVal<T>(this Type dataProviderFactoryType, string propFldName)
		{
			// Only a public static property is looked up first. Its value is returned only when
			// its type can be assigned to T; otherwise the lookup falls through to a field of the
			// same name.
			PropertyInfo prop = dataProviderFactoryType.GetProperty(propFldName, BindingFlags.Public | BindingFlags.Static);
			if (prop != null && typeof(T).IsAssignableFrom(prop.PropertyType))
				return (T)prop.GetValue(null);
			// A public static field is the fallback when no matching property exists or its type
			// does not fit T.
			FieldInfo fld = dataProviderFactoryType.GetField(propFldName, BindingFlags.Public | BindingFlags.Static);
			if (fld != null && typeof(T).IsAssignableFrom(fld.FieldType))
				return (T)fld.GetValue(null);
			// A missing member or a type mismatch gives default(T), null for reference types,
			// instead of throwing.
			return default(T);
		}
	}
}
