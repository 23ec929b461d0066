/*
 * Property grid that hides export options. Each tab it creates is wrapped so that every property
 * list first loses options marked for the other page layout, according to ReportType, and then any
 * option whose name is in FilteredProperties. The wrapper forwards all other tab members to the
 * real tab. Both settings are read at filter time, so a change takes effect on the grid's next
 * rebuild of its rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	internal class FilteredPropertyGrid : PropertyGrid
	{
		public IList<string> FilteredProperties { get; set; }
		public ExportForm.ReportType ReportType { get; set; }

		protected override PropertyTab CreatePropertyTab(Type tabType)
		{
			// The lambda reads FilteredProperties on every call, so a later assignment is picked
			// up; null becomes an empty array, which hides nothing by name.
			return new FilteredPropertyTab((PropertyTab)Activator.CreateInstance(tabType), this
				, () => FilteredProperties ?? new string[0]);
		}

		private class FilteredPropertyTab : PropertyTab
		{
			private readonly PropertyTab _baseTab;
			private readonly FilteredPropertyGrid _propertyGrid;
			private readonly Func<IList<string>> _filter;

			public FilteredPropertyTab(PropertyTab baseTab, FilteredPropertyGrid propertyGrid, Func<IList<string>> filter)
			{
				_baseTab = baseTab;
				_propertyGrid = propertyGrid;
				_filter = filter;
			}

			public override void Dispose()
			{
				_baseTab.Dispose();
			}

			public override PropertyDescriptor GetDefaultProperty(object component)
			{
				return _baseTab.GetDefaultProperty(component);
			}

			public override bool CanExtend(object o)
			{
				return _baseTab.CanExtend(o);
			}

			public override PropertyDescriptorCollection GetProperties(object component)
			{
				var properties = _baseTab.GetProperties(component);
				return Filter(properties);
			}

			public override PropertyDescriptorCollection GetProperties(object component, Attribute[] attributes)
			{
				var properties = _baseTab.GetProperties(component, attributes);
				return Filter(properties);
			}

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attrs)
			{
				var properties = _baseTab.GetProperties(context, component, attrs);
				return Filter(properties);
			}

			public override string TabName
			{
				get { return _baseTab.TabName; }
			}

			public override string HelpKeyword
			{
				get { return _baseTab.HelpKeyword; }
			}

			public override System.Drawing.Bitmap Bitmap
			{
				get { return _baseTab.Bitmap; }
			}

			public override object[] Components
			{
				get { return _baseTab.Components; }
				set { _baseTab.Components = value; }
			}

			/// <summary>
			/// Copies the descriptors into a list so they can be narrowed in steps; the result is a
			/// new collection that is not read-only.
			/// </summary>
			private PropertyDescriptorCollection Filter(PropertyDescriptorCollection propertyDescriptorCollection)
			{
				List<PropertyDescriptor> properties = new List<PropertyDescriptor>(propertyDescriptorCollection.Count);
				properties.AddRange(propertyDescriptorCollection.Cast<PropertyDescriptor>());
				var reportType = _propertyGrid.ReportType;
				// Fpl reports drop CplOnly options and Cpl reports drop FplOnly ones; Section and
				// Dashboard keep both.
				if (reportType == ExportForm.ReportType.PageFpl)
				{
					properties = properties.Where(cd => !cd.Attributes.Cast<Attribute>().Any(by => by is CplOnlyAttribute)).ToList();
				}
				if (reportType == ExportForm.ReportType.PageCpl)
				{
					properties = properties.Where(ce => !ce.Attributes.Cast<Attribute>().Any(by => by is FplOnlyAttribute)).ToList();
				}
				// After the attribute pass, a property is hidden when its Name appears in the
				// current filter list.
				return new PropertyDescriptorCollection(properties.Where(cg => !_filter().Contains(cg.Name)).ToArray(), false);
			}
		}
	}
}
