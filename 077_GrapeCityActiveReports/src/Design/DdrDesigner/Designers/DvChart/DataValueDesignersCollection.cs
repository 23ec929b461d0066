/*
 * Keeps the designers for a series' data values in step with the model collection, creating a
 * DataValueDesigner for each item. New items get a unique "SeriesN" value expression. Whenever an
 * item is added, the first two values are filled if they are empty. For the plot types in _xTypes,
 * the first value is left empty and only the second is filled.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using DataValue = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.DataValue;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class DataValueDesignersCollection : DesignCollection<DataValue, DataValueDesigner>
	{
		/// <summary>
		/// Plot types whose first value may stay empty, matching the index != 1 rule in
		/// DataValueDesigner.
		/// </summary>
		private static readonly PlotType[] _xTypes = new[] { PlotType.Line, PlotType.Bubble, PlotType.Scatter, PlotType.RadarLine, PlotType.RadarBubble, PlotType.RadarScatter };
		private ReportItem _parent;
		private Plot _plot;

		public DataValueDesignersCollection(Collection<DataValue> collection, ReportItem parent, Plot plot)
		{
			_parent = parent;
			_plot = plot;

			// The list is populated before the handler is attached, so only later additions
			// trigger auto-filling.
			Initialize(collection);

			ListChanged += OnListChanged;
		}

		public override DataValueDesigner CreateDesigner(DataValue item)
		{
			return new DataValueDesigner(item, _parent, _plot);
		}

		protected override DataValue CreateItem(Type type)
		{
			return new DataValue() { Value = (ExpressionInfo)GetUniqueSeriesValue() };
		}

		/// <summary>
		/// Counts up from Series0 until no value in any series of the plot matches, ignoring case.
		/// For example, with "Series0" and "series1" present, the result is "Series2".
		/// </summary>
		private string GetUniqueSeriesValue()
		{
			string prefix = "Series";
			int index = 0;
			string value = prefix + index;
			while (_plot.DataSeries.Any(a => a.Values.Any(b => string.Equals(b.Value.Expression, value, StringComparison.InvariantCultureIgnoreCase))))
			{
				value = prefix + ++index;
			}
			return value;
		}

		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType != ListChangedType.ItemAdded)
				return;

			// Only the first two positions are checked, or fewer if the collection is shorter.
			for (int i = 0; i < Math.Min(Count, 2); i++)
			{
				// Each name is generated after the previous assignment, against the current plot
				// values.
				if ((i != 0 || !_xTypes.Contains(_plot.Type)) && this[i].Component.Value.IsNullOrEmpty())
					this[i].Component.Value = (ExpressionInfo) GetUniqueSeriesValue();
			}
		}
	}
}
