/*
 * Creates chart custom labels and their designers for one plot. A new label gets the next free
 * "Label" text and sits half an inch down.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class LabelsCollection : DesignCollection<CustomLabel, CustomLabelDesigner>
	{
		private Plot _plot;
		private ReportItem _parent;

		public LabelsCollection(Collection<CustomLabel> a, ReportItem b, Plot c)
		{
			this._parent = b;
			this._plot = c;
			this.Initialize((IList<CustomLabel>)a);
		}

		protected override CustomLabel CreateItem(System.Type a)
		{
			// Uniqueness is checked against the texts of the plot's configured custom labels, not
			// this collection's designers.
			return new CustomLabel()
			{
				Text = (ExpressionInfo)DvUtils.GetNextItemName("Label", Enumerable.Select(this._plot.Config.CustomLabels, b => b.Text)),
				OffsetY = new Length("0.5in")
			};
		}

		/// <summary>
		/// Each designer receives the chart item and plot this collection was built with.
		/// </summary>
		public override CustomLabelDesigner CreateDesigner(CustomLabel a)
		{
			return new CustomLabelDesigner(a, this._parent, this._plot);
		}
	}
}
