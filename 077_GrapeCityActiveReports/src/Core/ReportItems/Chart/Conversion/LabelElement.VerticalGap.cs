/*
 * Positions a series point's data label at vg plus tg, shifted by h2 times a shared chart constant
 * in either direction, and wraps the point in a label view only when it has a data label.
 */
using System;
using static System.Math;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	internal class OffsetLabelView : ChartItemBase
	{
		public OffsetLabelView(ChartModel2 holder, SeriesModel token, int index, ChartLayout engine)
			: base(holder, token, index, engine)
		{
		}

		protected override double SubtractOffset(double vg, double tg, double h2, double gap)
		{
			return vg + tg - h2 * ChartMath.GetConstant(27);
		}

		protected override double AddOffset(double vg, double tg, double h2, double gap)
		{
			return vg + tg + h2 * ChartMath.GetConstant(27);
		}

		public override IDataLabelView _createDataLabelView(DataLabelSource locationManager)
		{
			var dataLabel = _dataLabel();
			// When _dataLabel yields null, no view is created and null is returned instead of a
			// view without a label.
			return dataLabel == null ? null : new PointDataLabelView<OffsetLabelView, DataLabelSource>(this, dataLabel, locationManager);
		}
	}
}
