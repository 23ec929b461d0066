/*
 * Filters a property dictionary against a set of descriptors. Each descriptor's key is kept when
 * nameFilter accepts it and the descriptor's Fpl-only or Cpl-only marker matches the report kind;
 * otherwise it is removed. The report is looked up only when a marked descriptor is met. The
 * IDesignerHost overloads cache the host's root PageReport, and the descriptor-sequence overloads
 * key entries by pd.Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	// The Fpl/Cpl-only markers are the report model's, the ones the item designers put on their properties.
	using FplOnlyAttribute = GrapeCity.ActiveReports.PageReportModel.FplOnlyAttribute;
	using CplOnlyAttribute = GrapeCity.ActiveReports.PageReportModel.CplOnlyAttribute;
	// The report helpers it calls are DesignerUtilities', as in CommandProcessorService.
	using Utils = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
	internal static class PropertyFilterImpl
	{
		public static void Apply(System.Collections.IDictionary properties, IEnumerable<KeyValuePair<string, PropertyDescriptor>> descriptors, Func<string, bool> nameFilter, IDesignerHost host)
		{
			PageReport report = null;
			// Caches the first non-null root report. With no host, or a root that is not a
			// PageReport, it yields null, and the lookup is retried on the next call.
			Func<PageReport> resolveReport = () =>
			{
				if (report != null)
				{
					return report;
				}

				if (host == null)
				{
					return null;
				}

				return report = host.RootComponent as PageReport;
			};
			Apply(properties, descriptors, nameFilter, resolveReport);
		}

		public static void Apply(System.Collections.IDictionary properties, IEnumerable<KeyValuePair<string, PropertyDescriptor>> descriptors, Func<string, bool> nameFilter, Func<PageReport> resolveReport)
		{
			// A null filter accepts every name.
			nameFilter = nameFilter ?? (name => true);
			foreach (var d in descriptors)
			{
				// Accepted entries are added or overwritten and rejected ones are removed if
				// present; keys absent from descriptors are left untouched.
				if (nameFilter(d.Key) && IsBrowsable(d.Value, resolveReport))
				{
					properties[d.Key] = d.Value;
				}
				else
				{
					if (properties.Contains(d.Key))
					{
						properties.Remove(d.Key);
					}
				}
			}
		}

		public static void Apply(System.Collections.IDictionary properties, IEnumerable<PropertyDescriptor> descriptors, Func<string, bool> nameFilter, Func<PageReport> resolveReport)
		{
			Apply(properties, descriptors.Select(pd => new KeyValuePair<string, PropertyDescriptor>(pd.Name, pd)),nameFilter, resolveReport);
		}

		public static void Apply(System.Collections.IDictionary properties, IEnumerable<PropertyDescriptor> descriptors, Func<string, bool> nameFilter, IDesignerHost host)
		{
			Apply(properties, descriptors.Select(pd => new KeyValuePair<string, PropertyDescriptor>(pd.Name, pd)), nameFilter, host);
		}
		/// <summary>
		/// The Fpl-only marker is checked first, so a descriptor carrying both markers is treated
		/// as Fpl-only; null or unmarked descriptors are always browsable.
		/// </summary>
		private static bool IsBrowsable(PropertyDescriptor property, Func<PageReport> reportFn)
		{
			if (property.IsFplOnly())
			{
				return reportFn().IsFpl();
			}
			else if (property.IsCplOnly())
			{
				return !reportFn().IsFpl();
			}
			return true;
		}

		private static bool IsFplOnly(this PropertyDescriptor pd)
		{
			return pd != null ? pd.Attributes.Cast<Attribute>().Any(x => x is FplOnlyAttribute) : false;
		}

		private static bool IsCplOnly(this PropertyDescriptor pd)
		{
			return pd != null ? pd.Attributes.Cast<Attribute>().Any(x => x is CplOnlyAttribute) : false;
		}

		public static bool IsFpl(this PageReport report)
		{
			return Utils.IsFplReport(report);
		}
	}
}
