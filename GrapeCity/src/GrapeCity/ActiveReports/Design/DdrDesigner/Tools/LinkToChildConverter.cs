/*
 * Supplies a drop-down of standard values for a string property: when the edited instance is a
 * Container, the list holds its child report items' names. For any other instance, the list holds
 * a single empty entry.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Provides the names of a container's child report items as standard values.
	/// </summary>
	internal sealed class LinkToChildConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			string[] values;
			if (context.Instance is Container container)
			{
				// The array is sized to the item count, so each name fills one slot in enumeration
				// order. An empty container gives an empty list.
				values = new string[container.ReportItems.Count];
				int i = 0;
				foreach (ReportItem item in container.ReportItems)
					values[i++] = item.Name;
			}
			else
			{
				values = new[] { "" };
			}

			return new System.ComponentModel.TypeConverter.StandardValuesCollection(values);
		}
	}
}
