/*
 * Exposes a report item's Filters property through the provider contract by looking the property
 * up by name with TypeDescriptor and reading the list through that descriptor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DefaultFiltersPropertyProvider : IFiltersPropertyProvider
	{
		private readonly ReportItem _reportItem;

		public DefaultFiltersPropertyProvider(ReportItem reportItem)
		{
			_reportItem = reportItem;
		}
		
		public void Update()
		{
		}

		public IComponent Owner => _reportItem;

		public PropertyDescriptor PropertyDescriptor => TypeDescriptor.GetProperties(_reportItem.GetType())["Filters"];

		/// <summary>
		/// The item's type must have a property named Filters, because the descriptor lookup
		/// returns null otherwise.
		/// </summary>
		public IList<Filter> Filters => (IList<Filter>)PropertyDescriptor.GetValue(_reportItem);
	}
}
