// The same filter stands as 077's BrowsableProperties (BrowsableProperties.cs, a copy with the same members): its callers use this class.
global using BrowsableProperties = GrapeCity.ActiveReports.Design.Win.Internal.BrowsableFilter;
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Filters property descriptors for the property grid by the report layout kind. Properties
	/// marked FplOnly appear only for FPL reports, CplOnly ones are hidden for FPL reports, and
	/// unmarked ones always pass to the filter.
	/// </summary>
	internal static class BrowsableFilter
	{
		/// <summary>
		/// Adds or removes passed properties to or from dictionary according to their FplOnly/CplOnly attributes
		/// </summary>
		public static void Apply(System.Collections.IDictionary properties, System.Collections.Generic.IEnumerable<KeyValuePair<string, PropertyDescriptor>> descriptors, System.Func<string, bool> filter, System.ComponentModel.Design.IDesignerHost host)
		{
			// The provider looks up the report lazily and caches it, so the root component is read
			// at most once per Apply call and only when a marked property needs it.
			System.Func<PageReport> reportProvider = new ReportProvider { host = host, report = null }.GetReport;
			Apply(properties, descriptors, filter, reportProvider);
		}

		/// <summary>
		/// Adds or removes passed properties to or from dictionary according to their FplOnly/CplOnly attributes
		/// </summary>
		public static void Apply(System.Collections.IDictionary properties, System.Collections.Generic.IEnumerable<KeyValuePair<string, PropertyDescriptor>> descriptors, System.Func<string, bool> filter, System.Func<PageReport> reportProvider)
		{
			// A null filter accepts every name, so only the FplOnly/CplOnly rule decides.
			if (filter == null)
				filter = (name) => true;

			foreach (var item in descriptors)
			{
				// Descriptors that fail are removed from the dictionary rather than just skipped,
				// so Apply also takes away properties added by an earlier call or by the caller.
				if (filter(item.Key) && IsBrowsable(item.Value, reportProvider))
				{
					properties[item.Key] = item.Value;
				}
				else
				{
					// Contains is checked first so that absent keys are passed over quietly.
					if (properties.Contains(item.Key))
						properties.Remove(item.Key);
				}
			}
		}

		/// <summary>
		/// Adds or removes passed properties to or from dictionary according to their FplOnly/CplOnly attributes
		/// </summary>
		public static void Apply(System.Collections.IDictionary properties, System.Collections.Generic.IEnumerable<PropertyDescriptor> descriptors, System.Func<string, bool> filter, System.Func<PageReport> reportProvider)
		{
			Apply(properties, descriptors.Select((descriptor) => new KeyValuePair<string, PropertyDescriptor>(descriptor.Name, descriptor)), filter, reportProvider);
		}

		/// <summary>
		/// Adds or removes passed properties to or from dictionary according to their FplOnly/CplOnly attributes
		/// </summary>
		public static void Apply(System.Collections.IDictionary properties, System.Collections.Generic.IEnumerable<PropertyDescriptor> descriptors, System.Func<string, bool> filter, System.ComponentModel.Design.IDesignerHost host)
		{
			Apply(properties, descriptors.Select((descriptor) => new KeyValuePair<string, PropertyDescriptor>(descriptor.Name, descriptor)), filter, host);
		}

		/// <summary>
		/// Determines the FPL or CPL only attributes and if the current report is FPL return true for FPL properties and false for CPL properties and vice versa
		/// </summary>
		private static bool IsBrowsable(PropertyDescriptor descriptor, System.Func<PageReport> reportProvider)
		{
			// FplOnly is checked first, so a descriptor carrying both attributes is shown only for
			// FPL reports. A null report goes to IsFplReport as it is.
			if (descriptor.IsFplOnly())
				return IsFpl(reportProvider());
			else if (descriptor.IsCplOnly() && IsFpl(reportProvider()))
				return false;
			return true;
		}

		/// <summary>
		/// Determines whether given property is FPL only
		/// </summary>
		private static bool IsFplOnly(this PropertyDescriptor descriptor)
		{
			if (descriptor == null)
				return false;

			return descriptor.Attributes.Cast<Attribute>().Any((attribute) => attribute is FplOnlyAttribute);
		}

        /// <summary>
        /// Determines whether given property is CPL only
        /// </summary>
        private static bool IsCplOnly(this PropertyDescriptor descriptor)
        {
            if (descriptor == null)
                return false;

            return descriptor.Attributes.Cast<Attribute>().Any((attribute) => attribute is CplOnlyAttribute);
        }

        /// <summary>
        /// Determines whether page report is FPL or not
        /// </summary>
        public static bool IsFpl(this PageReport report)
        {
			return ReportDesignHelpers.IsFplReport(report);
		}

		private sealed class ReportProvider
		{
			public PageReport report;

			public System.ComponentModel.Design.IDesignerHost host;

			internal PageReport GetReport()
			{
				if (report != null)
					return report;
				if (host == null)
					return null;
				// When the root component is not a PageReport the cache stays null, so later calls
				// repeat the lookup.
				return report = host.RootComponent as PageReport;
			}
		}
	}
}
