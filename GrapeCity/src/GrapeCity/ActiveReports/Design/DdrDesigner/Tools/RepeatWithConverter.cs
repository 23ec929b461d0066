using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using Container = GrapeCity.ActiveReports.PageReportModel.Container;
	/// <summary>
	///		This class provides a way to get the possible values of RepeatWith property.
	/// </summary>
	internal sealed class RepeatWithConverter : StringConverter
	{
		/// <summary>
		///		Indicates whether this object supports a standard set of values that can be picked
		///		from a list using the specified context.
		/// </summary>
		/// <param name="context">
		///		An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides
		///		a format context. 
		/// </param>
		/// <returns>
		///		Returns true always.
		/// </returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		///		Returns a collection of standard values for the DataRegion.RepeatWith property.
		/// </summary>
		/// <param name="context">
		///		An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides
		///		a format context. 
		/// </param>
		/// <returns>
		///		A <see cref="System.ComponentModel.TypeConverter.StandardValuesCollection" /> that 
		///		holds a standard set of valid values (list of data region names in the same container)
		/// </returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var values = new StringCollection();
			if (context == null || context.Instance == null)
				return new StandardValuesCollection(values);

			if (!(context.Instance is ReportItem))
				return new StandardValuesCollection(values);

			var reportItem = (ReportItem)context.Instance;
			// Data regions and subreports cannot repeat with another region, so they get no
			// choices.
			if ((reportItem is DataRegion) || (reportItem is GrapeCity.ActiveReports.PageReportModel.Subreport))
				return new StandardValuesCollection(values);

			if (reportItem is Container)
			{
				foreach (ReportItem reportControlPtr in ((Container)reportItem).ReportItems)
				{
					// A container that holds a data region or subreport gets no choices.
					if ((reportControlPtr is DataRegion) || (reportControlPtr is GrapeCity.ActiveReports.PageReportModel.Subreport))
						return new StandardValuesCollection(values);
				}
			}

			if (!(reportItem.Parent is IRdlContainer))
				return new StandardValuesCollection(values);

			var strArray = new ArrayList(((IRdlContainer)reportItem.Parent).ReportItems.Count);

			// Only data regions that share the item's parent can be chosen.
			foreach (ReportItem reportControlPtr in ((IRdlContainer)reportItem.Parent).ReportItems)
			{
				if (reportControlPtr is DataRegion)
					strArray.Add(reportControlPtr.Name);
			}

			// Strings are sorted in the current UI culture.
			CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Sorting follows the UI culture; the thread culture is restored afterwards.
			System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentUICulture;
			Array arr = strArray.ToArray(typeof(string));
			Array.Sort(arr);
			foreach (string str in arr)
				values.Add(str);
			System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;

			return new StandardValuesCollection(values);
		}
	}
}
