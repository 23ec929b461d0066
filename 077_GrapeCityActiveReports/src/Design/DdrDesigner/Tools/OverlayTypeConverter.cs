/*
 * Narrows the overlay type dropdown for the overlay being edited, based on the type of the plot it
 * belongs to. This converter only supplies the list, and conversion itself is left to the base
 * EnumConverter.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class OverlayTypeConverter : EnumConverter
	{
		public OverlayTypeConverter(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// Available Overlay Types.
		/// </summary>
		private OverlayType[] allTypes = new OverlayType[]
			{
				OverlayType.ReferenceLine,
				OverlayType.ReferenceBand,
				OverlayType.LinearTrendline,
				OverlayType.ExponentialTrendline,
				OverlayType.PowerTrendline,
				OverlayType.LogarithmicTrendline,
				OverlayType.PolynomialTrendline, 
				OverlayType.FourierTrendline,
				OverlayType.MovingAverageTrendline, 
				OverlayType.CumulativeMovingAverageTrendline,
				OverlayType.ExponentialMovingAverageTrendline,
				OverlayType.WeightedMovingAverageTrendline, 
				OverlayType.MovingAnnualTotalTrendline
			};

		/// <summary>
		/// Available for finance overlay.
		/// </summary>
		private OverlayType[] finTypes = new OverlayType[]
			{
				OverlayType.ReferenceLine,
				OverlayType.LinearTrendline,
				OverlayType.ExponentialTrendline,
				OverlayType.PowerTrendline,
				OverlayType.LogarithmicTrendline,
				OverlayType.PolynomialTrendline, 
				OverlayType.FourierTrendline,
				OverlayType.MovingAverageTrendline, 
				OverlayType.CumulativeMovingAverageTrendline,
				OverlayType.ExponentialMovingAverageTrendline,
				OverlayType.WeightedMovingAverageTrendline, 
				OverlayType.MovingAnnualTotalTrendline
			};


		public override StandardValuesCollection
			GetStandardValues(ITypeDescriptorContext context)
		{
			// context.Instance is expected to be an OverlayDesigner, and its Parent is the plot
			// whose type picks the list.
			var designer = context.Instance as OverlayDesigner;
			// Candlestick, HighLowOpenClose and HighLowClose are the finance plots. They get the
			// twelve types from finTypes, which are every overlay type except ReferenceBand.
			if (designer.Parent.Type == PlotType.Candlestick ||
				designer.Parent.Type == PlotType.HighLowOpenClose ||
				designer.Parent.Type == PlotType.HighLowClose)
			{
				return new StandardValuesCollection(finTypes);
			}

			// Every other plot type, including pie and range plots, gets all thirteen overlay
			// types.
			return new StandardValuesCollection(allTypes);
		}
	}
}
