/*
 * Reads one setting by key from a newly built reporting configuration with the default provider
 * and returns it as a boolean, or null when it does not parse.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
	[Obsolete("This class is obsolete and can be removed in future.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ConfigurationHelper
	{
		[Obsolete("This field is obsolete and can be removed in future.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string UsePdfExportFilterKey = "UsePdfExportFilter";

		[Obsolete("This method is obsolete and can be removed in future.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Nullable<bool> GetConfigFlag(string key)
		{
			bool result;
			// A fresh configuration is created on every call; "true" or "False" parse in any case,
			// while "1" or "yes" give null.
			if (Boolean.TryParse(((IConfigurationManager)new ReportingConfiguration(new DefaultConfigurationProvider())).Settings[key], out result))
			{
				return result;
			}
			else
			{
				return null;
			}
		}
	}
}
