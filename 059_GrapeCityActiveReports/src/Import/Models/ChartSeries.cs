/*
 * A chart series with its type, axis names, data points and legend item. Type defaults to Column,
 * and both axis names default to Primary.
 */
using System.Collections.ObjectModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public class ChartSeries
	{
		private string _subtype = "";

		public string Name;

		public string Type = "Column";

		public string ValueAxisName = "Primary";

		public string CategoryAxisName = "Primary";

		public ExpressionInfo Visible;

		public Collection<DataPoint> DataPoints = new Collection<DataPoint>();

		public ChartItemInLegend ChartItemInLegend = new ChartItemInLegend();

		/// <summary>
		/// When unset or empty, Subtype falls back by Type: Column gives Plain, Shape gives Pie,
		/// and any other type returns the stored value.
		/// </summary>
		public string Subtype
		{
			get
			{
				if (!string.IsNullOrEmpty(this._subtype))
				{
					return this._subtype;
				}
				switch (this.Type)
				{
				case "Column":
					return "Plain";
				case "Shape":
					return "Pie";
				default:
					return this._subtype;
				}
			}
			set
			{
				this._subtype = value;
			}
		}
	}
}
