/*
 * Syncs a dictionary of property descriptors with what should be shown for the current report.
 * Each entry whose name passes the filter and whose descriptor is browsable is stored under its
 * key, and any other entry is removed from the target if present. A property is browsable based on
 * its FplOnly or CplOnly attribute and on whether the report is FPL. The report is fetched lazily
 * through a delegate, and the host-based overloads wrap the host in a ReportResolver that caches
 * the root report. The descriptor-only overloads key each entry by PropertyDescriptor.Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class BrowsableProperties
	{
		public static void Apply(IDictionary target, IEnumerable<KeyValuePair<string, PropertyDescriptor>> properties, Func<string, bool> filter, IDesignerHost host)
		{
			// The resolver is not queried here; the root component is looked up only when
			// IsBrowsable first calls the delegate.
			Func<PageReport> getReport = new ReportResolver { host = host, report = null }.ResolveReport;
			Apply(target, properties, filter, getReport);
		}

		public static void Apply(IDictionary target, IEnumerable<KeyValuePair<string, PropertyDescriptor>> properties, Func<string, bool> filter, Func<PageReport> getReport)
		{
			// A null filter lets every name through.
			if (filter == null)
			{
				filter = (string name) => true;
			}
			foreach (KeyValuePair<string, PropertyDescriptor> keyValuePair in properties)
			{
				// The filter runs first, so IsBrowsable and the report lookup are skipped for
				// names it rejects.
				if (filter(keyValuePair.Key) && IsBrowsable(keyValuePair.Value, getReport))
				{
					// The indexer replaces an entry already stored under the same key.
					target[keyValuePair.Key] = keyValuePair.Value;
				}
				else if (target.Contains(keyValuePair.Key))
				{
					target.Remove(keyValuePair.Key);
				}
			}
		}

		public static void Apply(IDictionary target, IEnumerable<PropertyDescriptor> properties, Func<string, bool> filter, Func<PageReport> getReport)
		{
			Apply(target, from property in properties
			select new KeyValuePair<string, PropertyDescriptor>(property.Name, property), filter, getReport);
		}

		public static void Apply(IDictionary target, IEnumerable<PropertyDescriptor> properties, Func<string, bool> filter, IDesignerHost host)
		{
			Apply(target, from property in properties
			select new KeyValuePair<string, PropertyDescriptor>(property.Name, property), filter, host);
		}

		private static bool IsBrowsable(PropertyDescriptor property, Func<PageReport> getReport)
		{
			if (property.IsFplOnly())
			{
				return getReport().IsFpl();
			}
			// Unmarked properties pass without calling getReport; a CplOnly property passes only
			// when the report is not FPL, and an FplOnly one only when it is.
			return !property.IsCplOnly() || !getReport().IsFpl();
		}

		private static bool IsFplOnly(this PropertyDescriptor property)
		{
			// A null descriptor counts as having no marker attribute.
			return property != null && property.Attributes.Cast<Attribute>().Any((Attribute attribute) => attribute is FplOnlyAttribute);
		}

		private static bool IsCplOnly(this PropertyDescriptor property)
		{
			return property != null && property.Attributes.Cast<Attribute>().Any((Attribute attribute) => attribute is CplOnlyAttribute);
		}

		public static bool IsFpl(this PageReport report)
		{
			return DesignerHelpers.IsFplReport(report);
		}

		private sealed class ReportResolver
		{
			public PageReport report;

			public IDesignerHost host;

			internal PageReport ResolveReport()
			{
				// Once a PageReport is found it is returned from the cache; if the root component
				// is not a PageReport, the field stays null and the host is queried again on each
				// call.
				if (report != null)
				{
					return report;
				}
				if (host == null)
				{
					return null;
				}
				return report = host.RootComponent as PageReport;
			}
		}
	}
}
